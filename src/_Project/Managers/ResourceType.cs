/// <summary>
/// Which kind of asset ResourceManager.LoadResource loads, and so from which folder.
/// </summary>
public enum ResourceType
{
    PrefabResource,
    SpriteResource,
    MaterialResource,
}
