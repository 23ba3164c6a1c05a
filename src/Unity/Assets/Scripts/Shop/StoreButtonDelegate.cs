/// <summary>
/// What a store dialog runs when its purchase succeeded or failed.
/// </summary>
public delegate void StoreButtonDelegate();
