/*
 * A single flying reward icon. Collect shows the reward's sprite at the start point, pops it
 * outward in a direction chosen by its index, then moves its pivot toward the destination. When
 * the tween completes, it hides the icon and reports to the parent CollectRewardController through
 * ReceiveReward.
 */
using UnityEngine;
using UnityEngine.UI;

public class CollectRewardModuleController : DialogController
{
    public Image Reward;
    public GameObject Pivot;

    RCRID RewardId;
    Vector2 Origin;
    Vector2 Destination;

    CollectRewardController Parent;
    
    public override bool Initialize (string name)
    {
        base.Initialize(name);      
        
        // The icon stays hidden and centered until Collect places it.
        Reward.gameObject.SetActive(false);
        Reward.gameObject.transform.localPosition = Vector3.zero;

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

    public void Collect(RCRID type, Vector2 start, Vector2 dest, CollectRewardController ctrl, int index)
    {
        RewardId = type;
        Origin = start;
        Destination = dest;
        Parent = ctrl;

        string img = GameUtils.RCRIDToImageName(type);
        if(type == RCRID.Gem)
        {
            // Gems use one of four colored gem sprites picked at random and are drawn at 40%
            // scale.
            img = GetGemImage();
            Reward.gameObject.transform.localScale = Vector3.one * .4f;
        }

        Reward.sprite = ResourceManager.GetSprite(img);
        Reward.gameObject.transform.position = start;
        Reward.gameObject.SetActive(true);

        // Pop distances are random integers from 50 to 199 on each axis.
        int x = Random.Range(50, 200);
        int y = Random.Range(50, 200);

        // Signs follow the index so neighbouring icons spread four ways: index 0 goes (-x,-y), 1
        // goes (+x,-y), 2 goes (-x,+y) and 3 goes (+x,+y), and the pattern then repeats.
        if(index%2==0)
        {
            x = -x;
        }

        if(index/2%2==0)
        {
            y = -y;
        }

        float rot = Random.Range(100, 200);

        // The destination is converted into the pivot's local space, the pop offset is subtracted,
        // and z is cleared to zero.
        Vector3 newDest = Pivot.transform.InverseTransformPoint(dest);
        newDest -= new Vector3(x,y,newDest.z);

        // Larger pops take longer: an offset of (100, 100) has length about 141, giving 0.5 + 0.42
        // ≈ 0.92 s.
        float offsetSpeed = .5f + (Vector3.Magnitude(new Vector3(x,y,0)) * .003f);

        float rotationSpeed = Random.Range(.75f, 1.5f);

        TweenComp tween = Tween.CreateComp("Thing");
        TweenSequence popShow = tween.AddSequence(Reward.gameObject, null);
        popShow.AddClip(Tween.LocalMoveTo(new Vector3(x,y,0), offsetSpeed, EaseType.EaseOutCubic));

        // The pivot move starts after a 0.5 s delay and lasts a random 0.75 to 1.5 s.
        TweenSequence popDown = tween.AddSequence(Pivot.gameObject, null, .5f);
        popDown.AddClip(Tween.LocalMoveTo(newDest, rotationSpeed, EaseType.EaseInQuint));

        tween.OnComplete = Arrive;

        tween.Play();
    }

    public void Arrive()
    {    
        Reward.gameObject.SetActive(false);
        // Relies on Collect having set Parent.
        Parent.ReceiveReward(this);
    }

    string GetGemImage()
    {
        int imageIndex = Random.Range(0,4);

        switch(imageIndex)
        {
            case 0:
                return "Gem_Red";
            case 1:
                return "Gem_Pink";
            case 2:
                return "Gem_Purple";
            case 3:
                return "Gem_Blue";
            default:
                return "Gem_Blue";
        }
    }
}
