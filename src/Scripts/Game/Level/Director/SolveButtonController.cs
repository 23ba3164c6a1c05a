/*
 * Drives the solve button above the board: it builds one lock module per objective, animates the
 * locks in, hit-tests presses against a world-space box, and opens the solve HUD once objectives
 * are met. SetData creates the modules. Initialize then places and scales the button, scales the
 * modules' particles and computes the hit box. StartHUD finally plays the lock animations, or
 * reveals the button directly when SetData chose to start with it. ObjectivesMet, set only by
 * InitialSolveReveal, gates presses and the solve action. mHidden and the level and tutorial state
 * block hit-testing unless OverrideLocks is active.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class SolveButtonController : MonoBehaviour
{
    /// <summary>
    /// Cleared by Initialize and set only by InitialSolveReveal.
    /// </summary>
    private bool ObjectivesMet = false;

    public GameObject LockContainer;
    public SpriteRenderer ButtonSprite;
    public MeshRenderer TextMesh;
    public GameObject PersistentEffects;
    public Animator RevealRays;
    public Animator RevealParticles;
    public Animator SheenAnimator;
    public ParticleSystem RevealParts;
    public UVScroller Scroller;

    /// <summary>
    /// SetData adds each objective type here and LockComplete removes it.
    /// </summary>
    List<ObjectiveType> mLockTypes = new List<ObjectiveType>();
    /// <summary>
    /// One lock controller per objective type; particle arrivals, completions and counts are routed
    /// through this map.
    /// </summary>
    Dictionary<ObjectiveType, SolveButtonLockController> mModules = new Dictionary<ObjectiveType, SolveButtonLockController>();

    /// <summary>
    /// World-space corners of the press area, computed by SetButtonBounds.
    /// </summary>
    Vector3 mBoxMin;
    Vector3 mBoxMax;

    Vector3 mOrigScale;
    SpriteRenderer mButtonImage;
    float mScale = 0.0f;

    /// <summary>
    /// Set by SetData for zero objectives or more than three, which makes StartHUD skip the locks
    /// and reveal the button at once.
    /// </summary>
    bool mStartWithButton = false;

    bool mPressing = false;

    bool mHidden = false;
    /// <summary>
    /// While set, InsideButtonBounds still hit-tests when the button is hidden, the level is locked
    /// or a tutorial is active.
    /// </summary>
    bool mOverride;


    SpriteRenderer[] mSpr = null;
    SpriteRenderer mDarken = null;

    /// <summary>
    /// The current scale tween on LockContainer; it is killed before each new press or release
    /// tween so two never run at once.
    /// </summary>
    TweenSequence mButtonTransition;

    public void Initialize()
    {
        // Example: an OrthographicViewSize of 16 gives mScale 2, and the button's local scale
        // becomes 2 × 0.67 = 1.34.
        mScale = CameraManager.Instance.OrthographicViewSize / 8.0f;

        float solveButtonHeight = 18.4f * DialogManager.Instance.UIScale;
        // The offset from the camera's y adds the footer, two board-gap fractions and the board
        // height, subtracts OrthographicViewSize and adds the button height.
        float solveButtonPosition = (Game.Instance.Tuning.Board.Footer * DialogManager.Instance.UIScale + GameUtils.BoardGapPercent(3) * Globals.Level.BoardGaps
                                    + Globals.Board.GetBoardHeight() + GameUtils.BoardGapPercent(2) * Globals.Level.BoardGaps
                                    - CameraManager.Instance.OrthographicViewSize + solveButtonHeight);

        Vector3 CameraPos = CameraManager.Instance.GetCameraObject("Game").transform.position;
        gameObject.transform.position = new Vector3(CameraPos.x, CameraPos.y + solveButtonPosition);
        gameObject.transform.localScale = Vector3.one * mScale * 0.67f;
        
        // Only modules that already exist are scaled here, so SetData must run before Initialize.
        foreach(SolveButtonLockController controller in mModules.Values)
        {
            controller.SetParticles(mScale);
        }

        // This is the rest scale that the press and release tweens use.
        mOrigScale = LockContainer.transform.localScale;
        mButtonImage = LockContainer.GetComponent<SpriteRenderer>();
        // The bounds depend on the position and scale just set, so this call must come after them.
        SetButtonBounds();
        // Child sprites are captured once here, and FadeOutAll and FadeInAll change only these.
        mSpr = GetComponentsInChildren<SpriteRenderer>();

        ObjectivesMet = false;

        // The reveal particles are scaled by the button's own factor so they match its on-screen
        // size.
        RevealParts.startSize *= gameObject.transform.localScale.x;
        RevealParts.startSpeed *= gameObject.transform.localScale.x;

        Signal.AddListener(SigType.Match3ObjectivesMet, HandleMatch3CompleteSignal, true);
    }

    public void SetData(Dictionary<ObjectiveType, Objective> objectives)
    {
        float offset = 0.0f;
        // Lock x positions are 1.92 × (index + offset − 1): one lock sits at 0, two at −0.96 and
        // 0.96, and three at −1.92, 0 and 1.92.
        switch(objectives.Count)
        {
            case 0:
            default:
                {
                    mStartWithButton = true;
                }
                break;
            case 1:
                {
                    offset = 1.0f;
                }
                break;
            case 2:
                {
                    offset = 0.5f;
                }
                break;
            case 3:
                {

                }
                break;
        }

        int index = 0;
        mModules.Clear();
        float offsetX = 1.92f;
        foreach (ObjectiveType type in objectives.Keys)
        {
            mLockTypes.Add(type);
            GameObject newLock = ResourceManager.Create("SolveButtonLock");
            newLock.transform.parent = LockContainer.transform;
            newLock.transform.localPosition = new Vector3(offsetX * (index + (offset - 1.0f)), 0.0f);
            mModules.Add(type, newLock.GetComponent<SolveButtonLockController>());
            mModules[type].SetData(objectives[type], index * 0.15f);
            index++;
        }
    }

    public void OverrideLocks()
    {
        mOverride = true;
    }

    public void EndLockOverrides()
    {
        mOverride = false;
    }

    public void StartHUD(Action onComplete = null)
    {
        if (mStartWithButton)
        {
            InitialSolveReveal(onComplete);
            return;
        }

        float wait = 0.0f;
        // Locks start 0.2 s apart; with three locks they start at 0, 0.2 and 0.4 s, and onComplete
        // fires at 0.6 + 0.3 = 0.9 s.
        foreach (ObjectiveType type in mModules.Keys)
        {
            mModules[type].LockAnimStart(wait);
            wait += 0.2f;
        }
        Wait.For(wait + 0.3f, onComplete, true);
    }

    private void SetButtonBounds()
    {
        Vector3 currentPos = gameObject.transform.position;
        float Scale = gameObject.transform.localScale.x;
        // The box is lifted by |sprite top × scale| above the object's position; a sprite top of 2
        // at scale 1.34 raises it 2.68 units.
        Vector3 PositionAdjust = new Vector3(currentPos.x, currentPos.y + Math.Abs(mButtonImage.sprite.bounds.max.y * Scale), currentPos.z);
        mBoxMin = mButtonImage.sprite.bounds.min * Scale + PositionAdjust;
        mBoxMax = mButtonImage.sprite.bounds.max * Scale + PositionAdjust;
    }

    public bool InsideButtonBounds(Vector3 pos)
    {
        // Presses are blocked while hidden, while the level is locked or during a tutorial, unless
        // OverrideLocks has been called.
        if (mHidden || Globals.Level.LevelState == Level.kLocked || Game.Instance.Tutorials.IsActive)
        {
            if (!mOverride)
            {
                return false;
            }
        }

        // Each axis accepts either ordering of min and max, so the test still works if a negative
        // scale swaps the corners.
        if (((mBoxMin.x <= pos.x && pos.x <= mBoxMax.x) || (mBoxMax.x <= pos.x && pos.x <= mBoxMin.x))
            && ((mBoxMin.y <= pos.y && pos.y <= mBoxMax.y) || (mBoxMax.y <= pos.y && pos.y <= mBoxMin.y)))
        {
            return true;
        }

        return false;
    }

    public void HandlePress()
    {
        // No press is recorded before the reveal, so the later HandleRelease also returns early
        // because mPressing stays false.
        if (!ObjectivesMet)
        {
            return;
        }

        mPressing = true;

        if (mButtonTransition != null)
        {
            mButtonTransition.ForceKill();
        }

        mButtonTransition = Tween.CreateComp("ButtonScale").AddSequence(LockContainer, null, 0.0f);
        // The button shrinks to 85% in 0.1 s while held.
        mButtonTransition.AddClip(Tween.ScaleTo(mOrigScale * 0.85f, 0.1f, EaseType.Linear, 0.0f));
        mButtonTransition.Play();

        AudioManager.Instance.PlayCue("Audio/Cues/ButtonSmall", 0, false);
    }

    public void HandleRelease(Vector3 pos, bool respectBounds = true)
    {
        if (!mPressing)
        {
            return;
        }

        if (mButtonTransition != null)
        {
            mButtonTransition.ForceKill();
        }
        mButtonTransition = Tween.CreateComp("ButtonScale").AddSequence(LockContainer, null, 0.0f);
        // The scale is restored with a 1 s elastic tween before the bounds check, so the button
        // springs back even when released outside.
        mButtonTransition.AddClip(Tween.ScaleTo(mOrigScale, 1.0f, EaseType.EaseOutElastic, 0.0f));
        mButtonTransition.Play();

        mPressing = false;

        // Releasing outside the box cancels the press; passing respectBounds false lets a caller
        // trigger the action regardless.
        if (!InsideButtonBounds(pos) && respectBounds)
        {
            return;
        }

        if (ObjectivesMet)
        {
            SolvePhrase();
        }
        else
        {
            HandleTip(pos);
        }
    }

    public void HighlightWithBackground()
    {
        // The overlay is created on first use and then reused.
        if (mDarken == null)
        {
            mDarken = GameUtils.CreateWhiteFadeAt750().GetComponent<SpriteRenderer>();
        }

        TweenComp darkenTween = Tween.CreateComp("Darken");
        TweenSequence darkenAway = darkenTween.AddSequence(mDarken.gameObject, null, 0.0f);
        darkenAway.AddClip(Tween.OnUpdate(FadeInDarken, 0.5f, EaseType.Linear, 0.0f)).Play();

        Highlight(true);
    }

    public void UnHighlightWithBackground()
    {
        if (mDarken != null)
        {
            TweenComp darkenTween = Tween.CreateComp("Darken");
            TweenSequence darkenAway = darkenTween.AddSequence(mDarken.gameObject, null, 0.0f);
            darkenAway.AddClip(Tween.OnUpdate(FadeOutDarken, 0.5f, EaseType.Linear, 0.0f)).Play();
        }

        Highlight(false);
    }

    public void SolvePhrase()
    {
        // Until the board settles, nothing happens and the button stays visible.
        if (!Game.Instance.BoardSettled)
        {
            return;
        }

        Game.Instance.CurrentLevel.Board.UnhighlightAllTiles();
        Signal.Send(SigType.SolvePhraseSelected);
        Game.Instance.CurrentLevel.Solving = true;

        // If the continue dialog is open, SolveHUD is shown, and SprayAndPray called, only after
        // that dialog is removed; otherwise it is shown at once.
        if (DialogManager.Instance.IsActiveUI("LevelContinueDialog"))
        {
            DialogManager.Instance.Remove("LevelContinueDialog", () =>
            {
                var solveHudController = (SolveHudController)DialogManager.Instance.Show("SolveHUD", null);
                solveHudController.SprayAndPray();
            });
        }
        else
        {
            DialogManager.Instance.Show("SolveHUD", null);
        }

        // Hiding happens immediately and does not wait for the dialog removal.
        HideSolve();
    }

    void Update()
    {
    }

    public void HideSolve()
    {
        if (mHidden)
        {
            return;
        }

        mHidden = true;

        // mHidden is already set at this point, so even without PersistentEffects the button stays
        // hidden to hit-testing.
        if (PersistentEffects == null)
        {
            Logger.Log("Error! SolveButton is missing!!", level: LogLevel.DEBUG);
            return;
        }

        PersistentEffects.SetActive(false);

        Tween
            .CreateSequence("FadeObjectiveButton", gameObject, null, 0.0f)
            .AddClip(Tween.OnUpdate(FadeOutAll, 0.4f, EaseType.Linear, 0.0f))
            .Play();

        TextMesh.gameObject.SetActive(false);
    }

    public void UnHideSolve()
    {
        if (!mHidden)
        {
            return;
        }

        mHidden = false;

        Tween
            .CreateSequence("FadeInObjectiveButton", gameObject, null, 0.0f)
            .AddClip(Tween.OnUpdate(FadeInAll, 0.4f, EaseType.Linear, 0.0f))
            .Play();

        TextMesh.gameObject.SetActive(true);
        // Effects come back only if objectives are already met; otherwise only the sprites and
        // text return.
        ResumeShowSolve();
    }

    void FadeOutAll(float f)
    {
        for (int i = 0; i < mSpr.Length; i++)
        {
            // RGB is kept and only alpha changes; f = 0.25 gives alpha 0.75.
            mSpr[i].color = new Color(mSpr[i].color.r, mSpr[i].color.g, mSpr[i].color.b, 1 - f);
        }
    }

    void FadeInAll(float f)
    {
        for (int i = 0; i < mSpr.Length; i++)
        {
            mSpr[i].color = new Color(mSpr[i].color.r, mSpr[i].color.g, mSpr[i].color.b, f);
        }
    }

    public void FadeInDarken(float val)
    {
        // The white overlay tops out at alpha 0.8 when val reaches 1.
        mDarken.color = new Color(1.0f, 1.0f, 1.0f, val * 0.8f);
    }

    public void FadeOutDarken(float val)
    {
        mDarken.color = new Color(1.0f, 1.0f, 1.0f, 0.8f * (1.0f - val));
    }

    public void RegisterSpark(ObjectiveType type, ObjectiveCollectionHandler spark)
    {
        // Unlike ObjectiveParticleArrived, this indexes the map directly, so type must be one
        // SetData registered.
        mModules[type].RegisterParticles(spark);
    }

    public void ObjectiveParticleArrived(ObjectiveType type)
    {
        if (!mModules.ContainsKey(type))
        {
            return;
        }
        mModules[type].AbsorbParticles(type);
        // The score is reported at the lock module's world position.
        Globals.Level.LevelScore.ScoreObjectiveCollected(type, mModules[type].gameObject.transform.position);
    }

    public void ObjectiveComplete(ObjectiveType type)
    {
        if (!mModules.ContainsKey(type))
        {
            return;
        }
        mModules[type].Complete();
    }

    public void LockComplete(ObjectiveType type)
    {
        mLockTypes.Remove(type);
    }

    public void ResumeShowSolve()
    {
        if (!ObjectivesMet)
        {
            return;
        }

        PersistentEffects.SetActive(true);
        LoopSheen();

        mHidden = false;

        // The scroller reset is delayed by 0.1 s.
        Wait.For(0.1f, Scroller.Reset, true);
    }

    public void HandleTip(Vector3 pos)
    {
    }

    public void SetObjectiveQuantity(ObjectiveType type, int count)
    {
        // type must have a module from SetData.
        mModules[type].SetCount(count);
    }

    public void JustBeatTheFingLevel()
    {
        // Each module goes through ObjectiveComplete, so every lock plays its break, or completes
        // instantly under autoplay.
        foreach (ObjectiveType type in mModules.Keys)
        {
            ObjectiveComplete(type);
        }
    }

    public Vector3 GetObjectiveIndicatorPosition(ObjectiveType objectiveType)
    {
        SolveButtonLockController controller;
        // Vector3.zero is returned when there is no module or no child named "Objective", so
        // callers cannot tell that case from a real origin.
        if(mModules.TryGetValue(objectiveType, out controller))
        {
            Transform objectiveTransform = controller.gameObject.transform.FindDeepChild("Objective");
            if(objectiveTransform != null)
            {
                return objectiveTransform.position;
            }
        }
        return Vector3.zero;
    }

    public void HandleMatch3CompleteSignal()
    {
    }

    //ANIMATIONS
    public void InitialSolveReveal(Action onComplete = null)
    {
        ObjectivesMet = true;

        // Rays and reveal particles play only when the reveal follows the locks, not when the
        // button starts visible.
        if (!mStartWithButton)
        {
            RevealRays.SetBool("Activate", true);
            RevealParticles.SetBool("Activate", true);
        }

        PersistentEffects.SetActive(true);

        Scroller.Reset();
        LoopSheen();

        if (onComplete != null)
        {
            onComplete();
        }
    }

    public void LoopSheen()
    {
        SheenAnimator.SetBool("Loop", true);
    }

    public void StopSheen()
    {
        SheenAnimator.SetBool("Loop", false);
    }

    public void Highlight(bool on)
    {
        Logger.Log("Solve ButtonHighlight");
        // Turning the highlight on adds 150: the button goes from 610 to 760, the text from 611 to
        // 761, and lock layers from 651–653 to 801–803, so they stay above the button.
        int onInt = (on ? 150 : 0);

        ButtonSprite.sortingOrder = 610 + onInt;
        TextMesh.sortingOrder = 611 + onInt;

        foreach (SolveButtonLockController controller in mModules.Values)
        {
            controller.SetSortingOrderOffset(onInt);
        }
    }
}
