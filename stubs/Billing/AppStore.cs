// Stand-in of the app store's in-app-purchase service (Google Play Billing / Apple StoreKit), which
// the game's PurchaseManager asks to charge the player for an item sold for money. There is no store
// and no money here: every purchase is declined, unless a test's own call to AnswerNextPurchase sets
// the answer of the next one. A "paid" answer's receipt carries no store signature, so it is never a
// valid receipt: the game server refuses it.
using System;

namespace Billing
{
	public enum BillingResponse
	{
		Declined,
		Paid,
	}

	/// What the store answered to one purchase.
	public sealed class BillingPurchase
	{
		public string ProductId;
		public BillingResponse Response;
		public string TransactionId;
		public string Receipt;
	}

	public static class AppStore
	{
		static BillingResponse sNextResponse = BillingResponse.Declined;

		/// Asks the store to charge for a product; onFinished hears the answer.
		public static void Purchase(string productId, Action<BillingPurchase> onFinished)
		{
			BillingResponse response = sNextResponse;
			sNextResponse = BillingResponse.Declined;

			var purchase = new BillingPurchase { ProductId = productId, Response = response };
			if (response == BillingResponse.Paid)
			{
				purchase.TransactionId = Guid.NewGuid().ToString("N");
				purchase.Receipt = "{\"productId\":\"" + productId + "\",\"transactionId\":\"" + purchase.TransactionId + "\",\"signature\":\"\"}";
			}
			onFinished(purchase);
		}

		/// For tests only: the answer of the next purchase (then back to declined).
		public static void AnswerNextPurchase(BillingResponse response)
		{
			sNextResponse = response;
		}
	}
}
