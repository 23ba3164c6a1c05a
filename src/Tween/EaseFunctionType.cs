/// The curve family an AnimationExtensions animation eases with.
public enum EaseFunctionType
{
	Quintic,
	Exponential
}
