/// <summary>
/// Where in the game a purchase was started (for telemetry and the shop's follow-up).
/// </summary>
public enum SpendPath
{
    PlainGemStore,
    BuyAnotherSolve,
    Debug,
}
