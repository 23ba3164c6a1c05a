using System;
using System.Reflection;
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

	// Opens at the value of the property that the prefab binds it to (the getter of its setter), as
	// the dialog holds it once set up.
	void Start()
	{
		if (OnAmountChanged.GetPersistentEventCount() > 0)
		{
			UnityEngine.Object target = OnAmountChanged.GetPersistentTarget(0);
			string method = OnAmountChanged.GetPersistentMethodName(0);
			PropertyInfo bound = target != null && method.StartsWith("set_") ? target.GetType().GetProperty(method.Substring(4)) : null;
			if (bound != null && bound.PropertyType == typeof(int))
				mAmount = (int)bound.GetValue(target, null);
		}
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
