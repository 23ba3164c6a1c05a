// TileEditorController.cs imports this namespace and uses nothing from it; this type only makes the namespace resolve.
namespace Common.Tiles
{
    static class TilesNamespace { }
}
