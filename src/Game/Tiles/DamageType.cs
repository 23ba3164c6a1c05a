/// <summary>
/// The kind of hit that damages an obstacle. No caller names a value (FireFlyCollectAction only
/// declares a field of it).
/// </summary>
public enum DamageType
{
}
