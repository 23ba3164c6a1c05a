/// <summary>
/// The level editor: the level being edited.
/// </summary>
public partial class LevelEditor
{
	private static LevelEditor mInstance;

	public static LevelEditor Instance
	{
		get
		{
			if (mInstance == null)
				mInstance = new LevelEditor();
			return mInstance;
		}
	}

	/// The level open in the editor.
	public LevelData mThisLevel = new LevelData();
}
