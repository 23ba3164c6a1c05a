/*
 * Plays the reward-collection animation. SetData stores the reward and its end callback, spawns
 * one flying icon module per unit of reward (up to 25), slides in the drawer that matches the
 * reward type, and launches every icon from the on-screen position of the map's current present
 * toward that drawer's slot. Each icon reports back through ReceiveReward when it lands. The first
 * arrival starts the gem counter animation for gem rewards, and the last one hides the drawer and
 * runs the end callback after a short wait. SetData must be called before any icon can arrive,
 * because Data and End are set there.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class CollectRewardController : DialogController
{
    public GameObject Container;
    public GameObject ButterflyStarter;
    public GameObject LillyStarter;
    public GameObject SunflowerStarter;
    public GameObject StarFallStarter;
    public GameObject LightningBooster;
    public GameObject WhirlwindBooster;
    public GameObject StarFallBooster;
    public GameObject RiverBooster;
    public GameObject HintBooster;
    public GameObject Lives;
    public GameObject Gems;
    public GameObject Boosters;
    public GameObject Starters;
    public GameObject Currency;
    public GameObject Hints;

    /// <summary>
    /// Callback given to SetData and run once the last icon has landed; it may be null.
    /// </summary>
    System.Action End;
    /// <summary>
    /// Reward being collected; the drawer, target and counter logic all read it, so SetData must
    /// set it before they run.
    /// </summary>
    RewardData Data;
    int mRewardsToReceive = 0;
    int mRewardsReceived = 0;

    public Text GemAmount;

    /// <summary>
    /// Icon modules still in flight; ReceiveReward removes each one on arrival, and an empty list
    /// means the collection is finished.
    /// </summary>
    List<CollectRewardModuleController> Rewards = new List<CollectRewardModuleController>();

	public override bool Initialize (string name)
	{
        base.Initialize(name);

        return true;
    }

    public override void Terminate()
    {
        base.Terminate();
    }

    public override void Enter()
    {
        base.Enter();

        Entered();
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);

        Exited();
    }

    /// <summary>
    /// Order matters: Data must be stored before BurstRewards, which reads it to pick the drawer
    /// and destination.
    /// </summary>
    public void SetData(RewardData reward, Vector3 origin, System.Action endAction)
    {
        End = endAction;
        Data = reward;
        CreateRewardModules(reward, origin);
        BurstRewards();
    }

    public void ReceiveReward(CollectRewardModuleController reward)
    {
        // When the list empties, the drawer is hidden and End is called 0.25 s later, so the last
        // icon shows for a moment before the drawer slides away.
        Rewards.Remove(reward);
        if (Rewards.Count == 0)
        {
            Wait.For(.25f, ()=>{   
                ActivateDrawer(false);
                if(End != null)
                {
                    End();
                }             
            }, true);
        }

        // The counter starts only on the first arrival, so the gem total begins ticking as soon as
        // the first gem lands rather than restarting for each gem.
        ++mRewardsReceived;
        if (mRewardsReceived == 1)
        {
            if (Data.Reward.ID == RCRID.Gem)
            {
                TweenSequence seq = Tween.CreateSequence("money", gameObject);
                // Drives UpdateCounter with a value that goes from 0 to 1 over 0.75 s.
                seq.AddClip(Tween.OnUpdate(UpdateCounter, .75f, EaseType.Linear)).Play();               
            }
        }
    }

    public void UpdateCounter(float val)
    {
        // Interpolates from the held gem count to that count plus the reward quantity, then
        // rounds; with 300 gems held and a reward of 50, a tween value of 0.5 shows 325.
        float original = Inventory.Instance.CountOf(RCRID.Gem);
        float target = Data.Reward.Quantity + original;

        float lerp = Mathf.Lerp(original, target, val);

        int amount = Mathf.RoundToInt(lerp);

        GemAmount.text = amount.ToString();
    }

    void CreateRewardModules(RewardData reward, Vector3 origin)
    {
        // The number of flying icons is capped at 25, but the counter still uses the full
        // quantity: a reward of 40 gems sends 25 icons and the counter rises by 40. A quantity of
        // zero or less spawns no icons.
        mRewardsToReceive = Mathf.Min(reward.Reward.Quantity,25);
        
        for (int i = 0; i < mRewardsToReceive; ++i)
        {
            Rewards.Add((CollectRewardModuleController)DialogManager.Instance.AddModuleOld("CollectRewardModule", this, Container));
        }
    }

    void BurstRewards()
    {
        ActivateDrawer(true);

        // The present's world position is projected through the game camera into viewport space
        // and back out through the UI camera, so the icons start where the present appears on
        // screen.
        Vector3 destination = GetTargetForType(Data.Reward.ID);
        Vector3 localSpawnPoint = Game.Instance.CurrentMapManager.ProgressSequence.Present.GameObj.transform.position;
        Vector3 viewportPoint = CameraManager.Instance.GetCamera("Game").WorldToViewportPoint(localSpawnPoint);
        Vector3 uiPoint = CameraManager.Instance.GetCamera("UI").ViewportToWorldPoint(viewportPoint);
        
        // The y coordinate is negated and z is set to zero before the position is handed to the
        // icons.
        uiPoint = new Vector3(uiPoint.x, -uiPoint.y, 0);
                                                   
        for (int i = 0; i < Rewards.Count; ++i)
        {
            // The index lets each icon pick a different scatter direction.
            Rewards[i].Collect(Data.Reward.ID, uiPoint, destination, this, i);
        }

        // The present is removed and cleared from the progress sequence only after its position
        // has been read above.
        RewardControl rewardCtrl = Game.Instance.CurrentMapManager.ProgressSequence.Present.GameObj.GetComponent<RewardControl>();
        rewardCtrl.Remove();
        Game.Instance.CurrentMapManager.ProgressSequence.Present = null;
    }

    void ActivateDrawer(bool show)
    {
        // Picks the drawer by reward type: starter rewards use the Starters drawer, power-ups use
        // the Boosters drawer, the hint reward uses the Hints drawer, and everything else uses the
        // currency bar.
        if(Data.Reward.ID == RCRID.PGBomb ||
            Data.Reward.ID == RCRID.PGLineClear ||
            Data.Reward.ID == RCRID.PGPurge ||
            Data.Reward.ID == RCRID.PGStar)
        {
            if(show)
            {
                ShowPreGameBoosters();
            }
            else
            {
                HidePreGameBoosters();
            }
        }
        else if(Data.Reward.ID == RCRID.PowerUpBreak ||
            Data.Reward.ID == RCRID.PowerUpDrag ||
            Data.Reward.ID == RCRID.PowerUpStar ||
            Data.Reward.ID == RCRID.PowerUpSwap)
        {
            if(show)
            {
                ShowBoosters();
            }
            else
            {
                HideBoosters();
            }
        }        
        else if(Data.Reward.ID == RCRID.SolvePowerUpHint)
        {
            if(show)
            {
                ShowHintDrawer();
            }
            else
            {
                HideHintDrawer();
            }
        }
        else
        {
            if(show)
            {
                ShowOtherRewards();
            }
            else
            {
                HideOtherRewards();
            }
        }
    }

    void ShowPreGameBoosters()
    {
        // A drawer slides 120 units in 0.5 s when shown and 120 units back in 0.35 s, after a 0.5
        // s delay, when hidden. The currency bar moves the other way, down to show and up to hide,
        // by 100 units.
        SlideUp(Starters, 120, .5f, null, 0, EaseType.EaseOutQuart);
    }

    void ShowHintDrawer()
    {
        SlideUp(Hints, 120, .5f, null, 0, EaseType.EaseOutQuart);
    }

    void ShowBoosters()
    {
        SlideUp(Boosters, 120, .5f, null, 0, EaseType.EaseOutQuart);
    }

    void ShowOtherRewards()
    {
        // The label gets the current gem count before the bar slides in, so the counter starts
        // from the held amount.
        GemAmount.text = Inventory.Instance.CountOf(RCRID.Gem).ToString();
        SlideDown(Currency, 100, .5f, null, 0, EaseType.EaseOutQuad);
    }

    void HidePreGameBoosters()
    {
        SlideDown(Starters, 120, .35f, null, .5f, EaseType.EaseOutQuad);
    }

    void HideHintDrawer()
    {
        SlideDown(Hints, 120, .35f, null, .5f, EaseType.EaseOutQuad);
    }

    void HideBoosters()
    {
        SlideDown(Boosters, 120, .35f, null, .5f, EaseType.EaseOutQuad);
    }

    void HideOtherRewards()
    {
        SlideUp(Currency, 100, .35f, null, .5f, EaseType.EaseOutQuart);
    }

    Vector3 GetTargetForType(RCRID type)
    {
        // Gem and life targets sit 1.5 units below their icon, and starter, booster and hint
        // targets sit 3 units above theirs. Any other type goes straight to the hint booster
        // position.
        switch(type)
        {
            case RCRID.Gem:
                return Gems.transform.position + new Vector3(0,-1.5f,0);
            case RCRID.Life:
            case RCRID.InfiniteLifeHours:
            case RCRID.NewId19:
                return Lives.transform.position + new Vector3(0,-1.5f,0);
            case RCRID.PGBomb:
                return SunflowerStarter.transform.position + new Vector3(0,3,0);
            case RCRID.PGLineClear:
                return LillyStarter.transform.position + new Vector3(0,3,0);
            case RCRID.PGPurge:
                return ButterflyStarter.transform.position + new Vector3(0,3,0);
            case RCRID.PGStar:
                return StarFallStarter.transform.position + new Vector3(0,3,0);
            case RCRID.PowerUpBreak:
                return LightningBooster.transform.position + new Vector3(0,3,0);
            case RCRID.PowerUpDrag:
                return RiverBooster.transform.position + new Vector3(0,3,0);
            case RCRID.PowerUpStar:
                return StarFallBooster.transform.position + new Vector3(0,3,0);
            case RCRID.PowerUpSwap:
                return WhirlwindBooster.transform.position + new Vector3(0,3,0);
            case RCRID.SolvePowerUpHint:
                return HintBooster.transform.position + new Vector3(0,3,0);
            default:
                return HintBooster.transform.position;
        }
    }
}
