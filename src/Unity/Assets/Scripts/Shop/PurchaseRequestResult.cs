/// <summary>
/// How a purchase request ended. Every caller (ShopController, SolveContinueController, DebugMenu)
/// reads UnableToFindProduct as the purchase having gone through, so that is what a completed
/// purchase answers; the rest are failures, explained by PurchaseErrorController.
/// </summary>
public enum PurchaseRequestResult
{
    UnableToFindProduct,
    DifferentPurchaseInProgress,
    ExistingPurchasePending,
    InvalidStoreItemID,
    PaymentDeclined,
    ProductUnavailable,
}
