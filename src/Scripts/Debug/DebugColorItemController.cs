/*
 * Debug list entry that shows one collect objective as a text label and can ask its enclosing
 * dialog to drop it. Setting Data rebuilds the TileType label, which refreshes the "TileType" UI
 * binding, and Remove climbs the hierarchy to find the dialog that owns this entry.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugColorItemController : DialogController
{
	#region Public Members

	#endregion
	#region Private Members
	private string mTileType;
	private ObjectiveData mData;
	#endregion

	#region Properties
	public string TileType
	{
		get { return mTileType; }
		set { mTileType = value; UIBindings.Instance.Refresh("TileType"); }
	}
	public ObjectiveData Data
	{
		get { return mData; }
		set
		{
			mData = value;
			// Only amounts above one are pluralised: Amount 3 gives "3 <Collect> Tiles", Amount 1
			// gives "1 <Collect> Tile". Assigning through TileType also triggers the binding
			// refresh.
			TileType = mData.Amount + " " + mData.Collect.ToString() + (mData.Amount > 1 ? " Tiles" : " Tile");
		}
	}
	#endregion
	#region Overrides

	public override bool Initialize(string name)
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
	#endregion

	public void Remove()
	{
		LevelObjectivesController parent = (LevelObjectivesController)FindMyController();
		if (parent != null)
		{
			parent.RemoveColorObjective(this);
		}
	}

	/// <summary>
	/// Starts at this object's parent and climbs one level at a time, stopping at the first
	/// DialogController found or at an object named "UI".
	/// </summary>
	private DialogController FindMyController()
	{
		Transform trans = this.gameObject.transform;
		DialogController parent = null;
		do
		{
			trans = trans.parent;
			parent = trans.gameObject.GetComponent<DialogController>();
		} while (parent == null && trans.gameObject.name != "UI");
		return parent;
	}

}
