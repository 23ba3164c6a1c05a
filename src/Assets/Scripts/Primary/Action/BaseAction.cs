/// <summary>
/// One step of a sequence (see ActionGroup). It starts once CanStart allows and is finished when it
/// calls End.
/// </summary>
public class BaseAction
{
	public bool Started { get; private set; }
	public bool Finished { get; private set; }

	public virtual string Name
	{
		get { return GetType().Name; }
	}

	public virtual bool CanStart()
	{
		return true;
	}

	public virtual bool Start()
	{
		Started = true;
		return true;
	}

	public void End()
	{
		Finished = true;
	}
}
