/// The easing curves of the tweening layer (Robert Penner's equations).
public enum EaseType
{
	Linear,
	EaseInQuad,
	EaseOutQuad,
	EaseInOutQuad,
	EaseInCubic,
	EaseOutCubic,
	EaseInOutCubic,
	EaseInQuart,
	EaseOutQuart,
	EaseInOutQuart,
	EaseInQuint,
	EaseOutQuint,
	EaseInOutQuint,
	EaseOutSine,
	EaseOutExpo,
	EaseInBack,
	EaseOutBack,
	EaseOutElastic
}
