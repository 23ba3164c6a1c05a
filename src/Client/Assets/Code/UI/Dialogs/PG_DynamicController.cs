using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// "PG_DynamicSmallModule", the pre-game dialog's goals: a slot per goal (up to three) with the
/// goal's icon and amount, in the colour of the level's theme; a level of a special mode shows
/// its mode's frame.
/// </summary>
public class PG_DynamicController : DialogController
{
	public GameObject[] Slots;
	public Image[] Icons;
	public Text[] Amounts;
	public GameObject ModeFrame;

	public void SetData(List<ObjectiveData> objectives, LifeFocusType theme, bool specialMode)
	{
		for (int i = 0; i < Slots.Length; i++)
		{
			bool used = i < objectives.Count;
			Slots[i].SetActive(used);
			if (!used)
				continue;
			Icons[i].sprite = ResourceManager.GetSprite("Objective_" + objectives[i].Type);
			Icons[i].color = ColorUtils.GetThemeIconColor(theme);
			Amounts[i].text = objectives[i].Amount.ToString();
		}
		ModeFrame.SetActive(specialMode);
	}
}
