/*
 * Drives a purchase button that shows either custom centered text or a gem price with an icon, and
 * runs a purchase when pressed. SetData stores the item, spend path and callback and draws the
 * label. TryPurchase starts a background connectivity check and shows a spinner. FinishNetworkTest
 * then either shows a generic error dialog or asks PurchaseManager to buy, and ButtonCallback
 * clears the busy flag, restores the label and passes the result on. The spinner and the label are
 * shown in turn: StartSpinner hides the text and EndSpinner shows it again.
 */
using System;
using System.Linq;
using UnityEngine.UI;
using UnityEngine;

// This file contains the functionality for a generic purchase button with a gem icon

public class PurchaseButtonController : DialogController
{
	private PurchaseDelegate mCallback;
	private StoreItem mItem;
	private SpendPath mSpendPath;
	/// <summary>
	/// Set only once the connection test passes and cleared in ButtonCallback; while it is true,
	/// TryPurchase ignores taps, so a second request cannot start over a pending one.
	/// </summary>
	private bool mAttemptingPurchase;
	private bool mShowCustomText;
	private string mCustomText;
	private TweenSequence mSeq;

	public Text CenteredButtonText;
	public Text RightSideText;
	public GameObject GemIcon;
	public GameObject Spinner;

	public Image ButtonBorder;
	public Image ButtonFill;

	public PurchaseButtonController()
	{
	}

	public override bool Initialize(string name)
	{
		base.Initialize(name);
		Spinner.SetActive(false);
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

	/// <summary>
	/// On a null item the centered text is still written, but the item, path and callback from any
	/// earlier call are kept and the label is not redrawn.
	/// </summary>
	public void SetData(StoreItem item, SpendPath path, PurchaseDelegate callback, bool customText = false, string buttonText = null)
	{
		mShowCustomText = customText;
		mCustomText = buttonText;
		CenteredButtonText.text = buttonText;

		if (item == null)
		{
			Logger.Log("Button setup called on a null storeitem!", Logger.AssertLevel.Critical, LogTag.Store);
			return;
		}
		mItem = item;
		mSpendPath = path;
		mCallback = callback;

		SetText(true);
	}

	/// <summary>
	/// Each argument left at its default is skipped, so fully transparent black can never be
	/// applied. buttonColor is set after buttonImage, so it overrides the white tint. Example:
	/// spinnerSize 32 scales the spinner by 32 / 64 = 0.5.
	/// </summary>
	public void Customize(Sprite buttonImage = null, Color spinnerColor = default(Color), Color buttonColor = default(Color), int fontSize = 0, int spinnerSize = 64)
	{
		if (fontSize != 0)
		{
			CenteredButtonText.fontSize = fontSize;
		}
		if (buttonImage != null)
		{
			ButtonFill.gameObject.SetActive(false);
			ButtonBorder.sprite = buttonImage;
			ButtonBorder.color = Color.white;
		}
		if (spinnerColor != default(Color))
		{
			Spinner.GetComponent<Image>().color = spinnerColor;
		}
		if (buttonColor != default(Color))
		{
			ButtonBorder.color = buttonColor;
			ButtonFill.color = buttonColor; 
		}
		if (spinnerSize != 64)
		{
			float scaleFactor = spinnerSize / 64f;
			Spinner.transform.localScale = Vector3.one * scaleFactor; 
		}
	}

	public void TryPurchase()
	{
		if (mAttemptingPurchase)
		{
			return;
		}
		if (mItem == null)
		{
			return;
		}

		// Make sure we can connect to the server!
		NetworkTest.TestConnectionInBackground(PriorityType.Normal, FinishNetworkTest);
		StartSpinner();

	}

	/// <summary>
	/// Called by the background connection test. On failure the spinner stops and a generic error
	/// dialog appears, and no purchase is requested.
	/// </summary>
	public void FinishNetworkTest(bool success)
	{
		if (!success)
		{
			EndSpinner();
			GenericDialogController error = DialogManager.Instance.Show<GenericDialogController>("GenericDialog", CanvasTarget.Main, null);
			error.SetData(Translator.Instance.GetCopy("generic_msg_3"), null, false);
			return;
		}

		mAttemptingPurchase = true;
		// Attempt the purchase
		PurchaseManager.Instance.RequestPurchase(mItem, mSpendPath, ButtonCallback);

	}

	/// <summary>
	/// Completion handler passed to PurchaseManager; the busy flag is cleared and the label
	/// restored before the caller's delegate runs.
	/// </summary>
	private void ButtonCallback(StoreItem item, PurchaseRequestResult result)
	{
		mAttemptingPurchase = false;
		EndSpinner();
		if (mCallback != null)
		{
			mCallback(item, result);
		}
	}

	/// <summary>
	/// Uses the first Gem entry in Costs; an item with no costs, or with no Gem cost, shows the
	/// translated free label in upper case.
	/// </summary>
	private string GetGemText()
	{
		if (mItem.Costs.Count < 1)
		{
			Logger.Log("Error! No cost types associated with this item!", Logger.AssertLevel.Critical, LogTag.Default);
			return Translator.Instance.GetCopy("ui_free").ToUpper();
		}
		for (int i = 0; i < mItem.Costs.Count; ++i)
		{
			if (mItem.Costs[i].ID == RCRID.Gem)
			{
				return mItem.Costs[i].Quantity.ToString();
			}
		}
		Logger.Log("Warning! No Gems associated with this store item!", Logger.AssertLevel.Warning, LogTag.Default);
		return Translator.Instance.GetCopy("ui_free").ToUpper();
	}

	private void SetText(bool show)
	{
		if (show)
		{
			if (mShowCustomText)
			{
				CenteredButtonText.gameObject.SetActive(true);
				CenteredButtonText.text = mCustomText;
				RightSideText.gameObject.SetActive(false);
				GemIcon.SetActive(false);
			}
			else
			{
				CenteredButtonText.gameObject.SetActive(false);
				RightSideText.text = GetGemText();
				RightSideText.gameObject.SetActive(true);
				GemIcon.SetActive(true);
			}
		}
		else
		{
			CenteredButtonText.gameObject.SetActive(false);
			RightSideText.gameObject.SetActive(false);
			GemIcon.SetActive(false);
		}
	}

	private void StartSpinner()
	{
		// Killing any running sequence first keeps two rotations from stacking on the spinner.
		if (mSeq != null)
		{
			mSeq.ForceKill();
		}
		Spinner.SetActive(true);
		SetText(false);
		mSeq = Tween.CreateSequence("ButtonSpinner", Spinner, null, 0f);
		// The long linear rotation to -36000 degrees, one hundred full turns, keeps the spinner
		// moving until EndSpinner kills the sequence.
		mSeq.AddClip(Tween.RotateTo(new Vector3(0f, 0f, -36000f), 120f, EaseType.Linear, 0f)).Play();
	}

	private void EndSpinner()
	{
		if (mSeq != null)
		{
			mSeq.ForceKill();
		}
		Spinner.SetActive(false);
		SetText(true);
	}



}
