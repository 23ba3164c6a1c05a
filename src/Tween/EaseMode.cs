/// Which end of an ease function the curve eases (used with EaseFunctionType by AnimationExtensions).
public enum EaseMode
{
	Out,
	InOut
}
