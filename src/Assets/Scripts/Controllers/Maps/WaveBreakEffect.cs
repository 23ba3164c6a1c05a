/*
 * Animates a looping wave: Start caches the two emission modules and calls ResetWave, which zeroes
 * emission, puts both control objects at a random negative x and arms the wait timer. Update
 * advances the timer only while the map camera is within 20 units on x, and when it reaches
 * WaveInterval it calls EmitWave. EmitWave builds one tween that slides both control objects to a
 * random positive x and ramps the particles up, holds them, then ramps them down. The tween's
 * completion calls ResetWave again, so waves repeat for as long as the camera stays near.
 */
using UnityEngine;

public class WaveBreakEffect : MonoBehaviour
{
	public GameObject ControlObject;
	public ParticleSystem BackParticles;

	public GameObject FillControlObject;
	public ParticleSystem FillParticles;
	public GameObject MapCameraTransform;
	public float WaveInterval; //time in seconds before a wave will be incoming

	ParticleSystem.EmissionModule BackEmitter;
	ParticleSystem.EmissionModule FillEmitter;
	ParticleSystem.MinMaxCurve BackRate;


	TweenComp WaveAnimation;
	bool mWaiting;
	float mWaitTime;
	// Use this for initialization
	void Start ()
	{
		BackEmitter = BackParticles.emission;
		FillEmitter = FillParticles.emission;

		// Starting the timer a quarter second short of the interval makes the first wave come soon
		// after the camera arrives: with WaveInterval 5 the timer starts at 4.75.
		mWaitTime = WaveInterval - .25f;

		ResetWave ();
	}

	/// <summary>
	/// Stops the running wave tween, whose callbacks point at this component's methods and its
	/// OnComplete at ResetWave.
	/// </summary>
	void OnDestroy()
	{
		if(WaveAnimation != null)
		{
			WaveAnimation.Kill();
			WaveAnimation = null;
		}
	}

	// Update is called once per frame
	void Update ()
	{
		float diff = Mathf.Abs (MapCameraTransform.transform.position.x - gameObject.transform.position.x);
		// Out of range the wait timer pauses, but a wave that has already started keeps running on
		// its tween.
		if (diff > 20)
		{
			return;
		}

		if (mWaiting)
		{
			mWaitTime += Time.deltaTime;
			if (mWaitTime >= WaveInterval)
			{
				mWaiting = false;
				mWaitTime = 0;
				EmitWave ();
			}
		}
	}

	void EmitWave()
	{
		// Both random values are picked once per wave, so the two control objects and the particle
		// phases share the same target and length.
		float end = Random.Range (8f, 12);
		float duration = Random.Range (1.75f, 2.5f);

		WaveAnimation = Tween.CreateComp ("Wave");
		TweenSequence sequence = WaveAnimation.AddSequence (ControlObject);
		sequence.AddClip (Tween.LocalMoveTo (new Vector3 (end, 0f, 0f), duration, EaseType.Linear));

		TweenSequence sequence2 = WaveAnimation.AddSequence (FillControlObject);
		sequence2.AddClip (Tween.LocalMoveTo (new Vector3 (end, 0f, 0f), duration, EaseType.EaseInOutQuad));

		TweenSequence sequence3 = WaveAnimation.AddSequence (gameObject);

		// The three phases last .75 + (duration - 1.5) + .75 = duration, so the particles fade out
		// just as the movement ends. The shortest duration, 1.75, still leaves a 0.25 s hold.
		sequence3.AddClip (Tween.OnUpdate (UpdateGrowParticles, .75f, EaseType.EaseOutQuad));
		sequence3.AddClip (Tween.OnUpdate (UpdateFullParticles, duration - 1.5f, EaseType.Linear));
		sequence3.AddClip (Tween.OnUpdate (UpdateReduceParticles, .75f, EaseType.EaseInQuad));



		// Re-arms the timer and zeroes emission once the whole wave has played.
		WaveAnimation.OnComplete = ResetWave;
		WaveAnimation.Play ();
	}

	void UpdateGrowParticles(float val)
	{
		float rSpeed = UnityEngine.Random.Range (2, 3f);
		// The phase value scales the rate from 0 to 500, so at val 0.5 both emitters run at 250.
		BackEmitter.rate = new ParticleSystem.MinMaxCurve (val * 500);
		BackParticles.startSpeed = (val * (rSpeed)) + 2; //2-5
		FillEmitter.rate = new ParticleSystem.MinMaxCurve(val * 500);
	}

	void UpdateFullParticles(float val)
	{
		float rSpeed = UnityEngine.Random.Range (4f, 5f);
		// A new speed between 4 and 5 is picked on every update of the hold phase.
		BackParticles.startSpeed = rSpeed;
	}

	void UpdateReduceParticles(float val)
	{
		float rSpeed = UnityEngine.Random.Range (2, 3f);
		// Mirrors the grow phase with 1 - val, taking the rate from 500 back down to 0.
		BackEmitter.rate = new ParticleSystem.MinMaxCurve ((1f-val) * 500);
		BackParticles.startSpeed = ((1f-val) * (rSpeed)) + 2; //2-5
		FillEmitter.rate = new ParticleSystem.MinMaxCurve((1f - val) * 500);
	}


	void UpdateGrowFillParticles(float val)
	{
		FillEmitter.rate = new ParticleSystem.MinMaxCurve (val * 500);
	}

	void UpdateFullFillParticles(float val)
	{
		
	}

	void UpdateReduceFillParticles(float val)
	{
		FillEmitter.rate = new ParticleSystem.MinMaxCurve((1f-val) * 500);
	}

	void ResetWave()
	{
		// Assigning rate to a cached EmissionModule writes through to its particle system, so
		// zeroing here stops emission while waiting.
		BackRate = new ParticleSystem.MinMaxCurve(0);
		BackEmitter.rate = BackRate;
		FillEmitter.rate = new ParticleSystem.MinMaxCurve(0);

		float start = UnityEngine.Random.Range (-8f, -12);
		ControlObject.transform.localPosition = new Vector3(start, 0f, 0f);
		FillControlObject.transform.localPosition = new Vector3(start, 0f, 0f);
		mWaiting = true;
	}
}
