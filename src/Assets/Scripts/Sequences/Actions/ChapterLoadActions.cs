using UnityEngine;

// The steps of SequenceManager's chapter and episode load sequences: a loading screen while the
// map's pack and the chapter's offer are fetched, then the map's scene loaded.

/// <summary>
/// The loading screen ("LoadingLightDialog") comes up.
/// </summary>
public class ShowLoadingScreenAction : BaseAction
{
	public override bool Start()
	{
		base.Start();
		if (DialogManager.Instance.Show("LoadingLightDialog", End) == null)
			End();
		return true;
	}
}

/// <summary>
/// Fetches a chapter map's pack (as a level's scene is fetched).
/// </summary>
public class DownloadChapterAction : DownloadEnvironmentAction
{
	public DownloadChapterAction(string mapScene) : base(mapScene)
	{
	}
}

/// <summary>
/// Fetches the chapter's special offer pack, when the offer is open and not loaded.
/// </summary>
public class DownloadOfferAction : BaseAction
{
	readonly int mChapter;

	public DownloadOfferAction(int chapter)
	{
		mChapter = chapter;
	}

	public override bool Start()
	{
		base.Start();
		if (!StoreManager.Instance.IsChapterOfferUnlocked(mChapter) || AssetBundleManager.Instance.IsChapterOfferLoaded(mChapter))
			End();
		else
			AssetBundleManager.Instance.PreloadChapterOffer(mChapter, End, End);
		return true;
	}
}

/// <summary>
/// The loading screen goes.
/// </summary>
public class RemoveLoadingScreenAction : BaseAction
{
	public override bool Start()
	{
		base.Start();
		DialogManager.Instance.Remove("LoadingLightDialog", End);
		return true;
	}
}

/// <summary>
/// Loads a map's scene (a scene already up is kept).
/// </summary>
public class LoadChapterAction : LevelLoadAction
{
	public LoadChapterAction(string mapScene) : base(mapScene, 0, null, LevelSource.Normal)
	{
		mRemoveWithLevel = false;
	}
}
