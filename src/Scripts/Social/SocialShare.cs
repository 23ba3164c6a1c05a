/// <summary>
/// The game's wrapper over the device's share sheet, for quote cards. There is no device here: a
/// share is logged and kept as LastShare, and the call returns at once, as the native sheet's does.
/// </summary>
public static class SocialShare
{
    /// The last share: the quote, the app it went to ("ShareSheet" when the player picks) and the
    /// screen it was asked from.
    public static string LastShare { get; private set; }

    /// Opens the share sheet for a quote; the player picks the app.
    public static void ShareQuote(long quoteID, string source)
    {
        Share(quoteID, "ShareSheet", source);
    }

    /// Shares a quote straight to one app (a ShareButtonType's name).
    public static void ShareQuoteDirect(long quoteID, string platform, string source)
    {
        Share(quoteID, platform, source);
    }

    static void Share(long quoteID, string platform, string source)
    {
        LastShare = "quote " + quoteID + " to " + platform + " from " + source;
        Logger.Log("Shared " + LastShare, LogLevel.Normal, LogTag.Social);
    }
}
