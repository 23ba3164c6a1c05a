/// <summary>
/// Told how a purchase request ended (see PurchaseRequestResult).
/// </summary>
public delegate void PurchaseDelegate(StoreItem item, PurchaseRequestResult result);
