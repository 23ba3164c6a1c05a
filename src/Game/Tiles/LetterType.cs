/// <summary>
/// A letter of a quote, by name: the letters, the punctuation a phrase shows, and Wild (any letter).
/// None (0) is what a character that is not a letter parses to (Utils.ParseEnum's default).
/// </summary>
public enum LetterType
{
	None = 0,
	A,
	B,
	C,
	D,
	E,
	F,
	G,
	H,
	I,
	J,
	K,
	L,
	M,
	N,
	O,
	P,
	Q,
	R,
	S,
	T,
	U,
	V,
	W,
	X,
	Y,
	Z,
	Apostrophe,
	Comma,
	Dash,
	Period,
	Wild
}
