using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// Named values the game keeps between runs. The player's progress (level results, favourite quotes,
/// episodes seen) goes in the player's save; what belongs to the device (retention, rate prompt,
/// push topics, downloads, flags) in the static save, which a cleared save leaves; sound settings in
/// PlayerPrefs. Every change is written at once.
/// </summary>
public static class SaveUtils
{
	private const string kPictureFolder = "Game/Sprites/ProfilePictures";
	private const string kDefaultPicture = "Game/Sprites/Default";

	#region Storage
	/// <summary>
	/// Save is the player's save and Static the device's; both are fetched again on every access,
	/// so a save swapped in the manager takes effect at once.
	/// </summary>
	private static SaveLoadManager.SaveLoadFile Save { get { return SaveLoadManager.Instance.GetSaveLoadFile(); } }
	private static SaveLoadManager.SaveLoadFile Static { get { return SaveLoadManager.Instance.GetStaticSaveLoadFile(); } }

	// Reads add nothing to a save; writes add the record and field they need and write the save.
	private static SaveLoadManager.SaveLoadField Find(SaveLoadManager.SaveLoadFile save, string record, string field)
	{
		// Passing false looks the record up without creating it, so reads never leave empty
		// records behind.
		SaveLoadManager.SaveLoadRecord r = save.GetSaveLoadRecord(record, false);
		return r == null ? null : r.GetSaveLoadField(field, false);
	}

	private static int GetInt(SaveLoadManager.SaveLoadFile save, string record, string field)
	{
		SaveLoadManager.SaveLoadField f = Find(save, record, field);
		// A missing record or field reads as 0. A counter or flag that was never written therefore
		// starts at 0 or false.
		return f == null ? 0 : f.Integer;
	}

	private static void SetInt(SaveLoadManager.SaveLoadFile save, string record, string field, int value)
	{
		// Creates the record and field on first write. Every setter requests a save, so a change
		// is never held only in memory.
		save.GetSaveLoadRecord(record).GetSaveLoadField(field).Integer = value;
		SaveLoadManager.Instance.RequestSave();
	}

	private static string GetString(SaveLoadManager.SaveLoadFile save, string record, string field)
	{
		SaveLoadManager.SaveLoadField f = Find(save, record, field);
		// A missing field gives null, which GetTime and RatedThisVersion tell apart from a stored
		// empty string.
		return f == null ? null : f.String;
	}

	private static void SetString(SaveLoadManager.SaveLoadFile save, string record, string field, string value)
	{
		save.GetSaveLoadRecord(record).GetSaveLoadField(field).String = value;
		SaveLoadManager.Instance.RequestSave();
	}

	private static bool GetFlag(SaveLoadManager.SaveLoadFile save, string record, string field)
	{
		return GetInt(save, record, field) != 0;
	}

	private static void SetFlag(SaveLoadManager.SaveLoadFile save, string record, string field, bool value)
	{
		SetInt(save, record, field, value ? 1 : 0);
	}

	private static int Increase(SaveLoadManager.SaveLoadFile save, string record, string field)
	{
		// A counter that was never written counts from 0, so the first call stores and returns 1.
		int count = GetInt(save, record, field) + 1;
		SetInt(save, record, field, count);
		return count;
	}

	private static DateTime GetTime(SaveLoadManager.SaveLoadFile save, string record, string field, DateTime def)
	{
		string saved = GetString(save, record, field);
		// RoundtripKind keeps the Kind that SetTime's "o" format wrote. A stored string that is
		// not a date makes Parse throw.
		return saved == null ? def : DateTime.Parse(saved, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
	}

	private static void SetTime(SaveLoadManager.SaveLoadFile save, string record, string field, DateTime value)
	{
		// The round-trip format with the invariant culture stores the same text whatever the
		// device's locale.
		SetString(save, record, field, value.ToString("o", CultureInfo.InvariantCulture));
	}

	// A record used as a set of names: a name is in it while it has a field.
	private static bool IsMember(SaveLoadManager.SaveLoadFile save, string record, string name)
	{
		return Find(save, record, name) != null;
	}

	private static void SetMember(SaveLoadManager.SaveLoadFile save, string record, string name, bool member)
	{
		if (member)
		{
			// The value 1 carries no meaning; membership is only the field being there.
			save.GetSaveLoadRecord(record).GetSaveLoadField(name).Integer = 1;
		}
		else if (save.GetSaveLoadRecord(record, false) != null)
		{
			// Only removes when the record exists, so taking a name out never creates an empty
			// record. A save is requested even when nothing changed.
			save.GetSaveLoadRecord(record).RemoveSaveLoadField(name);
		}
		SaveLoadManager.Instance.RequestSave();
	}

	private static List<string> Members(SaveLoadManager.SaveLoadFile save, string record)
	{
		SaveLoadManager.SaveLoadRecord r = save.GetSaveLoadRecord(record, false);
		// A copy of the names, so the caller may change the list without touching the save.
		return r == null ? new List<string>() : r.FieldNames.ToList();
	}
	#endregion

	#region Levels and quotes
	/// <summary>
	/// Saves a play of the level: one more attempt, and the best score and star count so far.
	/// </summary>
	public static void SaveLevelResults(long levelId, int score, int stars)
	{
		// Creates the level's record on its first play. Attempts counts every call, including the
		// 0-score saves of a lost level.
		SaveLoadManager.SaveLoadRecord level = Save.GetSaveLoadRecord("Level" + levelId);
		level.GetSaveLoadField("Attempts").Integer += 1;
		SaveLoadManager.SaveLoadField best = level.GetSaveLoadField("Score");
		// Only a higher score or star count replaces the stored one, so saving 0 after a loss
		// keeps the best.
		best.Integer = Math.Max(best.Integer, score);
		SaveLoadManager.SaveLoadField starCount = level.GetSaveLoadField("StarCount");
		starCount.Integer = Math.Max(starCount.Integer, stars);
		SaveLoadManager.Instance.RequestSave();
	}

	public static LevelSaveData GetLevelSaveData(long levelId)
	{
		return new LevelSaveData { Score = GetInt(Save, "Level" + levelId, "Score"), StarCount = GetInt(Save, "Level" + levelId, "StarCount") };
	}

	/// <summary>
	/// The letters held in reserve for a level's quote, kept until the level is beaten.
	/// </summary>
	public static List<LetterType> GetQuoteReserves(long levelId)
	{
		string saved = GetString(Save, "QuoteReserves", levelId.ToString());
		List<LetterType> letters = new List<LetterType>();
		// A missing or empty string gives an empty list; an empty list is saved as "" and reads
		// back empty.
		if (!string.IsNullOrEmpty(saved))
			foreach (string letter in saved.Split(','))
				letters.Add(Utils.ParseEnum<LetterType>(letter, false));
		return letters;
	}

	public static void SaveQuoteReserves(long levelId, List<LetterType> letters)
	{
		// The letters are stored by enum name, e.g. [A, B] becomes "A,B". Renaming a LetterType
		// member breaks reading saved reserves.
		SetString(Save, "QuoteReserves", levelId.ToString(), string.Join(",", letters));
	}

	public static int GetAttempts(long levelId) { return GetInt(Save, "Level" + levelId, "Attempts"); }

	/// <summary>
	/// Whether a score has been saved for the level.
	/// </summary>
	public static bool GetAlreadyBeat(long levelId) { return GetInt(Save, "Level" + levelId, "Score") > 0; }

	public static bool GetQuoteFavorite(long quoteId) { return IsMember(Save, "QuoteFavorites", quoteId.ToString()); }
	public static void SaveQuoteFavorite(long quoteId, bool favorite) { SetMember(Save, "QuoteFavorites", quoteId.ToString(), favorite); }

	public static void SaveEpisodeSeen(long episodeId) { SetMember(Save, "EpisodesSeen", episodeId.ToString(), true); }
	#endregion

	#region Rate prompt
	public static bool GetChoseRateNo() { return GetFlag(Static, "RateApp", "ChoseNo"); }
	public static void SetChoseRateNo() { SetFlag(Static, "RateApp", "ChoseNo", true); }

	/// <summary>
	/// Whether the player ever chose to rate the game.
	/// </summary>
	public static bool GetChoseRateNow() { return !string.IsNullOrEmpty(GetString(Static, "RateApp", "RatedVersion")); }

	/// <summary>
	/// Keeps the version the player chose to rate.
	/// </summary>
	public static void SetChoseRateNow() { SetString(Static, "RateApp", "RatedVersion", Application.version); }

	/// <summary>
	/// Compares with the running build's version, so after an update this turns false while
	/// GetChoseRateNow stays true.
	/// </summary>
	public static bool RatedThisVersion() { return GetString(Static, "RateApp", "RatedVersion") == Application.version; }

	public static int GetYesRates() { return GetInt(Static, "RateApp", "YesRates"); }
	public static int IncreaseYesRates() { return Increase(Static, "RateApp", "YesRates"); }
	public static int GetNoRates() { return GetInt(Static, "RateApp", "NoRates"); }
	public static int IncreaseNoRates() { return Increase(Static, "RateApp", "NoRates"); }

	public static int GetNewLevelCount() { return GetInt(Static, "RateApp", "NewLevelCount"); }
	public static void SetNewLevelCount(int count) { SetInt(Static, "RateApp", "NewLevelCount", count); }

	public static bool GetSharedQuote() { return GetFlag(Static, "RateApp", "SharedQuote"); }
	public static void SetSharedQuote() { SetFlag(Static, "RateApp", "SharedQuote", true); }

	/// <summary>
	/// The level of the last rate prompt. A level saves it; 0 only reads it.
	/// </summary>
	public static int LastRatePromptLevel(int level)
	{
		// 0 is the read-only signal, so level 0 can never be stored as the prompt level.
		if (level != 0)
		{
			SetInt(Static, "RateApp", "LastPromptLevel", level);
		}
		return GetInt(Static, "RateApp", "LastPromptLevel");
	}

	/// <summary>
	/// The time of the last rate prompt. A time saves it; the default time only reads it.
	/// </summary>
	public static DateTime LastRatePromptTime(DateTime time)
	{
		// The default time only reads. A prompt never saved reads back as the default time.
		if (time != default(DateTime))
		{
			SetTime(Static, "RateApp", "LastPromptTime", time);
		}
		return GetTime(Static, "RateApp", "LastPromptTime", default(DateTime));
	}
	#endregion

	#region Retention
	public static int GetDayStreak() { return GetInt(Static, "Retention", "DayStreak"); }
	public static void SetDayStreak(int streak) { SetInt(Static, "Retention", "DayStreak", streak); }
	public static int GetRetStrikes() { return GetInt(Static, "Retention", "Strikes"); }
	public static void SetRetStrikes(int strikes) { SetInt(Static, "Retention", "Strikes", strikes); }
	public static int GetLastCheckedDay() { return GetInt(Static, "Retention", "LastCheckedDay"); }
	public static void SetLastCheckedDay(int day) { SetInt(Static, "Retention", "LastCheckedDay", day); }
	public static int GetLastClaimDay() { return GetInt(Static, "Retention", "LastClaimDay"); }
	public static void SetLastClaimDay(int day) { SetInt(Static, "Retention", "LastClaimDay", day); }
	public static bool GetPendingGift() { return GetFlag(Static, "Retention", "PendingGift"); }
	public static void SetPendingGift(bool pending) { SetFlag(Static, "Retention", "PendingGift", pending); }
	public static bool GetRetTutSeen() { return GetFlag(Static, "Retention", "TutSeen"); }
	public static void SetRetTutSeen(bool seen) { SetFlag(Static, "Retention", "TutSeen", seen); }
	public static bool GetRetBreakTutSeen() { return GetFlag(Static, "Retention", "BreakTutSeen"); }
	public static void SetRetBreakTutSeen(bool seen) { SetFlag(Static, "Retention", "BreakTutSeen", seen); }

	/// <summary>
	/// Counts one more broken streak; returns how many there have been.
	/// </summary>
	public static int IncrementRetBreakCount() { return Increase(Static, "Retention", "BreakCount"); }

	/// <summary>
	/// The login event saved for a day (an empty one for a day with none).
	/// </summary>
	public static LoginEvent GetLoginDay(int day) { return new LoginEvent(GetInt(Static, "LoginDays", day.ToString())); }

	/// <summary>
	/// The event is stored as its DataInt, which GetLoginDay passes back to LoginEvent.
	/// </summary>
	public static void SetLoginDay(int day, LoginEvent login) { SetInt(Static, "LoginDays", day.ToString(), login.DataInt); }

	/// <summary>
	/// Whether the login days already hold the streak (a day has been saved in that form).
	/// </summary>
	public static bool HasConvertedLoginEvents() { return Members(Static, "LoginDays").Count > 0; }

	/// <summary>
	/// Whether the saves have been moved to the new form of that kind (a ConversionType).
	/// </summary>
	public static bool GetConversion(Enum conversion) { return IsMember(Static, "Conversions", conversion.ToString()); }
	/// <summary>
	/// The enum member's name is the field name, so renaming a member forgets that conversion was
	/// done.
	/// </summary>
	public static void SetConversion(Enum conversion) { SetMember(Static, "Conversions", conversion.ToString(), true); }
	#endregion

	#region Inventory and rewards
	/// <summary>
	/// Whether the inventory lives in the static save (it used to be in the player's save).
	/// </summary>
	public static bool GetHasConvertedInventorySave() { return IsMember(Static, "Conversions", "InventorySave"); }

	/// <summary>
	/// Moves the inventory to the static save: its record ("Player") is copied there.
	/// </summary>
	public static void SetHasConvertedInventorySave()
	{
		// Passing false avoids creating an empty Player record in the player's save.
		SaveLoadManager.SaveLoadRecord from = Save.GetSaveLoadRecord("Player", false);
		if (from != null)
		{
			SaveLoadManager.SaveLoadRecord to = Static.GetSaveLoadRecord("Player");
			foreach (string name in from.FieldNames)
			{
				// Only the Integer of each field is copied. A field of the same name already in
				// the static save is overwritten, and the player's copy is left in place.
				to.GetSaveLoadField(name).Integer = from.GetSaveLoadField(name).Integer;
			}
		}
		// Marked converted even when there was nothing to copy, so the move is made once.
		SetMember(Static, "Conversions", "InventorySave", true);
	}

	/// <summary>
	/// When the player last earned a life; now if never.
	/// </summary>
	public static DateTime GetLastTimeLifeEarned() { return GetTime(Static, "Lives", "LastTimeLifeEarned", DateTime.UtcNow); }
	/// <summary>
	/// The getter's default is taken at read time, so a time never saved always reads as the
	/// current UTC time.
	/// </summary>
	public static void SetLastTimeLifeEarned(DateTime time) { SetTime(Static, "Lives", "LastTimeLifeEarned", time); }

	public static bool CollectedFacebookLoginReward() { return GetFlag(Static, "Rewards", "FacebookLogin"); }
	public static void CollectFBReward() { SetFlag(Static, "Rewards", "FacebookLogin", true); }

	/// <summary>
	/// Keeps the special offer of the last purchase.
	/// </summary>
	public static void LastEventPurchased(string special) { SetString(Static, "Shop", "LastEventPurchased", special); }
	#endregion

	#region Account and device
	public static bool CheckBadDeviceAccount() { return GetFlag(Static, "Device", "BadDeviceAccount"); }
	public static void SetBadDeviceAccount(bool bad) { SetFlag(Static, "Device", "BadDeviceAccount", bad); }
	public static bool GetSuccessfulAFPost() { return GetFlag(Static, "Device", "AppsFlyerPosted"); }
	public static void SetSuccessfulAFPost(bool posted) { SetFlag(Static, "Device", "AppsFlyerPosted", posted); }

	/// <summary>
	/// Leaves this device out of A/B tests for good.
	/// </summary>
	public static void SetABExclude() { SetFlag(Static, "Device", "ABExclude", true); }

	public static bool GetFriendConflict(string id) { return IsMember(Static, "FriendConflicts", id); }
	public static void SetFriendConflict(string id) { SetMember(Static, "FriendConflicts", id, true); }
	public static void RemoveFriendConflict(string id) { SetMember(Static, "FriendConflicts", id, false); }

	/// <summary>
	/// The push topics this device is subscribed to.
	/// </summary>
	public static List<string> GetSubscriptionTopics() { return Members(Static, "Subscriptions"); }
	public static void SubscribeToTopic(string topic) { SetMember(Static, "Subscriptions", topic, true); }
	public static void UnsubscribeFromTopic(string topic) { SetMember(Static, "Subscriptions", topic, false); }

	/// <summary>
	/// Whether the bundle at that url has been downloaded (into the cache) before; downloaded marks it.
	/// </summary>
	public static bool DownloadedAssetBundle(string url, bool downloaded)
	{
		// false only checks; true marks the url first. The url itself is the field name.
		if (downloaded)
		{
			SetMember(Static, "AssetBundles", url, true);
		}
		return IsMember(Static, "AssetBundles", url);
	}
	#endregion

	#region Settings and profile picture
	public static bool GetMusicMuted() { return PlayerPrefs.GetInt("MusicMuted", 0) != 0; }
	public static void SetMusicMuted(bool muted) { PlayerPrefs.SetInt("MusicMuted", muted ? 1 : 0); }
	public static bool GetSoundMuted() { return PlayerPrefs.GetInt("SoundMuted", 0) != 0; }
	public static void SetSoundMuted(bool muted) { PlayerPrefs.SetInt("SoundMuted", muted ? 1 : 0); }

	/// <summary>
	/// Moves the chosen profile picture to the next (or previous) one, round the set.
	/// </summary>
	public static void SetPictureToNext(bool next)
	{
		// Loads the whole folder to count it. With no pictures the stored choice stays unchanged.
		int count = Resources.LoadAll<Sprite>(kPictureFolder).Length;
		if (count == 0)
		{
			return;
		}
		int index = GetInt(Static, "Profile", "Picture") + (next ? 1 : -1);
		// C#'s % keeps the sign, hence the extra + count. With 5 pictures, -1 becomes 4 and 5
		// becomes 0.
		SetInt(Static, "Profile", "Picture", (index % count + count) % count);
	}

	/// <summary>
	/// The chosen profile picture (the game's default picture while there are none). allowFacebook is
	/// not used: the chosen picture shows.
	/// </summary>
	public static Texture2D GetCurrentPictureTexture(bool allowFacebook)
	{
		Sprite[] pictures = Resources.LoadAll<Sprite>(kPictureFolder);
		if (pictures.Length == 0)
		{
			return Resources.Load<Texture2D>(kDefaultPicture);
		}
		// The modulo keeps an old choice valid if the folder shrinks: index 7 with 5 pictures
		// shows picture 2.
		return pictures[GetInt(Static, "Profile", "Picture") % pictures.Length].texture;
	}
	#endregion
}
