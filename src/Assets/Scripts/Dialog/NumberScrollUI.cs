using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// A number picker for the debug and editor dialogs: the amount shown in a Text, stepped up and down
/// by its buttons between 0 and MaxAmount. Each step sends the amount to OnAmountChanged, which
/// the dialog's prefab binds to the value it edits (e.g. DebugLevelJumpController.Level).
/// </summary>
public class NumberScrollUI : MonoBehaviour
{
	[Serializable]
	public class AmountEvent : UnityEvent<int> { }

	public Text AmountText;
	public int MaxAmount = 99;
	public AmountEvent OnAmountChanged = new AmountEvent();

	private int mAmount;

	void Start()
	{
		ShowAmount();
	}

	/// Shows a value set elsewhere, without sending it back.
	public void UpdateAmountToValue(int value)
	{
		mAmount = value;
		ShowAmount();
	}

	public void Increase()
	{
		ScrollTo(Math.Min(mAmount + 1, MaxAmount));
	}

	public void Decrease()
	{
		ScrollTo(Math.Max(mAmount - 1, 0));
	}

	private void ScrollTo(int value)
	{
		if (value == mAmount)
			return;
		mAmount = value;
		ShowAmount();
		OnAmountChanged.Invoke(mAmount);
	}

	private void ShowAmount()
	{
		if (AmountText != null)
			AmountText.text = mAmount.ToString();
	}
}
