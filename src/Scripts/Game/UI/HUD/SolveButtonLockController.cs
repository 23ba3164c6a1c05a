/*
 * Represents one lock tile on the solve button: it shows an objective icon and count, tints its
 * break effect by colour, plays the lock, swell and unlock animations, and toggles a tooltip.
 * SetData must run first, because it assigns the break materials, builds mParts for SetParticles
 * and sets mObjectiveType, which AbsorbParticles, Complete and ShowTip read. Completion is
 * reported to the level's Goals through LockComplete, either when the icon's shrink sequence
 * finishes or immediately under autoplay.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class SolveButtonLockController : MonoBehaviour
{
    public SkeletonAnimation Anim;
    public MeshRenderer SpineMesh;
    public SpriteRenderer ObjectiveSprite;
    public TextMesh Count;
    public MeshRenderer CountMesh;
    public GameObject TipText;
    public GameObject BreakEffect;

    /// <summary>
    /// The three sparkle particle systems of the break effect, rebuilt by each SetData.
    /// </summary>
    public List<ParticleSystem> mParts = null;
    /// <summary>
    /// The current swell tween; it is killed before a new one so rapid arrivals restart from the
    /// current scale.
    /// </summary>
    TweenSequence mTileSwell;
    Vector3 mInitialTileScale;
    Vector3 mMaxTileScale;

    /// <summary>
    /// True when the objective has a target count rather than being clear-all.
    /// </summary>
    bool mFraction;
    ObjectiveType mObjectiveType;
    int mTotal;

    TweenSequence mSeq;

    public void SetSortingOrderOffset(int offset)
    {
        // The base orders keep the spine below the icon and the icon below the count; Highlight's
        // offset raises all three together.
        SpineMesh.sortingOrder = 651 + offset;
        ObjectiveSprite.sortingOrder = 652 + offset;
        CountMesh.sortingOrder = 653 + offset;
    }

    public void SetData(Objective objective, float delay)
    {
        string ColorString = string.Empty;
        // Each type maps to one of six colour words used to build material paths; any other type
        // falls back to Blue.
        switch (objective.Type)
        {
            case ObjectiveType.CollectBlue: ColorString = "Blue"; break;
            case ObjectiveType.CollectRed: ColorString = "Red"; break;
            case ObjectiveType.CollectGreen: ColorString = "Green"; break;
            case ObjectiveType.CollectPurple: ColorString = "Purple"; break;
            case ObjectiveType.CollectYellow: ColorString = "Yellow"; break;
            case ObjectiveType.CollectPink: ColorString = "Pink"; break;
            case ObjectiveType.BreakVines: ColorString = "Green"; break;
            case ObjectiveType.ClearRocks: ColorString = "Green"; break;
            case ObjectiveType.ClearThorns: ColorString = "Red"; break;
            case ObjectiveType.EarnStars: ColorString = "Yellow"; break;
            case ObjectiveType.OpenEggs: ColorString = "Blue"; break;
            case ObjectiveType.Moves: ColorString = "Blue"; break;
            case ObjectiveType.GrowFlowers: ColorString = "Red"; break;
            case ObjectiveType.DropSeeds: ColorString = "Blue"; break;
            case ObjectiveType.StrongDropLetter: ColorString = "Yellow"; break;
            case ObjectiveType.DropLetter: ColorString = "Yellow"; break;
            case ObjectiveType.Frozen: ColorString = "Blue"; break;
            case ObjectiveType.Snowball: ColorString = "Blue"; break;
            case ObjectiveType.Clay: ColorString = "Red"; break;
            case ObjectiveType.Cactus: ColorString = "Green"; break;
            case ObjectiveType.FireFly: ColorString = "Green"; break;
            default:
                {
                    ColorString = "Blue";
                }
                break;
        }

        //        setting how to display the objective. ex: 0/5 or 5
        //        If the objective has a count, it is a fraction
        //        Otherwise it's just clear all of it
        mFraction = !objective.ClearAll;
        ObjectiveSprite.sprite = ResourceManager.GetSprite(GameUtils.GetSpriteNameForObjectiveType(objective.Type));
        mObjectiveType = objective.Type;

        //Setting the Material of the Break animation
        GameObject breakAnimation = BreakEffect.transform.GetChild(0).gameObject;
        Material[] breakMaterials = new Material[1];
        // Crack and flash paths use the upper-cased colour and the star path uses it as written;
        // Red loads "Materials/LockBreak_Cracks_RED" and "VFX/Materials/MultiRedStarMaterial".
        breakMaterials[0] = Resources.Load<Material>("Materials/LockBreak_Cracks_" + ColorString.ToUpper());
        
        for (int i = 0; i < 12; i++)
        {
            breakAnimation.transform.GetChild(i).GetComponent<MeshRenderer>().materials = breakMaterials;
        }

        mParts = new List<ParticleSystem>();
        GameObject sparklesParent = breakAnimation.transform.GetChild(13).gameObject;
        Material multiMaterial = Resources.Load<Material>("VFX/Materials/Multi" + ColorString + "StarMaterial");
        Material flashMaterial = Resources.Load<Material>("Materials/LockBreak_Flash_" + ColorString.ToUpper());
        sparklesParent.GetComponent<ParticleSystemRenderer>().material = multiMaterial;
        sparklesParent.transform.GetChild(0).gameObject.GetComponent<ParticleSystemRenderer>().material = multiMaterial;
        sparklesParent.transform.GetChild(1).gameObject.GetComponent<ParticleSystemRenderer>().material = flashMaterial;
        mParts.Add(sparklesParent.GetComponent<ParticleSystem>());
        mParts.Add(sparklesParent.transform.GetChild(0).gameObject.GetComponent<ParticleSystem>());
        mParts.Add(sparklesParent.transform.GetChild(1).gameObject.GetComponent<ParticleSystem>());

        mInitialTileScale = Vector3.one * 0.95f;
        // The swell peaks at 1.5 × rest, which is 0.95 → 1.425 on each axis.
        mMaxTileScale = mInitialTileScale * 1.5f;

        mTotal = objective.Target;
        // The count starts at the full target, so a target of 5 shows "5".
        SetCount(objective.Target);
    }

    public void SetParticles(float scale)
    {
        // A scale of 2 gives a factor of 0.4. The existing values are multiplied, so repeated
        // calls compound.
        scale *= 0.2f;
        for (int i = 0; i < mParts.Count; i++)
        {
            mParts[i].startSize *= scale;
            mParts[i].startSpeed *= scale;
        }
    }

    public void LockAnimStart(float delay)
    {
        // delay comes from StartHUD's 0.2 s stagger.
        Wait.For(delay, () =>
        {
            Anim.gameObject.SetActive(true);
            Anim.AnimationName = "lock";
            TweenComp tween = Tween.CreateComp("ObjectiveLoading");
            TweenSequence fadeSeq = tween.AddSequence(gameObject, null, 0.5f);
            fadeSeq.AddClip(Tween.OnUpdate(FadeInText, 0.6f, EaseType.Linear, 0.0f));
            TweenSequence ObjectiveSeq = tween.AddSequence(ObjectiveSprite.gameObject, null, 0.5f);
            // The icon pops to 0.95, the same rest scale that the swell returns to.
            ObjectiveSeq.AddClip(Tween.ScaleTo(Vector3.one * 0.95f, 0.4f, EaseType.EaseOutBack, 0.0f));
            tween.Play();
            AudioManager.Instance.PlayCue("Audio/Cues/SolveLockLocked", 0, true);
        }, true);
    }

    public void Complete()
    {
        //Positive Animation: 
        if (Game.Instance.AutoPlayEngaged)
        {
            CompleteInstant();
            return;
        }

        SetCount(0);
        BreakEffect.SetActive(true);

        AudioManager.Instance.PlayCue("Audio/Cues/SolveLockUnlocked", 0, true);

        TweenComp tween = Tween.CreateComp("ObjectiveComplete");
        // LockComplete is reported from this sequence's callback, after the 0.7 s shrink.
        TweenSequence ObjectiveSeq = tween.AddSequence(ObjectiveSprite.gameObject, () =>
            {
                Game.Instance.CurrentLevel.Goals.LockComplete(mObjectiveType);
            }, 0f);
        ObjectiveSeq.AddClip(Tween.ScaleTo(Vector3.zero, 0.7f, EaseType.EaseInBack, 0.0f));

        TweenSequence fadeSeq = tween.AddSequence(gameObject, null, 0.0f);
        fadeSeq.AddClip(Tween.OnUpdate(FadeOutText, 0.5f, EaseType.Linear, 0.0f));

        tween.Play();

        // At 0.5 s, before the 0.7 s shrink ends, the spine switches to unlock and the icon is
        // deactivated.
        Wait.For(0.5f, () =>
        {
            Anim.AnimationName = "unlock";
            ObjectiveSprite.gameObject.SetActive(false);
        }, true);
    }
    public void CompleteInstant()
    {
        SetCount(0);
        ObjectiveSprite.gameObject.SetActive(false);
        Game.Instance.CurrentLevel.Goals.LockComplete(mObjectiveType);
    }

    public void FadeInText(float f)
    {
        Color col = Count.color;
        Count.color = new Color(col.r, col.g, col.b, f);
    }

    public void FadeOutText(float f)
    {
        Color col = Count.color;
        Count.color = new Color(col.r, col.g, col.b, 1.0f - f);
    }

    public void SetCount(int i)
    {
        Count.text = i.ToString();
    }

    public void AbsorbParticles(ObjectiveType type)
    {
        if (mObjectiveType != type)
        {
            return;
        }

        GameObject Tile = ObjectiveSprite.gameObject;
        // swelled is the fraction of the way from rest to peak magnitude; a scale of 1.1875 per
        // axis gives 0.5.
        float swelled = (Tile.transform.localScale.magnitude - mInitialTileScale.magnitude) / (mMaxTileScale.magnitude - mInitialTileScale.magnitude);

        if (mTileSwell != null)
        {
            mTileSwell.ForceKill();
        }

        mTileSwell = Tween.CreateComp("test").AddSequence(Tile, null, 0.0f);
        // The grow time shortens as the tile is already larger, 0.08 × (1 − 0.5) = 0.04 s at the
        // midpoint, and then it returns to rest in 0.1 s.
        mTileSwell.AddClip(Tween.ScaleTo(mMaxTileScale, 0.08f * (1.0f - swelled), EaseType.Linear, 0.0f));
        mTileSwell.AddClip(Tween.ScaleTo(mInitialTileScale, 0.1f, EaseType.Linear, 0.0f));

        mTileSwell.Play();
    }

    List<ObjectiveCollectionHandler> mIncomingParticles = new List<ObjectiveCollectionHandler>();

    public void RegisterParticles(ObjectiveCollectionHandler sparks)
    {
        mIncomingParticles.Add(sparks);
    }

    public void ShowTip()
    {
        // A second call closes the tip at once, without animation, and drops the touch listener.
        if (TipText.activeSelf)
        {
            TipText.SetActive(false);
            Signal.RemoveListener<Vector2>(SigType.TouchDown, HideTip);
            return;
        }
        TipText.SetActive(true);
        if (mSeq != null)
        {
            mSeq.ForceKill();
        }
        TipText.transform.localScale = Vector3.zero;
        mSeq = Tween.CreateSequence("ToolTipOut", TipText, null, 0.0f);
        mSeq.AddClip(Tween.ScaleTo(Vector3.one, 0.3f, EaseType.EaseOutBack, 0.0f));
        mSeq.Play();

        TipText.GetComponentInChildren<TextMesh>().text = Game.Instance.GetToolTipText(mObjectiveType.ToString());
        // The next touch-down calls HideTip, which removes the listener and animates the tip out.
        Signal.AddListener<Vector2>(SigType.TouchDown, HideTip, true);
    }

    public void HideTip(Vector2 toSatisfy)
    {
        Signal.RemoveListener<Vector2>(SigType.TouchDown, HideTip);
        if (mSeq != null)
        {
            mSeq.ForceKill();
        }

        // TipText is deactivated only after the scale-out completes.
        mSeq = Tween.CreateSequence("ToolTipOut", TipText, () =>
        {
            TipText.SetActive(false);
        }, 0.0f);
        mSeq.AddClip(Tween.ScaleTo(Vector3.zero, 0.3f, EaseType.EaseInBack, 0.0f));
        mSeq.Play();
    }
}
