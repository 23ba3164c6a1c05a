/// <summary>
/// "GenericProcessingDialog": shown, with no buttons, while the game waits on a service; its caller
/// removes it when the wait is over. A caller on the map locks the map while it waits; the map takes
/// touches again when the dialog leaves.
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
        if ( Game.Instance.CurrentMapManager != null )
        {
            Game.Instance.CurrentMapManager.Resume();
        }

        base.Exit( terminate );
        Exited();
    }
}
