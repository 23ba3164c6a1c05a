/// <summary>
/// The share buttons of the journal's share row (QB_ShareController): one per app, Other for the
/// share sheet's remaining apps, Android for the Android share sheet itself.
/// </summary>
public enum ShareButtonType
{
    Facebook,
    Twitter,
    Instagram,
    Pinterest,
    Other,
    Android,
}
