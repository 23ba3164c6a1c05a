/// <summary>
/// The game's tutorials, from the tutorials data (Data/Tutorials.json).
/// </summary>
public partial class TutorialManager
{
	public TutorialsData Data { get; private set; }

	/// Reads the tutorials data.
	public bool StartUp()
	{
		Data = DataManager.Instance.GetData<TutorialsData>(DataType.Tutorials, AccessLevel.StartAtServer);
		return Data != null;
	}
}
