using UnityEngine;

public class CountdownController : DialogController
{	
    System.Action mOnGoAction;

    /// <summary>
    /// Initialize the specified name.
    /// </summary>
    /// <returns>true if successful.</returns>
    /// <c>false</c> otherwise.
    public override bool Initialize(string name)
    {
        base.Initialize(name);
       
        return true;
    }

    /// <summary>
    /// Terminate this instance.
    /// </summary>
    public override void Terminate()
    {
        base.Terminate();
    }

    /// <summary>
    /// Enter this instance.
    /// </summary>
    public override void Enter()
    {
        base.Enter();

        Entered();
    }

    /// <summary>
    /// Exit the specified terminate.
    /// </summary>
    /// <param name="terminate">If set to <c>true</c> terminate.</param>
    public override void Exit(bool terminate)
    {
        base.Exit(terminate);

        Exited();
    }

    public void SetOnGoAction(System.Action onGoAction)
    {
        mOnGoAction = onGoAction;
    }

    public void OnTickHandler()
    {
    }

    public void OnGoHandler()
    {
        if (mOnGoAction != null)
        {
            mOnGoAction();
        }
    }

    public void OnFinishedHandler()
    {
        DialogManager.Instance.Remove("Countdown_UI");
    }
}
