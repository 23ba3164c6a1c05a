/*
 * Every Process method formats its event through Track, which turns it into one text line, logs it
 * at debug level and appends it to a shared static queue. SendEvents later logs the whole queue as
 * one info message, one event per indented line, then clears it. Initialize replaces the queue, so
 * events tracked before it are dropped.
 */
using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// The game's analytics events. There is no analytics service here: each event is logged and queued,
/// and SendEvents logs the queued batch and empties the queue. Store items and the game's enums are
/// taken as plain objects, as events only name them.
/// </summary>
public static class TelemetryManager
{
	/// <summary>
	/// Initialized here as well, so events tracked before Initialize are queued rather than failing
	/// on a null list.
	/// </summary>
	private static List<string> sEvents = new List<string>();

	public static bool Initialize()
	{
		sEvents = new List<string>();
		return true;
	}

	public static void ProcessNewAccountAssigned(int utcDay)
	{
		Track("NewAccountAssigned", "day", utcDay);
	}

	public static void ProcessFBLogin(bool loggedIn)
	{
		Track("FBLogin", "logged_in", loggedIn);
	}

	public static void ProcessAllowNotifications(string pushToken)
	{
		Track("AllowNotifications", "token", pushToken);
	}

	public static void ProcessGainedGemEvent(int quantity, Enum source)
	{
		Track("GainedGems", "quantity", quantity, "source", source);
	}

	public static void ProcessGainedRewardEvent(Enum reward, int quantity, Enum source, string sourceDetails)
	{
		Track("GainedReward", "reward", reward, "quantity", quantity, "source", source, "details", sourceDetails);
	}

	public static void ProcessSpendGemEvent(object item, Enum path)
	{
		Track("SpendGems", "item", item, "path", path);
	}

	public static void ProcessBrowseGemItemEvent(Enum path, object shownItem, object boughtItem)
	{
		Track("BrowseGemItem", "path", path, "shown", shownItem, "bought", boughtItem);
	}

	public static void ProcessBrowseStoreEvent(float seconds, Enum path, object shownItem, object boughtItem)
	{
		// Float seconds are rounded to one decimal for the event text, e.g. 12.345 becomes 12.3.
		Track("BrowseStore", "seconds", Math.Round(seconds, 1), "path", path, "shown", shownItem, "bought", boughtItem);
	}

	public static void ProcessRateAppResponse(Enum response, int criterion, int criteriaCount, int yesCount, int noCount)
	{
		Track("RateAppResponse", "response", response, "criterion", criterion, "criteria", criteriaCount, "yes", yesCount, "no", noCount);
	}

	public static void ProcessRetStreakBreak(int streak, int breakCount)
	{
		Track("RetentionStreakBreak", "streak", streak, "breaks", breakCount);
	}

	public static void SendEvents()
	{
		// An empty queue logs nothing at all.
		if (sEvents.Count == 0) { return; }
		Logger.Log("Telemetry: sending " + sEvents.Count + " events\n  " + string.Join("\n  ", sEvents), Logger.Level.INFO, LogTag.Default);
		sEvents.Clear();
	}

	private static void Track(string name, params object[] fields)
	{
		var sb = new StringBuilder(name);
		// Fields are read as name/value pairs, and an odd trailing name is skipped: Track("X",
		// "a", 1, "b") gives "X a=1". A null value prints as "none", and Track("FBLogin",
		// "logged_in", true) gives "FBLogin logged_in=True".
		for (int i = 0; i + 1 < fields.Length; i += 2)
		{
			sb.Append(" " + fields[i] + "=" + (fields[i + 1] == null ? "none" : fields[i + 1].ToString()));
		}
		string line = sb.ToString();
		sEvents.Add(line);
		Logger.Log("Telemetry: " + line, Logger.Level.DEBUG, LogTag.Default);
	}
}
