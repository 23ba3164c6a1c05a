/// <summary>
/// The player's answer to the rate-the-app prompt, for RateAppManager.RateAnalytics.
/// </summary>
public enum RateResponse
{
    Yes,
    No,
}
