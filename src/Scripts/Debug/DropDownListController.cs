using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// A drop-down list of strings for the editor dialogs. Its button opens the list, one copy of
/// ItemTemplate per item under ListPanel; picking an item closes the list, shows the item and
/// sends it to OnSelectionChanged, which the dialog's prefab binds to the value it edits.
/// </summary>
public class DropDownListController : MonoBehaviour
{
	/// <summary>
	/// Serializable so the event shows in the inspector and the prefab can bind listeners to it.
	/// </summary>
	[Serializable]
	public class SelectionEvent : UnityEvent<string> { }

	#region Public Members
	public List<string> Items = new List<string>();
	public GameObject ListPanel;
	public GameObject ItemTemplate;
	public Text Label;
	public SelectionEvent OnSelectionChanged = new SelectionEvent();
	#endregion

	private string mSelection;
	private List<GameObject> mItemButtons = new List<GameObject>();

	/// <summary>
	/// Shows a value set elsewhere as chosen, without sending it back. The object given (the
	/// dialog's box for this list) shows it in its Text from now on.
	/// </summary>
	public void SetSelection(string item, GameObject activeDropDown)
	{
		if (activeDropDown != null)
		{
			// From now on ShowSelection writes into this Text rather than the original Label.
			Label = activeDropDown.GetComponentInChildren<Text>();
		}
		mSelection = item;
		ShowSelection();
	}

	public void ToggleList()
	{
		if (ListPanel.activeSelf)
		{
			CloseList();
			return;
		}

		// Old buttons are cleared first so reopening never shows an item twice.
		ClearItemButtons();
		for (int i = 0; i < Items.Count; i++)
		{
			// A per-iteration copy for the closure. Capturing i would make every button read past
			// the end of Items.
			string item = Items[i];
			GameObject button = Instantiate(ItemTemplate, ListPanel.transform);
			button.name = item;
			// The template may be inactive in the prefab; the copies have to be switched on.
			button.SetActive(true);
			button.GetComponentInChildren<Text>().text = item;
			button.GetComponent<Button>().onClick.AddListener(() => Select(item));
			mItemButtons.Add(button);
		}
		ListPanel.SetActive(true);
	}

	public void Select(string item)
	{
		// The list closes even for an unknown item; the selection and listeners are then left
		// unchanged.
		CloseList();
		if (!Items.Contains(item))
		{
			Logger.Log("DropDown " + name + " has no item " + item, LogLevel.Warning, LogTag.Dialogs);
			return;
		}
		mSelection = item;
		ShowSelection();
		OnSelectionChanged.Invoke(item);
	}

	private void CloseList()
	{
		ClearItemButtons();
		ListPanel.SetActive(false);
	}

	private void ClearItemButtons()
	{
		for (int i = 0; i < mItemButtons.Count; i++)
		{
			// Destroy takes effect at the end of the frame, but the list is emptied now.
			Destroy(mItemButtons[i]);
		}
		mItemButtons.Clear();
	}

	private void ShowSelection()
	{
		if (Label != null)
		{
			Label.text = mSelection;
		}
	}
}
