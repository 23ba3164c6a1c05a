using System.Collections.Generic;
using REST;

/// <summary>
/// The player's way through the map. The levels data gives the play order and the chapters; the
/// content data splits the levels into packs, each with a theme and a quote per level. The map's
/// markers are the levels in order, each pack closed by its theme's progress marker; a pack sits
/// on the map's pies of six slices (pack k = pie k / 6, slice k % 6). Results are saved on the
/// device and synced with the server profile (level scores, and the packs' themes).
/// </summary>
public partial class ProgressManager
{
	private const int kSlicesPerPie = 6;
	private const string kThemesRecord = "ThemeProgress";

	private readonly Dictionary<long, int> mOrder = new Dictionary<long, int>();
	private readonly Dictionary<long, ProgressPoint> mLevelMarkers = new Dictionary<long, ProgressPoint>();
	private readonly Dictionary<long, long> mPhrases = new Dictionary<long, long>();
	private readonly Dictionary<string, int> mUnsentScores = new Dictionary<string, int>();
	private readonly Dictionary<string, int> mUnsentThemes = new Dictionary<string, int>();
	private readonly List<PackData> mPacks = new List<PackData>();
	private List<AreaData> mAreas = new List<AreaData>();
	private List<long> mSequence = new List<long>();
	private int mPackLength;

	/// The map's markers in map order.
	public List<ProgressPoint> Markers { get; private set; }

	/// The map's chapters with their markers.
	public List<Chapter> Chapters { get; private set; }

	public ProgressManager()
	{
		Markers = new List<ProgressPoint>();
		Chapters = new List<Chapter>();
	}

	/// The level to play next: the first one not beaten (the last one once all are).
	public long CurrentActiveLevel
	{
		get
		{
			// Every level of mSequence has a marker here, since StartUp rebuilds them with
			// ReloadLevels.
			for (int i = 0; i < mSequence.Count; i++)
				if (!mLevelMarkers[mSequence[i]].Complete)
					return mSequence[i];
			// 0 when there are no levels at all.
			return mSequence.Count > 0 ? mSequence[mSequence.Count - 1] : 0;
		}
	}

	/// The play order of the last level there is.
	public int LastPlayableLevel
	{
		get { return mSequence.Count; }
	}

	/// Reads the play order and chapters from the levels in play.
	public bool StartUp()
	{
		LevelsData levels = Game.Instance.FullLevelsData;
		if (levels == null || levels.LevelSequence == null)
			return false;
		mSequence = new List<long>(levels.LevelSequence);
		mAreas = levels.AreasList ?? new List<AreaData>();
		mOrder.Clear();
		for (int i = 0; i < mSequence.Count; i++)
			mOrder[mSequence[i]] = i + 1;
		ReloadLevels();
		return true;
	}

	/// Lays the quotes and themes of the content data on the levels, then pairs the quote
	/// collection with them.
	public bool RefreshAllContent()
	{
		ContentData content = DataManager.Instance.GetData<ContentData>(DataType.Content, AccessLevel.StartAtServer);
		if (content == null || content.PackGroups == null || content.PackGroups.Count == 0)
			return false;
		PackGroupData group = content.PackGroups[0];
		// A PackLength of zero or less counts as 1, so the pack arithmetic below stays defined.
		mPackLength = group.PackLength > 0 ? group.PackLength : 1;
		mPhrases.Clear();
		mPacks.Clear();
		// Packs are keyed "0", "1" and so on. Reading stops at the first missing key, so packs
		// after a gap are not read.
		for (int pack = 0; group.Packs != null && group.Packs.ContainsKey(pack.ToString()); pack++)
		{
			PackData data = group.Packs[pack.ToString()];
			mPacks.Add(data);
			for (int j = 0; j < mPackLength && data.PhraseIDs != null && j < data.PhraseIDs.Count; j++)
			{
				// For example, with a pack length of 10, pack 2 with j 3 gives index 23, the 24th
				// level in play order.
				int index = pack * mPackLength + j;
				if (index < mSequence.Count)
					mPhrases[mSequence[index]] = data.PhraseIDs[j];
			}
		}
		// Rebuilt so the markers pick up the new packs' themes.
		ReloadLevels();
		QuoteManager.Instance.Initialize();
		return true;
	}


	/// Rebuilds the markers and chapters from the saved results.
	public void ReloadLevels()
	{
		Markers = new List<ProgressPoint>();
		mLevelMarkers.Clear();
		for (int i = 0; i < mSequence.Count; i++)
		{
			int pack = mPackLength > 0 ? i / mPackLength : 0;
			var marker = new ProgressPoint(mSequence[i], MapMarkerType.Normal);
			marker.LevelIndex = i + 1;
			// For example, pack 13 sits on pie 2, slice 1.
			marker.Pie = pack / kSlicesPerPie;
			marker.Slice = pack % kSlicesPerPie;
			marker.Theme = pack < mPacks.Count ? mPacks[pack].Theme : LifeFocusType.None;
			Markers.Add(marker);
			mLevelMarkers[marker.Id] = marker;
			// A pack ends after every mPackLength levels, or at the last level, and only for packs
			// that have data. Its theme marker follows the pack's last level.
			bool packEnds = mPackLength > 0 && pack < mPacks.Count && ((i + 1) % mPackLength == 0 || i == mSequence.Count - 1);
			if (packEnds)
			{
				var theme = new ProgressPoint(GameUtils.CalculateSliceId(marker.Pie, marker.Slice), MapMarkerType.Progress);
				theme.Pie = marker.Pie;
				theme.Slice = marker.Slice;
				theme.Theme = marker.Theme;
				Markers.Add(theme);
			}
		}

		Chapters = new List<Chapter>();
		int start = 0;
		for (int a = 0; a < mAreas.Count; a++)
		{
			var chapter = new Chapter { Data = mAreas[a], StartLevelIndex = start, LevelCount = mAreas[a].LevelCount };
			foreach (ProgressPoint marker in Markers)
			{
				// A theme marker belongs to the chapter of its pack's first level. A level marker
				// belongs to the chapter of its own index.
				int first = GetFirstLevelIndexOfPack(marker.Pie * kSlicesPerPie + marker.Slice);
				int index = marker.Type == MapMarkerType.Progress ? first : marker.LevelIndex - 1;
				if (index >= start && index < start + chapter.LevelCount)
					chapter.Markers.Add(marker);
			}
			Chapters.Add(chapter);
			// Chapters take consecutive runs of levels in play order, each LevelCount long.
			start += chapter.LevelCount;
		}
		UpdateAllProgress();
	}

	/// Marks each marker complete or locked from the saved results: a level opens once the one
	/// before is beaten; a theme's marker once the pack's levels are.
	public void UpdateAllProgress()
	{
		bool open = true;
		for (int i = 0; i < Markers.Count; i++)
		{
			ProgressPoint marker = Markers[i];
			if (marker.Type == MapMarkerType.Progress)
			{
				// A theme marker opens once the level before it is beaten. It leaves `open`
				// unchanged, so the next level still follows that level.
				marker.Complete = GetSavedTheme(marker.Pie, marker.Slice) != LifeFocusType.None;
				marker.Locked = !open;
				continue;
			}
			marker.Complete = SaveUtils.GetAlreadyBeat(marker.Id);
			marker.Locked = !open;
			// A level opens only when the one before it is beaten. The first is always open.
			open = marker.Complete;
		}
	}

	/// Forgets the progress of the account that logged out.
	public void ClearProgress()
	{
		mUnsentScores.Clear();
		mUnsentThemes.Clear();
		for (int i = 0; i < Markers.Count; i++)
		{
			Markers[i].Complete = false;
			// Only the first marker stays unlocked.
			Markers[i].Locked = i > 0;
		}
	}

	/// Brings the server profile's results down: a better score there, or a theme chosen on
	/// another device, is saved here. False when there is no profile to sync with.
	public bool SyncServerProgress()
	{
		if (!AccountManager.Instance.IsLoggedIn || !AccountManager.Instance.HasProfileData)
			return false;
		ProfileDetails profile = AccountManager.Instance.Login.profile;
		foreach (KeyValuePair<string, int> score in profile.level_scores)
		{
			long id;
			// The server's score replaces the local one only when it is higher. Keys that are not
			// numbers are skipped.
			if (long.TryParse(score.Key, out id) && score.Value > SaveUtils.GetLevelSaveData(id).Score)
				SaveServerScore(id, score.Value);
		}
		foreach (KeyValuePair<string, int> pack in profile.packs)
		{
			long sliceId;
			// The key is read as pie * 10 + slice, so 21 is pie 2, slice 1. A theme already saved
			// here is kept.
			if (long.TryParse(pack.Key, out sliceId) && GetSavedTheme((int)(sliceId / 10), (int)(sliceId % 10)) == LifeFocusType.None)
				SetSavedTheme((int)(sliceId / 10), (int)(sliceId % 10), (LifeFocusType)pack.Value);
		}
		SaveLoadManager.Instance.RequestSave();
		UpdateAllProgress();
		// A log-in while the map shows (Facebook connect, log out) brings its markers up to date.
		if (Game.Instance.CurrentMapManager != null)
			Game.Instance.CurrentMapManager.RefreshMarkers();
		return true;
	}

	/// The level results saved here that the server profile lacks or has lower.
	public Dictionary<string, int> GetScoresMissingOnServer()
	{
		var missing = new Dictionary<string, int>();
		// Without profile data, every local score counts as missing.
		Dictionary<string, int> server = AccountManager.Instance.HasProfileData ? AccountManager.Instance.Login.profile.level_scores : new Dictionary<string, int>();
		foreach (long id in mSequence)
		{
			int local = SaveUtils.GetLevelSaveData(id).Score;
			int remote;
			if (local > 0 && (!server.TryGetValue(id.ToString(), out remote) || remote < local))
				missing[id.ToString()] = local;
		}
		return missing;
	}

	/// Saves a level's result; sent to the server now, or with the next UpdateLevelChanges.
	public void SaveLevelProgress(long levelId, int score, int stars, bool sendNow)
	{
		SaveUtils.SaveLevelResults(levelId, score, stars);
		// What is sent is the score as saved after SaveLevelResults, not this play's argument.
		mUnsentScores[levelId.ToString()] = SaveUtils.GetLevelSaveData(levelId).Score;
		if (mLevelMarkers.ContainsKey(levelId))
			mLevelMarkers[levelId].Complete = SaveUtils.GetAlreadyBeat(levelId);
		// A beaten level's quote goes into the journal at once.
		if (score > 0 && GetLevelPhrase(levelId) != 0)
			QuoteManager.Instance.GetQuoteById(GetLevelPhrase(levelId)).Complete = true;
		if (sendNow)
			UpdateLevelChanges();
	}

	/// Saves the theme the player chose for a pack; sent to the server now, or with the next
	/// UpdateLevelChanges.
	public void SaveThemeProgress(int pie, int slice, LifeFocusType theme, bool sendNow)
	{
		SetSavedTheme(pie, slice, theme);
		SaveLoadManager.Instance.RequestSave();
		mUnsentThemes[GameUtils.CalculateSliceId(pie, slice).ToString()] = (int)theme;
		if (sendNow)
			UpdateLevelChanges();
	}

	/// Sends the results saved since the last send to the server profile.
	public void UpdateLevelChanges()
	{
		if (mUnsentScores.Count == 0 && mUnsentThemes.Count == 0)
			return;
		if (mUnsentScores.Count > 0)
			AccountManager.Instance.UpdateDirtyLevels(new Dictionary<string, int>(mUnsentScores));
		if (mUnsentThemes.Count > 0)
			AccountManager.Instance.UpdateDirtyPacks(new Dictionary<string, int>(mUnsentThemes));
		AccountManager.Instance.PutProfileData();
		mUnsentScores.Clear();
		mUnsentThemes.Clear();
	}

	/// The play order of a level (1 = first); 0 when it is not a normal level.
	public int GetLevelOrder(long levelId)
	{
		int order;
		return mOrder.TryGetValue(levelId, out order) ? order : 0;
	}

	/// The quote solved in a level; 0 when it has none.
	public long GetLevelPhrase(long levelId)
	{
		long phrase;
		return mPhrases.TryGetValue(levelId, out phrase) ? phrase : 0;
	}

	public ProgressPoint GetMarkerForLevel(long levelId)
	{
		ProgressPoint marker;
		return mLevelMarkers.TryGetValue(levelId, out marker) ? marker : null;
	}

	public LifeFocusType GetThemeOfLevel(long levelId)
	{
		ProgressPoint marker = GetMarkerForLevel(levelId);
		return marker == null ? LifeFocusType.None : marker.Theme;
	}

	/// The chapter (index in the areas) that a pack's levels begin in; -1 past the last.
	public int GetAreaOfSlice(int pie, int slice)
	{
		return GetAreaOfIndex(GetFirstLevelIndexOfPack(pie * kSlicesPerPie + slice));
	}

	/// The chapter (index in the areas) of a level; -1 when it is in none.
	public int GetAreaOfLevel(long levelId)
	{
		return GetAreaOfIndex(GetLevelOrder(levelId) - 1);
	}

	private int GetAreaOfIndex(int index)
	{
		// A level with no order (GetLevelOrder 0, so index -1) is in no chapter.
		if (index < 0)
			return -1;
		int start = 0;
		for (int a = 0; a < mAreas.Count; a++)
		{
			if (index < start + mAreas[a].LevelCount)
				return a;
			start += mAreas[a].LevelCount;
		}
		return -1;
	}

	private int GetFirstLevelIndexOfPack(int pack)
	{
		// For example, pack 3 with a pack length of 10 starts at index 30.
		return pack * (mPackLength > 0 ? mPackLength : 1);
	}

	private static LifeFocusType GetSavedTheme(int pie, int slice)
	{
		SaveLoadManager.SaveLoadRecord record = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord(kThemesRecord, false);
		SaveLoadManager.SaveLoadField field = record == null ? null : record.GetSaveLoadField(GameUtils.CalculateSliceId(pie, slice).ToString(), false);
		// When no record or field exists, the theme reads as None, meaning none has been chosen.
		return field == null ? LifeFocusType.None : (LifeFocusType)field.Integer;
	}

	private static void SetSavedTheme(int pie, int slice, LifeFocusType theme)
	{
		SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord(kThemesRecord).GetSaveLoadField(GameUtils.CalculateSliceId(pie, slice).ToString()).Integer = (int)theme;
	}

	/// A better score from the server: kept as the level's best, as SaveUtils keeps it, without
	/// counting a play.
	private static void SaveServerScore(long levelId, int score)
	{
		// Writes the Score field only, so the level's play count is untouched.
		SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Level" + levelId).GetSaveLoadField("Score").Integer = score;
	}
}
