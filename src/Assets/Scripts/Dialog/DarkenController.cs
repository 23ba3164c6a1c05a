using UnityEngine;

public class DarkenController : DialogController
{
    public GameObject Darken;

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

        Fade(Darken, 0f, .75f, 1f, Entered);
    }

    /// <summary>
    /// Exit the specified terminate.
    /// </summary>
    /// <param name="terminate">If set to <c>true</c> terminate.</param>
    public override void Exit(bool terminate)
    {
        base.Exit(terminate);

        Fade(Darken, .75f, 0f, 1f, Exited);
    }
}
