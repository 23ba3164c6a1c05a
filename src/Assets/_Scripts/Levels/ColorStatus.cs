/// <summary>
/// Save state shown by a status light: Transparent = nothing unsaved, Warning = saved on the device only,
/// Error = unsaved changes.
/// </summary>
public enum ColorStatus
{
	Transparent,
	Warning,
	Error
}
