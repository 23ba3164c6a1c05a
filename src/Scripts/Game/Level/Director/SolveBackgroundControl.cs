/*
 * Slides a background, a gradient and a glow layer into place and back out, tints them from the
 * current level's theme, and fades particle dots while leaving. Enter and Exit each build one
 * tween component with three parallel sequences. The component's completion callback clears the
 * Entering or Exiting flag, and while either flag is set both methods return at once, so the two
 * animations never run together. Exit's completion destroys the GameObject. mDots is filled only
 * by Enter, so FadeOutDots depends on Enter having run first.
 */
using UnityEngine;

public class SolveBackgroundControl : MonoBehaviour
{
    public SpriteRenderer SolidBackSprite;
    public SpriteRenderer FadedBackSprite;
    public SpriteRenderer GradientSprite;
    public SpriteRenderer GlowSprite;

    public Transform Background;
    public Transform Gradient;
    public Transform Glow;

    public GameObject DotsContainer;


    public Color BlueSolid;
    public Color BlueGradient;
    public Color BlueGlow;

    public Color GreenSolid;
    public Color GreenGradient;
    public Color GreenGlow;

    public Color RedSolid;
    public Color RedGradient;
    public Color RedGlow;

    public Color PurpleSolid;
    public Color PurpleGradient;
    public Color PurpleGlow;

    public Color PinkSolid;
    public Color PinkGradient;
    public Color PinkGlow;

    public Color YellowSolid;
    public Color YellowGradient;
    public Color YellowGlow;

    /// <summary>
    /// Set at the start of Enter and Exit and cleared by the Entered and Exited completion
    /// callbacks.
    /// </summary>
    private bool Entering = false;
    private bool Exiting = false;
    /// <summary>
    /// Holds the tween component most recently built by Enter or Exit.
    /// </summary>
    private TweenComp Animation = null;

    /// <summary>
    /// Captured in Enter and read on every update of the exit fade.
    /// </summary>
    private ParticleSystem[] mDots = null;

	// Use this for initialization
	void Start ()
    {

    }
	
	// Update is called once per frame
	void Update ()
    {
	
	}

    public void Enter()
    {
        // Returning here stops a second tween component from driving the same transforms while one
        // is still running.
        if(Entering || Exiting)
        {
            return;
        }
        // The colours are set before the slide starts, so the layers move in already tinted for
        // the current theme.
        SetColor();
        Entering = true;

        mDots = DotsContainer.GetComponentsInChildren<ParticleSystem>();

        Animation = Tween.CreateComp("SolveBackground");
        TweenSequence BackgroundSeq = Animation.AddSequence(Background.gameObject, null, 0.0f);
        BackgroundSeq.AddClip(Tween.LocalMoveTo(Vector3.zero, 0.5f, EaseType.EaseOutQuad, 0.0f));
        TweenSequence GradientSeq = Animation.AddSequence(Gradient.gameObject, null, 0.0f);
        GradientSeq.AddClip(Tween.LocalMoveTo(Vector3.zero, 0.5f, EaseType.EaseOutQuad, 0.0f));
        TweenSequence GlowSeq = Animation.AddSequence(Glow.gameObject, null, 0.0f);
        // The glow clip is the longest at 1.0 s; background and gradient take 0.5 s.
        GlowSeq.AddClip(Tween.LocalMoveTo(Vector3.zero, 1.0f, EaseType.EaseInOutQuad, 0.0f));

        Animation.OnComplete = Entered;
        Animation.Play();
    }

    public void Entered()
    {
        Entering = false;
    }

    public void Exit()
    {
        if (Entering || Exiting)
        {
            return;
        }
        Exiting = true;

        Animation = Tween.CreateComp("SolveBackground");
        TweenSequence BackgroundSeq = Animation.AddSequence(Background.gameObject, null, 0.0f);
        // Exit targets are 40 units up for the background, 20 down for the gradient and 10 right
        // for the glow, all in local space.
        BackgroundSeq.AddClip(Tween.LocalMoveTo(new Vector3(0.0f, 40.0f, 0.0f), 0.5f, EaseType.EaseOutQuad, 0.0f));
        TweenSequence GradientSeq = Animation.AddSequence(Gradient.gameObject, null, 0.0f);
        GradientSeq.AddClip(Tween.LocalMoveTo(new Vector3(0.0f, -20.0f, 0.0f), 0.5f, EaseType.EaseOutQuad, 0.0f));
        TweenSequence GlowSeq = Animation.AddSequence(Glow.gameObject, null, 0.0f);
        GlowSeq.AddClip(Tween.LocalMoveTo(new Vector3(10.0f, 0.0f, 0.0f), 1.0f, EaseType.EaseOutQuad, 0.0f));

        TweenSequence DotsSeq = Animation.AddSequence(DotsContainer, null, 0.0f);
        // FadeOutDots receives the eased progress of this 0.5 s linear clip as f.
        DotsSeq.AddClip(Tween.OnUpdate(FadeOutDots, 0.5f, EaseType.Linear, 0.0f));

        Animation.OnComplete = Exited;
        Animation.Play();
    }

    public void Exited()
    {
        Exiting = false;
        Destroy(this.gameObject);
    }

    public void SetColor()
    {
        LifeFocusType currentTheme = GameUtils.GetThemeForCurrentLevel();
        Color SolidColor;
        Color GradientColor;
        Color GlowColor;
        ColorUtils.SolveColors(currentTheme, out SolidColor, out GradientColor, out GlowColor);


        SolidBackSprite.color = SolidColor;
        // The solid and faded back sprites share the solid colour; the gradient and glow sprites
        // each get their own.
        FadedBackSprite.color = SolidColor;
        GradientSprite.color = GradientColor;
        GlowSprite.color = GlowColor;
    }

    private void FadeOutDots(float f)
    {
        for (int i = 0; i < mDots.Length; i++)
        {
            // The buffer is sized to the system's maximum, so GetParticles can copy every live
            // particle; count is how many it actually copied.
            ParticleSystem.Particle[] parts = new ParticleSystem.Particle[mDots[i].maxParticles];
            int count = mDots[i].GetParticles(parts);

            for (int j = 0; j < count; j++)
            {
                // Remaining lifetime is scaled each update, so the cuts compound: at f = 0.5 a
                // particle with 2 s left drops to 1 s, and at f = 1 it reaches 0.
                parts[j].lifetime = parts[j].lifetime * (1.0f - f);
            }

            // Only the first count entries are written back, so unused buffer slots never become
            // particles.
            mDots[i].SetParticles(parts, count);
        }
    }
}
