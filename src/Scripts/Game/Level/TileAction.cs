using System;

/// <summary>
/// One step of the board's work (a swap, the matches and falls after it), run in a group of
/// Game.TileActions so that the board counts as settled only once every step is done. The step
/// ends itself (End) when its work is over.
/// </summary>
public class TileAction : BaseAction
{
	readonly string mName;
	readonly Action<TileAction> mWork;

	public int Index;

	public TileAction(string name, int index, Action<TileAction> work)
	{
		mName = name;
		Index = index;
		mWork = work;
	}

	public override string Name
	{
		get { return mName; }
	}

	public override bool Start()
	{
		base.Start();
		mWork(this);
		return true;
	}
}
