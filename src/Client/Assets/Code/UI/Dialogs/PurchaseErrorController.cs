/*
 * Shows a modal error panel after a failed purchase request and picks header and detail copy from
 * the result and the request flags. Initialize caches the Text components and parks the panel
 * offscreen behind a clear backdrop. Enter slides the panel up and fades the backdrop. Exit slides
 * it down, and when that slide finishes, EndExit runs the delegate given to SetData and then
 * reports the exit. Close removes the dialog through DialogManager by name.
 */
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

// This files handles the purchase error dialog that gets popped up if there are incorrect receipts or validations occur

public class PurchaseErrorController : DialogController
{
	/// <summary>
	/// Distance the panel is moved below its place in Initialize, then slid back up by in Enter and
	/// down again by in Exit.
	/// </summary>
	private const float kOffscreenShift = 1000;

	public GameObject Contents;
	public GameObject Darken;
	public GameObject HeaderText;
	public GameObject Details;

	private Text mHeaderText;
	private Text mDetailsText;

	private System.Action mEndDelegate;

	public PurchaseErrorController()
	{
	}

	public override bool Initialize(string name)
	{
		base.Initialize(name);
		Contents.GetComponent<Image>().material = ColorUtils.GenericMaterial();
		MoveBy(Contents, new Vector3(0, -kOffscreenShift, 0));
		// The backdrop starts fully transparent so that Enter can fade it in.
		Darken.GetComponent<Image>().color = new Color(0, 0, 0, 0);

		mHeaderText = HeaderText.GetComponent<Text>();
		mDetailsText = Details.GetComponent<Text>();

		return true;
	}

	public override void Terminate()
	{
		base.Terminate();
	}

	public override void Enter()
	{
		base.Enter();
		SlideUp(Contents, kOffscreenShift, tInSpeed, new System.Action(Entered), tInSpeedOff, EaseType.EaseInOutQuint);
		Fade(Darken, 0f, tInSpeed, 0.3f, null, 0f, EaseType.EaseOutSine);
	}

	public override void Exit(bool terminate)
	{
		base.Exit(terminate);
		// EndExit runs only when the slide-down finishes, so the end delegate fires after the
		// panel is out of view.
		SlideDown(Contents, kOffscreenShift, tOutSpeed, new System.Action(EndExit), 0f, EaseType.EaseInQuart);
		Fade(Darken, 0.75f, 0f, tOutSpeed, null, 0f, EaseType.EaseInQuart);
	}

	/// <summary>
	/// The end delegate runs before the exit is reported to the base class.
	/// </summary>
	public void EndExit()
	{
		if (mEndDelegate != null)
		{
			mEndDelegate();
		}

		base.Exited();
	}

	/// <summary>
	/// Call after Initialize, since the Text components are cached there. PreRequest is tested
	/// before FromRedServer, so when both are set the pre-request copy wins. Example: PreRequest |
	/// WillRetry with ExistingPurchasePending gives the already-started header and msg_5 followed
	/// by a space and msg_6.
	/// </summary>
	public void SetData(System.Action endDelegate, PurchaseRequestResult result, PurchaseRequestFlags flags)
	{
		mEndDelegate = endDelegate;

		string headerText = Translator.Instance.GetCopy("purchase_error_processing");
		string detailsText = string.Empty;

		if ((flags & PurchaseRequestFlags.PreRequest) != 0) // It's an error for a reason we know!
		{
			headerText = Translator.Instance.GetCopy("purchase_error_star");
			detailsText = Translator.Instance.GetCopy("purchase_error_msg_1");
			if (result == PurchaseRequestResult.DifferentPurchaseInProgress)
			{
				detailsText = Translator.Instance.GetCopy("purchase_error_msg_2");
			}
			else if (result == PurchaseRequestResult.InvalidStoreItemID)
			{
				detailsText = Translator.Instance.GetCopy("purchase_error_msg_3");
			}
			else if (result == PurchaseRequestResult.ProductUnavailable)
			{
				detailsText = Translator.Instance.GetCopy("purchase_error_msg_4");
			}
			else if (result == PurchaseRequestResult.ExistingPurchasePending)
			{
				detailsText = Translator.Instance.GetCopy("purchase_error_msg_5");
				if ((flags & PurchaseRequestFlags.WillRetry) != 0)
				{
					headerText = Translator.Instance.GetCopy("purchase_error_already_started");
					detailsText += " " + Translator.Instance.GetCopy("purchase_error_msg_6");
				}
			}
		}
		else if ((flags & PurchaseRequestFlags.FromRedServer) != 0) // Something went wrong with the purchase handling
		{
			headerText = Translator.Instance.GetCopy("purchase_error_validation");
			detailsText = Translator.Instance.GetCopy("purchase_error_contact_support");
			if ((flags & PurchaseRequestFlags.WillRetry) != 0)
			{
				detailsText = Translator.Instance.GetCopy("purchase_error_msg_7");
			}
		}
		else
		{
			// Results not matched below, such as DifferentPurchaseInProgress, keep the try-again
			// copy.
			headerText = Translator.Instance.GetCopy("purchase_error_processing");
			detailsText = Translator.Instance.GetCopy("purchase_error_try_again");
			if (result == PurchaseRequestResult.InvalidStoreItemID)
			{
				detailsText = Translator.Instance.GetCopy("purchase_error_msg_8");
			}
			else if (result == PurchaseRequestResult.ProductUnavailable)
			{
				detailsText = Translator.Instance.GetCopy("purchase_error_msg_4");
			}
			else if (result == PurchaseRequestResult.ExistingPurchasePending)
			{
				detailsText = Translator.Instance.GetCopy("purchase_error_msg_5");
			}
			else if (result == PurchaseRequestResult.PaymentDeclined)
			{
				detailsText = Translator.Instance.GetCopy("purchase_error_declined");
			}
		}

		// Unity's bool check skips labels whose component was not found in Initialize or has been
		// destroyed.
		if (mHeaderText)
		{
			mHeaderText.text = headerText;
		}
		if (mDetailsText)
		{
			mDetailsText.text = detailsText;
		}
	}

	public void Close()
	{
		DialogManager.Instance.Remove("PurchaseErrorDialog");
	}
	

}
