/// <summary>
/// The kind of a GUID: its value fills the bits above the GUID's count.
/// </summary>
public enum GUIDType
{
}
