/*
 * Options dialog for a consumer obstacle tile. SetTile copies the tile's flower count into
 * FlowerCount for editing, and Save writes that value back to the tile and closes the dialog.
 */
using UnityEngine;
using System.Collections.Generic;

public class ConsumerOptionsController : DialogController
{
	public int FlowerCount { get; set; }

	private ConsumerObstacle mTile;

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

	public override void Entered()
	{
		base.Entered();
	}
	#endregion

	public void SetTile(ObstacleTile tile)
	{
		// The tile must be a ConsumerObstacle for this cast, and SetTile has to run before Save,
		// which uses mTile.
		mTile = (ConsumerObstacle)tile;
		FlowerCount = mTile.FlowerCount;
	}

	public void Save()
	{
		mTile.FlowerCount = FlowerCount;
		DialogManager.Instance.Remove("ConsumerOptionsDialog");
	}
}
