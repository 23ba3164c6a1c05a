using System.Text;

/// <summary>
/// String helpers.
/// </summary>
public static class StringUtils
{
	private static readonly StringBuilder mBuilder = new StringBuilder();

	/// <summary>
	/// One shared StringBuilder, emptied, for building short strings without garbage.
	/// Use the result before asking for it again.
	/// </summary>
	public static StringBuilder GetStringBuilder()
	{
		mBuilder.Length = 0;
		return mBuilder;
	}
}
