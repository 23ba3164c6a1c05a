using System.Collections.Generic;

/// <summary>
/// The chapter editor's side of the level editor: the level packs it has open (the unassigned
/// levels "u", event packs) and which of them have changes to save; the last level open to
/// players; opening a level to edit.
/// </summary>
public partial class LevelEditor
{
	/// The level packs open in the editor, by tag. A chapter's tag (its index) stands for the
	/// normal levels, which the levels data keeps in one list for every chapter.
	public class PackList : Dictionary<string, LevelsPackData>
	{
		public new LevelsPackData this[string tag]
		{
			get
			{
				LevelsPackData pack;
				if (TryGetValue(tag, out pack))
					return pack;
				if (!Utils.IsThisAnInt(tag))
					throw new KeyNotFoundException("The level pack " + tag + " is not open in the editor.");
				pack = new LevelsPackData();
				pack.LevelsList = Game.Instance.LevelsList;
				return pack;
			}
			set { base[tag] = value; }
		}
	}

	private readonly PackList mPacksInMemory = new PackList();
	private readonly List<string> mDirtyPacks = new List<string>();

	public PackList PacksInMemory
	{
		get { return mPacksInMemory; }
	}

	/// The packs changed since they were last saved.
	public List<string> DirtyPacks
	{
		get { return mDirtyPacks; }
	}

	/// Notes that a pack has changes to save. A chapter's levels are saved with the levels data
	/// every time, so a chapter is not noted.
	public void MarkPackForDirty(string tag)
	{
		if (string.IsNullOrEmpty(tag) || Utils.IsThisAnInt(tag) || mDirtyPacks.Contains(tag))
			return;
		mDirtyPacks.Add(tag);
	}

	/// The level (by play order) after which players find no more.
	public void MarkLastLevel(int levelIndex)
	{
		Game.Instance.FullLevelsData.LastLevelIndex = levelIndex;
	}

	/// Opens a level of a pack (or chapter) to edit: the game plays it as the editor's level.
	public void StartUp(LevelData level, string pack)
	{
		Logger.Log("Edit level " + level.ID + " of " + pack, LogLevel.Info, LogTag.Default);
		mThisLevel = level;
		Game.Instance.TransitionToEditorLevel(level);
	}
}
