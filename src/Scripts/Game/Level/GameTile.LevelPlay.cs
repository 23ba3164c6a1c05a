using UnityEngine;

/// <summary>
/// A tile in play: its type (a colour, a drop item or a special piece), the boost it carries,
/// the quote letter on it and the square it sits in. Tiles come from the "GameTile" pool.
/// </summary>
public partial class GameTile
{
	public GameTileType Type;
	public BoostType Boost;
	public LetterType Letter;
	public int Index;

	// The letter shown on the tile.
	public TextMesh LetterText;

	public bool IsColorTile
	{
		get { return Game.Instance.Tiles.IsColor(Type); }
	}

	/// A boost that fires when the tile is cleared.
	public bool IsBoosted
	{
		get { return Boost != BoostType.Normal && Boost != BoostType.Letter; }
	}

	/// Puts the tile into play in a square.
	public void Setup(GameTileType type, BoostType boost, int index)
	{
		Type = type;
		Boost = boost;
		Letter = LetterType.None;
		Locked = false;
		Trapped = false;
		SetLetter(LetterType.None);
		MoveTo(index);
		SetSprite();
	}

	public void MoveTo(int index)
	{
		Index = index;
		transform.position = Globals.Grid.GetPositionOf(index);
		float scale = Globals.Board.InnerGridScale;
		transform.localScale = new Vector3(Globals.Grid.SquareDimensions.x * scale, Globals.Grid.SquareDimensions.y * scale, 1f);
	}

	public void SetLetter(LetterType letter)
	{
		Letter = letter;
		if (LetterText != null)
			LetterText.text = letter == LetterType.None ? string.Empty : (letter == LetterType.Wild ? "?" : letter.ToString());
	}

	/// The tile's own sprite: its type, with its boost.
	public void SetSprite()
	{
		string name = GameUtils.GetSpriteNameForTileType(Type);
		if (IsBoosted && IsColorTile)
			name = Type + "_" + Boost;
		SetSpriteTo(name);
	}

	public void SetSpriteTo(string spriteName)
	{
		SpriteRenderer sprite = GetComponent<SpriteRenderer>();
		if (sprite != null)
			sprite.sprite = ResourceManager.GetSprite(spriteName);
	}
}
