using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// "MoreLivesDialog", shown when the player is out of lives (or asks for more): the lives held and
/// a purchase button for a refill of lives with gems (the store item "RefillLives"). A refill bought
/// runs the caller's action; closing the dialog runs its close action.
/// </summary>
public class MoreLivesController : DialogController
{
	public const string kRefillItem = "RefillLives";

	public GameObject Darken;
	public GameObject Content;
	public Text LivesCount;
	public Text Message;
	public GameObject ButtonContainer;

	private Action mOnLives;
	private Action mOnClose;

	public override bool Initialize(string name)
	{
		base.Initialize(name);
		Darken.GetComponent<Image>().color = new Color(0f, 0f, 0f, 0f);
		MoveBy(Content, new Vector3(0f, -1100f, 0f));
		return true;
	}

	public override void Enter()
	{
		base.Enter();
		SlideUp(Content, 1100f, tInSpeed, Entered, tInSpeedOff, EaseType.EaseOutQuint);
		Fade(Darken, 0f, 0.75f, tInSpeed, null, 0f, EaseType.EaseOutSine);
	}

	public override void Exit(bool terminate)
	{
		base.Exit(terminate);
		SlideDown(Content, 1100f, tOutSpeed, null, 0f, EaseType.EaseInQuart);
		Fade(Darken, 0.75f, 0f, tOutSpeed, Exited, 0f, EaseType.EaseInQuart);
	}

	/// What to run once lives are bought, and when the dialog is closed without; a message over
	/// the offer (none when empty).
	public void SetData(Action onLives, Action onClose, string message)
	{
		mOnLives = onLives;
		mOnClose = onClose;
		Message.text = message;
		Message.gameObject.SetActive(!string.IsNullOrEmpty(message));
		LivesCount.text = Inventory.Instance.CountOf(RCRID.Life).ToString();

		PurchaseButtonController button = (PurchaseButtonController)DialogManager.Instance.AddModuleOld("PurchaseButtonModule", this, ButtonContainer);
		button.SetData(StoreManager.Instance.GetStoreItemByUniqueName(kRefillItem), SpendPath.PlainGemStore, HandlePurchase);
	}

	public void Close()
	{
		if (!IsEntered)
			return;
		DialogManager.Instance.Remove(Name);
		if (mOnClose != null)
			mOnClose();
	}

	// A refill bought: the lives are in the inventory. A failure has shown its own dialog.
	private void HandlePurchase(StoreItem item, PurchaseRequestResult result)
	{
		if (result != PurchaseRequestResult.UnableToFindProduct)
			return;
		LivesCount.text = Inventory.Instance.CountOf(RCRID.Life).ToString();
		DialogManager.Instance.Remove(Name);
		if (mOnLives != null)
			mOnLives();
	}
}
