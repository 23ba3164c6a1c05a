/// <summary>
/// The objectives window's side the level editor uses: its colour objectives are DebugColorItem
/// modules; one removed takes its objective out of the level being edited.
/// </summary>
public partial class LevelObjectivesController : DialogController
{
	public void RemoveColorObjective(DebugColorItemController item)
	{
		LevelData level = LevelEditor.Instance.mThisLevel;
		if (level.Objectives != null)
			level.Objectives.Remove(item.Data);
		DialogManager.Instance.RemoveModuleOld(item, this);
	}
}
