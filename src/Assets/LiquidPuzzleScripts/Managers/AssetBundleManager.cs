/*
 * Keeps asset bundles downloaded by URL in memory and loads assets out of them, running one
 * download at a time. PreLoadAsset and PreLoadPack map an asset name to a pack and then a URL
 * through AssetsData. BeginOrQueueDownload then records per-URL success and fail callbacks, and
 * either starts the DownloadAssetBundle coroutine or queues the URL for Update to start once the
 * single download slot is free. Update also runs a stall timer that fails the current URL when
 * download progress stops moving. GetPreloadedAsset never downloads; it only reads bundles that an
 * earlier preload has already put in memory.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using JsonFx.Json;

public class AssetBundleManager : MonoBehaviour
{
	#region -------------------[ Singleton ]-------------------
	private static AssetBundleManager _instance;
	
	
	//Using this property find our instance rather than searching and finding it all the time!
	public static AssetBundleManager Instance
	{
		get
		{
			// The "Main" object is looked up on each call until a component is cached. If the
			// object is missing, this returns null and the lookup is tried again next time.
			if(_instance == null)
			{
				GameObject go = GameObject.Find("Main");
				
				if(go == null)
				{
					Logger.Log("ERROR! Could not find the main object while initializing assetbundlemanager!!", LogSeverity.Error, LogTag.Default);
					return null;
				}
				_instance = GameObject.Find("Main").GetComponent<AssetBundleManager>();
			}
			return _instance;
		}
	}
	#endregion -------------------[ End Singleton ]-------------------

	/// <summary>
	/// Loaded bundles, keyed by full URL (Globals.AssetURL plus a PackToPath value). An entry is
	/// added only after a download succeeds, and nothing here removes one.
	/// </summary>
	private Dictionary<string, AssetBundle> mAssetBundleRefs = new Dictionary<string, AssetBundle>();
	/// <summary>
	/// True while a DownloadAssetBundle coroutine holds the single download slot.
	/// BeginOrQueueDownload and Update start a new download only when this is false.
	/// </summary>
	private bool mDownloading = false;

	private LoadingController mLoadScreen = null;
	/// <summary>
	/// The request currently tracked for progress and timeout. Each coroutine compares its own
	/// request to this field to find out whether a newer download has replaced it.
	/// </summary>
	private WWW www;
	private AssetsData mAssets = null;
	/// <summary>
	/// URLs waiting for the download slot. Update starts at most one of them per frame.
	/// </summary>
	private Queue<string> mLoadQueue = new Queue<string>();
	/// <summary>
	/// The URL whose download armed the stall timer. It receives the fail callbacks on timeout, and
	/// BeginOrQueueDownload checks it so the URL in flight is not queued again.
	/// </summary>
	private string mCurrentURL = null;

	/// <summary>
	/// Callback lists per URL. Both lists for a URL are dropped together once either set runs, so
	/// each registered callback fires at most once.
	/// </summary>
	private Dictionary<string, List<Action>> mFailedCallBacks = new Dictionary<string, List<Action>>();
	private Dictionary<string, List<Action>> mSuccessCallBacks = new Dictionary<string, List<Action>>();

	private int mBatchNumber = 0;

	public AssetsData Assets
	{
		get { return this.mAssets; }
	}

	public bool Initialized
	{
		get { return this.mInitialized; }
	}

	private bool mInitialized = false;

	/// <summary>
	/// Seconds since download progress last changed. It uses unscaled time, so a paused time scale
	/// does not freeze it.
	/// </summary>
	private float mTimeout = 0;
	private bool mTimeoutEngaged = false;
	private float mProgress = 0;
	private Action mFailAction = null;

	#region -------------------[ Setup / Initialization ]-------------------

	/// <summary>
	/// Returns the new Initialized value. The manifest must have come from the Internet, and
	/// AssetsData must exist with a source other than Resources or None. In the first failing
	/// branch mAssets is still filled, so asset validation keeps working while Initialized stays
	/// false.
	/// </summary>
	public bool StartUp()
	{
		if(ManifestManager.Instance.ManifestSource != DataSource.Internet)
		{
			mInitialized = false;
			mAssets = DataManager.Instance.GetData<AssetsData>(DataType.Assets, AccessLevel.StartAtServer);
			Logger.Log("AssetsData was not from the internet!", LogSeverity.Error, LogTag.Data);
			return false;
		}
		
		mAssets = DataManager.Instance.GetData<AssetsData>(DataType.Assets, AccessLevel.StartAtServer);
		
		
		if(mAssets == null || mAssets.Source == DataSource.Resources || mAssets.Source == DataSource.None)
		{
			Logger.Log("AssetsData source was either resources or none!", LogSeverity.Error, LogTag.Data);
			mInitialized = false;
			return false;
		}
		
		Logger.Log("-- AssetBundleManager is now initialized. --", LogSeverity.Normal, LogTag.AssetBundles);
		mInitialized = true;
		return true;
	}
	
	public void ReStartUp()
	{
		Logger.Log("Restarting Asset Bundle Manager...", LogSeverity.Warning, LogTag.AssetBundles);
			
		
		// Unlike StartUp, this sets Initialized whenever AssetsData is non-null, without checking
		// the manifest or the data source. If the first request returns null, the else branch
		// requests the data once more.
		mAssets = DataManager.Instance.GetData<AssetsData>(DataType.Assets, AccessLevel.StartAtServer);
		
		if(mAssets != null)
		{
			mInitialized = true;	
		}
		else
		{
			mAssets = DataManager.Instance.GetData<AssetsData>(DataType.Assets, AccessLevel.StartAtServer);
		}
	}
	#endregion -------------------[ End Setup / Initialization ]-------------------

	#region -------------------[ Update ]-------------------
	private void Update()
	{
		if(mTimeoutEngaged)
		{
			mTimeout += Time.unscaledDeltaTime;

			if(www != null)
			{
				// Any change in progress restarts the count. For example, progress stuck at 0.4
				// for more than 8 unscaled seconds fails every callback for mCurrentURL and sends
				// the timeout signal. This only runs once www is set, which happens after the
				// coroutine has waited for Caching.ready.
				if(mProgress != www.progress)
				{
					mProgress = www.progress;
					mTimeout = 0;
				}

				if(mTimeout > 8f)
				{
					Logger.Log("TIMEOUT TIMEOUT", LogSeverity.Normal, LogTag.AssetBundles);
					mTimeoutEngaged = false;
					// Clearing the slot lets Update start the next queued URL while the stalled
					// coroutine is still suspended.
					mDownloading = false;
					RunFailures(mCurrentURL);
					Signal.Send(SigType.AssetBundleTimeout);
				}
			}
		}
	
		//if were not downloading and the queue is not empty
		if(!mDownloading && mLoadQueue.Count > 0 && !AccountManager.Instance.InProgress)
		{
			//dequeue the string
			string url = mLoadQueue.Dequeue();
			
			//set downloading to true
			mDownloading = true;
			
			//start the coroutine.
			StartCoroutine(DownloadAssetBundle(url));
		}

		// The bar only updates while a load screen is set; a successful download clears it.
		if(mLoadScreen != null)
		{
			UpdateProgressBar();
		}

	}

	private void UpdateProgressBar()
	{
		if(www != null)
		{
			mLoadScreen.SetText(Translator.Instance.GetCopy("ui_loading").ToUpper());
			mLoadScreen.Progress(www.progress);
		}
	}
	#endregion -------------------[ End Update ]-------------------


	#region -------------------[ Fetching and Downloading ]-------------------
	/// <summary>
	/// Callbacks are recorded before any check. That way a bundle already in memory fires them at
	/// once, and a URL that is queued or in flight collects extra callbacks that all fire when its
	/// one download ends. Requests also wait while AccountManager reports InProgress.
	/// </summary>
	private void BeginOrQueueDownload(string url, Action onComplete = null, Action onFail = null)
	{
		if(url == null)
		{
			Logger.Log("ERROR!! WHOA! DownloadAssetBundle is getting a null string for the URL field!!", LogSeverity.Error, LogTag.AssetBundles);
			return;		
		}
		
		Logger.Log("Downloading Asset Bundle: " + url, LogSeverity.Normal, LogTag.AssetBundles);
		
		QueueCallbacks(url, onComplete, onFail);
		
		//Check to see if the specified url already exists in the dictionary.
		if(mAssetBundleRefs.ContainsKey(url))
		{
			Logger.Log("Warning! DownloadAssetBundle was called on an AssetBundle that already exists!", LogSeverity.Warning, LogTag.AssetBundles);
			RunSuccesses(url);
			return;
		}

		if(mDownloading || AccountManager.Instance.InProgress)
		{
			Logger.Log("enque request", LogSeverity.Normal, LogTag.AssetBundles);
			//Add it to the queue (assuming its not already in the queue).
			if(!mLoadQueue.Contains(url) && mCurrentURL != url)
			{
				mLoadQueue.Enqueue(url);
			}
			return;
		}
		
		//its not in the queue, and were not currently mDownloading so we are safe to begin
		mDownloading = true;
		
		StartCoroutine(DownloadAssetBundle(url));
	}
	
	
	private IEnumerator DownloadAssetBundle(string url)
	{
		//if this is the first of a batch or there is more than one
		if(!mTimeoutEngaged)
		{
			mTimeoutEngaged = true;
			mTimeout = 0;
			mCurrentURL = url;			
		}

		if(mLoadScreen == null)
		{
			// Falls back to the active "LoadScreenDialog" when SetLoadScreen has not supplied a
			// controller.
			mLoadScreen = (LoadingController)DialogManager.Instance.GetActiveDialog("LoadScreenDialog");
			if(mLoadScreen == null)
			{
				Logger.Log("Warning! LoadScreen aught to be present for a load!", LogSeverity.Normal, LogTag.AssetBundles);
			}
		}
		
		// LoadFromCacheOrDownload must not be called until Unity's cache system is ready.
		while (!Caching.ready)
		{
			yield return null;
		}
		
		Logger.Log("waiting on www fetch for: " + url, LogSeverity.Normal, LogTag.AssetBundles);
		
		// Assigning both the local and the field is what makes the superseded check after the
		// yield possible.
		WWW request = www = WWW.LoadFromCacheOrDownload(url, 0);
		
		// Wait for download to complete & then cache the AssetBundle
		yield return request;
		
		//this download timed out and a newer one took over: leave the newer one alone
		if(request != www)
		{
			// A newer download has replaced www after a timeout. This request is disposed without
			// touching any shared state.
			request.Dispose();
			yield break;
		}
		
		Logger.Log("www finished for " + url, LogSeverity.Normal, LogTag.AssetBundles);
		
		mTimeoutEngaged = false;

		// On error, ShutItDown frees the slot and runs this URL's fail callbacks. mLoadScreen and
		// mCurrentURL are left as they are.
		if(www == null || !string.IsNullOrEmpty(www.error))
		{
			Logger.Log("WWW error during " + url + " download: " + (www == null ? "null" : www.error), LogSeverity.Error, LogTag.AssetBundles);
			request.Dispose();
			www = null;
			ShutItDown(url);
			yield break;
		}
		
		//store it in memory
		mAssetBundleRefs.Add(url, www.assetBundle);

		// Passing true here records the download. PreLoadPack calls the same method with false,
		// and its answer there lets the pack be fetched without the Initialized and network
		// checks.
		SaveUtils.DownloadedAssetBundle(url, true);

		// The bundle is already stored in mAssetBundleRefs, so only the request itself is
		// disposed.
		www.Dispose();
		www = null;
		
		//set downloading to false so it can allow another to occur
		mDownloading = false;
		// Shared state is cleared before the callbacks run, so a callback can start another
		// download straight away.
		mLoadScreen = null;
		mCurrentURL = string.Empty;

		RunSuccesses(url);
	}
	#endregion -------------------[ End Fetching and Downloading ]-------------------


	#region -------------------[ Callbacks ]-------------------
	/// <summary>
	/// Null actions are stored too and skipped when the lists run.
	/// </summary>
	private void QueueCallbacks(string url, Action onComplete, Action onFail)
	{
		if(!mSuccessCallBacks.ContainsKey(url))
		{
			mSuccessCallBacks.Add(url, new List<Action>());
		}

		if(!mFailedCallBacks.ContainsKey(url))
		{
			mFailedCallBacks.Add(url, new List<Action>());
		}

		mSuccessCallBacks[url].Add(onComplete);
		mFailedCallBacks[url].Add(onFail);
	}

	/// <summary>
	/// After the loop, both lists for the URL are removed, so pending fail callbacks for it are
	/// discarded.
	/// </summary>
	private void RunSuccesses(string url)
	{
		if(!mSuccessCallBacks.ContainsKey(url))
		{
			Logger.Log("There are no callbacks for download success at: " + url, LogSeverity.Warning, LogTag.AssetBundles);
			return;
		}

		for(int x = 0; x < mSuccessCallBacks[url].Count; x++)
		{
			if(mSuccessCallBacks[url][x] != null)
			{
				mSuccessCallBacks[url][x]();
			}
		}

		mSuccessCallBacks.Remove(url);
		mFailedCallBacks.Remove(url);
	}

	/// <summary>
	/// Mirrors RunSuccesses. It returns silently when the URL has no callbacks, and afterwards it
	/// also discards the success callbacks.
	/// </summary>
	private void RunFailures(string url)
	{
		if(!mFailedCallBacks.ContainsKey(url))
		{
			return;
		}

		for(int x = 0; x < mFailedCallBacks[url].Count; x++)
		{
			if(mFailedCallBacks[url][x] != null)
			{
				mFailedCallBacks[url][x]();
			}
		}

		mSuccessCallBacks.Remove(url);
		mFailedCallBacks.Remove(url);
	}

	#endregion -------------------[ End Callbacks ]-------------------


	#region -------------------[ Accessors / Helpers ]-------------------
	
	private AssetBundle GetAssetBundle(string url)
	{
		if (mAssetBundleRefs.ContainsKey(url))
		{
			Logger.Log("Fetching Asset: " + url, LogSeverity.Normal, LogTag.Default);
			return mAssetBundleRefs[url];
		}
		return null;
	}
	
	//A helper method that will use the AssetData methods to check for the existence of the bundle.
	private bool ValidateAsset(string assetName)
	{
		if (mAssets == null)
		{
			return false;
		}
		
		// AssetToPack is looked up with the lower-cased name. On a miss, the whole AssetsData is
		// written to AssetsDataOutput.txt for inspection.
		string assetLower = assetName.ToLower();
		if (!mAssets.AssetToPack.ContainsKey(assetLower))
		{
			Data.Instance.WriteText(mAssets.ToString(), Data.PDP_PATH, "AssetsDataOutput.txt");
			Logger.Log("Error! " + assetName + " does not exist in the asset bundles!", LogSeverity.Warning, LogTag.AssetBundles);
			return false;
		}
		return ValidatePack(mAssets.AssetToPack[assetLower]);
	}	
	
	/// <summary>
	/// Only reached from ValidateAsset, after mAssets has been checked for null.
	/// </summary>
	private bool ValidatePack(string packName)
	{
		if (!mAssets.PackToPath.ContainsKey(packName))
		{
			Logger.Log("Error! " + packName + " pack does not exist!", LogSeverity.Warning, LogTag.AssetBundles);
			return false;
		}
		return true;
	}
	
	public void SetLoadScreen(LoadingController controller)
	{
		mLoadScreen = controller;	
	}

	public bool AssetExists(string name)
	{
		return ValidateAsset(name);
	}


	private void ShutItDown(Action onFail = null)
	{
		mDownloading = false;
		if(onFail != null)
		{
			onFail();
		}
	}
	
	private void ShutItDown(string url)
	{
		mDownloading = false;
		RunFailures(url);
	}
	
	#endregion -------------------[ End Accessors / Helpers ]-------------------

	#region -------------------[ Accessors / Operation Methods ]-------------------
	/// <summary>
	/// Two different values are used here. The bundle URL is built from the PackToPath value, while
	/// the path inside the bundle is built from the pack name. For example, "Coin.png" in pack "ui"
	/// loads "assets/assetbundles/ui/coin.png" from the bundle at Globals.AssetURL plus
	/// PackToPath["ui"].
	/// </summary>
	public T GetPreloadedAsset<T>(string name) where T : UnityEngine.Object
	{
		if(CheckDevLoadFromResources(name))
		{
			int index = name.IndexOf(".");
			string fixedName = name.Substring(0, index);
			T asset = Resources.Load("Temp/" + fixedName) as T;
			if(asset != null)
			{
				Logger.Log("Loading Asset: " + name + " from Resources/Temp instead of from AssetBundle!", LogSeverity.Error, LogTag.Default);
				return asset;
			}
		}
		//first we validate the data
		if (!ValidateAsset(name))
		{
			//handle fail
			return null;
		}
		
		//then we fetch the pack
		string packName = mAssets.PackToPath[mAssets.AssetToPack[name.ToLower()]];
		
		AssetBundle bundle = GetAssetBundle(Globals.AssetURL + packName);
		
		//make sure the pack is correctly loaded
		if(!bundle)
		{
			Logger.Log("Error! " + packName + " pack was not loaded!!", LogSeverity.Error, LogTag.AssetBundles);
			return null;
		}
		
		//ready to get the asset!
		string unityProjectPath = "assets/assetbundles/" + mAssets.AssetToPack[name.ToLower()] + "/" + name.ToLower();
		
		//now we load the asset
		T loadedAsset = bundle.LoadAsset<T>(unityProjectPath);
		
		if(loadedAsset == null)
		{
			Logger.Log("Error! Could not load asset " + name + " properly!!", LogSeverity.Error, LogTag.AssetBundles);
		}
		
		return loadedAsset;
	}
	
	/// <summary>
	/// An unknown asset calls onFail synchronously. Otherwise the asset is resolved to its pack
	/// path and handed to PreLoadPack.
	/// </summary>
	public void PreLoadAsset(string name, Action onComplete = null, Action onFail = null)
	{
		Logger.Log("Preload asset: " + name, LogSeverity.Normal, LogTag.AssetBundles);
		
		if(CheckDevLoadFromResources(name) && onComplete != null)
		{
			onComplete();
			return;
		}
	    Logger.Log("Validate Name.", LogSeverity.Detail, LogTag.Default);
		
		//validate the request
		if(!ValidateAsset(name))
		{
			Logger.Log("The PreLoadAsset " + name + " failed validate name", LogSeverity.Warning, LogTag.AssetBundles);
			if(onFail != null)
			{
				onFail();
			}
			return;
		}
		
		//make sure the pack is in memory, otherwise put pack on the load queue
		string assetLower = name.ToLower();
		string packName = mAssets.PackToPath[mAssets.AssetToPack[assetLower]];
		
		PreLoadPack(packName, onComplete, onFail);
	}
	
	private bool CheckDevLoadFromResources(string name)
	{
		return false;
	}
	
	/// <summary>
	/// Checks run in this order: already in memory calls onComplete at once; downloaded before goes
	/// straight to BeginOrQueueDownload, which may load from cache; not initialized fails with the
	/// connection dialog; otherwise an asynchronous network test runs first. The callbacks may
	/// therefore fire later, after this method has returned.
	/// </summary>
	public void PreLoadPack(string pack, Action onComplete = null, Action onFail = null)
	{
		Logger.Log("PreLoad Pack " + pack, LogSeverity.Normal, LogTag.Default);

		string urlName = Globals.AssetURL + pack;
        AssetBundle bundle = GetAssetBundle(urlName);
		
		if (bundle != null)
		{
		    Logger.Log("Asset " + pack + " Already in Memory", LogSeverity.Normal, LogTag.Default);
			if(onComplete != null) onComplete();
			return;
		}
		
		bool downloaded = SaveUtils.DownloadedAssetBundle(Globals.AssetURL + pack, false);
	    if (downloaded)
	    {
	        Logger.Log("Asset " + pack + " has been downloaded before, check cache.", LogSeverity.Normal, LogTag.Default);
            BeginOrQueueDownload(urlName, onComplete, onFail);
	        return;
		}
		
		if (!Initialized)
		{
		    HandlePreLoadFail(onFail, true);
			return;
		}

		Logger.Log("Check internet connection before downloading.", LogSeverity.Normal, LogTag.Default);

		NetworkTest.TestConnectionInBackground(PriorityType.Normal, (success) =>
		{
			if(!success)
			{
				HandlePreLoadFail(onFail, true);
				return;
			}

			Logger.Log("Download Asset from cloud.", LogSeverity.Normal, LogTag.Default);
            BeginOrQueueDownload(urlName, onComplete, onFail);
		});
	}
	
    /// <summary>
    /// The fail action runs before the dialog is requested.
    /// </summary>
    public void HandlePreLoadFail(Action action, bool showConnectionMessage)
	{
		if (action != null)
		{
			action();
		}

		if(showConnectionMessage)
		{
	        //Inform the user that they need to connect to the internet to load new content
	        DialogManager.Instance.Show<GenericDialogController>("GenericDialog", (ctrl) =>
	        {
				ctrl.SetData("Connect to the Internet to Download New Content.", null, true);
			}, null);
		}
	}
	
	/// <summary>
	/// Returns each distinct pack path once, in first-seen order. Returns null as soon as any name
	/// fails validation, and an empty list for an empty input.
	/// </summary>
	public List<string> PackNamesForAssets(List<string> names)
	{
		List<string> list = new List<string>();
		for (int i = 0; i < names.Count; i++)
		{
			if (!ValidateAsset(names[i]))
			{
				return null;
			}
			
			string assetLower = names[i].ToLower();
			string packName = mAssets.PackToPath[mAssets.AssetToPack[assetLower]];
			if (!list.Contains(packName))
			{
				list.Add(packName);
			}
		}
		
		return list;
	}
	#endregion -------------------[ End Accessors / Operation Methods ]-------------------
	   
	/// <summary>
	/// Counts the batch down. At zero it closes "LoadingLightDialog" and disarms the stall timer.
	/// </summary>
	private void CompletedBundleOfBatch()
	{
		Logger.Log("Bundle finihsed", LogSeverity.Normal, LogTag.AssetBundles);
		mBatchNumber--;
		if(mBatchNumber == 0)
		{
			Logger.Log("Batch done downloading", LogSeverity.Normal, LogTag.AssetBundles);
			DialogManager.Instance.Remove("LoadingLightDialog", null);
			
			mTimeoutEngaged = false;
		}

	}

	#region -------------------[ Chapter Offers]-------------------

	public void PreloadChapterOffer(int chapter, Action onSuccess, Action onFail)
	{
		// For example, chapter 3 becomes pack "chapter3offer", which is appended directly to
		// Globals.AssetURL.
		PreLoadPack(GetChapterOfferPackName(chapter), onSuccess, onFail);
	}

	public bool IsChapterOfferLoaded(int chapter)
	{
		return IsPackLoaded(GetChapterOfferPackName(chapter));
	}
	#endregion -------------------[ End Chapter Offers]-------------------

	#region -------------------[ LoadState Checks ]-------------------
	public bool IsAssetLoaded(string asset)
	{
		if(!ValidateAsset(asset))
		{
			return false;
		}

		// An asset counts as loaded when the bundle for its pack path is in memory.
		return IsPackLoaded(Assets.PackToPath[Assets.AssetToPack[asset.ToLower()]]);
	}

	public bool IsPackLoaded(string pack)
	{
		AssetBundle bundle = GetAssetBundle(Globals.AssetURL + pack);
		return bundle != null;
	}
	#endregion -------------------[ End LoadState Checks ]-------------------

	#region -------------------[ Pack Name Helpers ]-------------------
	string GetChapterOfferPackName(int chapter)
	{
		return "chapter" + chapter + "offer";
	}
	#endregion -------------------[ End Pack Name Helpers ]-------------------
}

/// <summary>
/// Maps lower-case asset names to pack names (AssetToPack), and pack names to the path appended to
/// Globals.AssetURL (PackToPath).
/// </summary>
[System.Serializable]
public class AssetsData : DataFile
{
	public Dictionary<string, string> AssetToPack = new Dictionary<string, string>();
	public Dictionary<string, string> PackToPath = new Dictionary<string, string>();
	public Dictionary<string, string> StoreSlots = new Dictionary<string, string>();
	
	/// <summary>
	/// Used for the diagnostic dump in ValidateAsset. StoreSlots is not included.
	/// </summary>
	public override string ToString ()
	{
		System.Text.StringBuilder builder = new System.Text.StringBuilder();
		builder.AppendLine("Assets Data:\nASSET TO PACK:");
		foreach(KeyValuePair<string, string> pair in this.AssetToPack)
		{
			builder.AppendLine("     [" + pair.Key + "] = " + pair.Value);
		}
		
		builder.AppendLine("\nPACK TO PATH:");
		foreach(KeyValuePair<string, string> pair in this.PackToPath)
		{
			builder.AppendLine("     [" + pair.Key + "] = " + pair.Value);
		}
		
		return builder.ToString();
	}
}
