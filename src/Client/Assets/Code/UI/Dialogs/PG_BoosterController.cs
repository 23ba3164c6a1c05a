using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// "PG_BoosterModule", one of the pre-game dialog's boosters (the power-ups taken into a level):
/// its icon and the number held, or its lock while it is not open to the level. A tap on an open
/// booster the player holds chooses it for the level (again: no longer); the level's start puts
/// the chosen ones on the board and spends them (PregameAction).
/// </summary>
public class PG_BoosterController : DialogController
{
	public Image Icon;
	public Text Count;
	public GameObject Lock;
	public GameObject Selected;

	private PowerUpType mType;
	private RCRID mItem;
	private bool mAvailable;

	public void SetData(PowerUpType type, bool available)
	{
		// A pre-game booster is held in the inventory under its own name.
		RCRID item = (RCRID)Enum.Parse(typeof(RCRID), type.ToString());
		mType = type;
		mItem = item;
		mAvailable = available;
		Icon.sprite = ResourceManager.GetSprite(GameUtils.RCRIDToImageName(item));
		Lock.SetActive(!available);
		Count.gameObject.SetActive(available);
		Count.text = Inventory.Instance.CountOf(item).ToString();
		Selected.SetActive(false);
	}

	public void HandleTap()
	{
		if (!mAvailable || !Inventory.Instance.Contains(mItem))
			return;
		if (!Game.Instance.PowerUps.PregamePowerups.Remove(mType))
			Game.Instance.PowerUps.PregamePowerups.Add(mType);
		Selected.SetActive(Game.Instance.PowerUps.PregamePowerups.Contains(mType));
	}
}
