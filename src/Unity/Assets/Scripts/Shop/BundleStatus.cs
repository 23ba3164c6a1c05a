/// <summary>
/// The load state of the shop's asset bundles. ShopController keeps one but never reads it (it
/// counts packs instead), so it has no states.
/// </summary>
public enum BundleStatus
{
}
