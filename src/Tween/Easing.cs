/*
 * Both Evaluate overloads clamp t to the exact ends before any curve runs, so the curves are only
 * evaluated strictly between 0 and 1. Only the in curves are written; Out mirrors one and InOut
 * joins two halves.
 */
using System;

/// The easing functions: each maps 0..1 to 0 at the start and exactly 1 at the end.
static class Easing
{
	const float kBack = 1.70158f;

	public static float Evaluate(EaseType type, float t)
	{
		if (t <= 0f)
		{
			return 0f;
		}
		if (t >= 1f)
		{
			return 1f;
		}

		switch (type)
		{
			case EaseType.EaseInQuad: return Quad(t);
			case EaseType.EaseOutQuad: return Out(Quad, t);
			case EaseType.EaseInOutQuad: return InOut(Quad, t);
			case EaseType.EaseInCubic: return Cubic(t);
			case EaseType.EaseOutCubic: return Out(Cubic, t);
			case EaseType.EaseInOutCubic: return InOut(Cubic, t);
			case EaseType.EaseInQuart: return Quart(t);
			case EaseType.EaseOutQuart: return Out(Quart, t);
			case EaseType.EaseInOutQuart: return InOut(Quart, t);
			case EaseType.EaseInQuint: return Quint(t);
			case EaseType.EaseOutQuint: return Out(Quint, t);
			case EaseType.EaseInOutQuint: return InOut(Quint, t);
			case EaseType.EaseOutSine: return Out(Sine, t);
			case EaseType.EaseOutExpo: return Out(Expo, t);
			case EaseType.EaseInBack: return Back(t);
			case EaseType.EaseOutBack: return Out(Back, t);
			case EaseType.EaseOutElastic: return Out(Elastic, t);
			// Linear and any value not listed return t unchanged.
			default: return t;
		}
	}

	public static float Evaluate(EaseMode mode, EaseFunctionType function, float t)
	{
		if (t <= 0f)
		{
			return 0f;
		}
		if (t >= 1f)
		{
			return 1f;
		}

		// Any function but Exponential uses Quint, and any mode but InOut uses Out.
		Func<float, float> ease = function == EaseFunctionType.Exponential ? (Func<float, float>)Expo : Quint;
		return mode == EaseMode.InOut ? InOut(ease, t) : Out(ease, t);
	}

	// The "in" curves; Out and InOut are built from them.
	static float Quad(float t) { return t * t; }
	static float Cubic(float t) { return t * t * t; }
	static float Quart(float t) { return t * t * t * t; }
	static float Quint(float t) { return t * t * t * t * t; }
	static float Sine(float t) { return 1f - (float)Math.Cos(t * Math.PI / 2.0); }
	/// <summary>
	/// 2^(10t-10) is 1 at t=1 but about 0.001 at t=0, hence the explicit zero.
	/// </summary>
	static float Expo(float t) { return t <= 0f ? 0f : (float)Math.Pow(2.0, 10.0 * t - 10.0); }
	/// <summary>
	/// Dips below zero before rising: at t=0.5 it gives about -0.088.
	/// </summary>
	static float Back(float t) { return (kBack + 1f) * t * t * t - kBack * t * t; }

	static float Elastic(float t)
	{
		if (t <= 0f || t >= 1f)
		{
			return t <= 0f ? 0f : 1f;
		}
		return (float)(-Math.Pow(2.0, 10.0 * t - 10.0) * Math.Sin((10.0 * t - 10.75) * (2.0 * Math.PI / 3.0)));
	}

	/// <summary>
	/// Mirrors the curve: Quad at t=0.25 gives 1 - 0.75^2 = 0.4375.
	/// </summary>
	static float Out(Func<float, float> ease, float t) { return 1f - ease(1f - t); }

	static float InOut(Func<float, float> ease, float t)
	{
		// Quad at 0.25 gives 0.25/2 = 0.125 and at 0.75 gives 1 - 0.125 = 0.875; both halves meet
		// at 0.5.
		return t < 0.5f ? ease(2f * t) / 2f : 1f - ease(2f - 2f * t) / 2f;
	}
}
