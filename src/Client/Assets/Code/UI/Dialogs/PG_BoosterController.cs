using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// "PG_BoosterModule", one of the pre-game dialog's boosters (the power-ups taken into a level):
/// its icon and the number held, or its lock while it is not open to the level.
/// </summary>
public class PG_BoosterController : DialogController
{
	public Image Icon;
	public Text Count;
	public GameObject Lock;

	public void SetData(PowerUpType type, bool available)
	{
		// A pre-game booster is held in the inventory under its own name.
		RCRID item = (RCRID)Enum.Parse(typeof(RCRID), type.ToString());
		Icon.sprite = ResourceManager.GetSprite(GameUtils.RCRIDToImageName(item));
		Lock.SetActive(!available);
		Count.gameObject.SetActive(available);
		Count.text = Inventory.Instance.CountOf(item).ToString();
	}
}
