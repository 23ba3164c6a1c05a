/// <summary>
/// "GenericProcessingDialog": shown, with no buttons, while the game waits on a service; its caller
/// removes it when the wait is over.
/// </summary>
public class GenericProcessingController : DialogController
{
    public override void Enter()
    {
        base.Enter();
        Entered();
    }

    public override void Exit( bool terminate )
    {
        base.Exit( terminate );
        Exited();
    }
}
