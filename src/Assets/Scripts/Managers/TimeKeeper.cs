using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The game's clock. The device clock can be wrong or set forward, so "safe" time is the device time
/// corrected by the server's time at the last log in (OfflineOffset, kept between runs) and by the
/// debug menu's offset. Days are counted from DayZero. Also keeps session and total play time.
/// </summary>
public static class TimeKeeper
{
	/// Day 0 of the game's day numbers (UtcDay, LocalDay, episode days).
	public static readonly DateTime DayZero = new DateTime(2015, 1, 1);

	private const string kLastLoginKey = "TimeKeeper_LastLogin";
	private const string kOfflineOffsetKey = "TimeKeeper_OfflineOffset";
	private const string kTotalPlayTimeKey = "TimeKeeper_TotalPlayTime";

	/// <summary>
	/// Reset in Initialize; this start only covers the time before it runs.
	/// </summary>
	private static DateTime mSessionStart = DateTime.UtcNow;
	private static TimeSpan mPreviousPlayTime;

	/// True once the server has told us the time this session.
	public static bool AreYouSure { get; private set; }

	/// Server time minus device time, at the last log in.
	public static TimeSpan OfflineOffset { get; private set; }

	/// Set from the debug menu to try the game at another time.
	public static TimeSpan DebugOffset { get; private set; }

	/// Server time of the last log in.
	public static DateTime LastLogin { get; private set; }

	/// Runs after the log in (InitManager): what the log in set stays.
	public static bool Initialize()
	{
		mSessionStart = DateTime.UtcNow;
		// A key never saved, or not a number, reads as 0. That gives no offset, and LastLogin sits
		// at DateTime.MinValue until the first log in.
		OfflineOffset = TimeSpan.FromTicks(ReadTicks(kOfflineOffsetKey));
		LastLogin = new DateTime(ReadTicks(kLastLoginKey), DateTimeKind.Utc);
		mPreviousPlayTime = TimeSpan.FromTicks(ReadTicks(kTotalPlayTimeKey));
		return true;
	}

	/// The server's time at log in: from now on safe time follows the server's clock.
	public static void PlayerLogin(DateTime serverTime)
	{
		if (serverTime.Kind == DateTimeKind.Local)
			serverTime = serverTime.ToUniversalTime();
		// Positive when the device clock is behind. E.g. server 12:00:30 and device 12:00:00 give
		// +30 s, which SafeUtcTime adds back.
		OfflineOffset = serverTime - DateTime.UtcNow;
		// A time of unspecified kind is taken as UTC unchanged.
		LastLogin = DateTime.SpecifyKind(serverTime, DateTimeKind.Utc);
		AreYouSure = true;
		// Ticks are kept as invariant strings since PlayerPrefs holds no long.
		PlayerPrefs.SetString(kOfflineOffsetKey, OfflineOffset.Ticks.ToString(CultureInfo.InvariantCulture));
		PlayerPrefs.SetString(kLastLoginKey, LastLogin.Ticks.ToString(CultureInfo.InvariantCulture));
	}

	/// Keeps the play time so far (GameControl, when the app pauses: a device pauses it before closing it).
	public static void SavePlayTime()
	{
		// mPreviousPlayTime is not updated here. Saving several times in one session therefore
		// stores this session once.
		PlayerPrefs.SetString(kTotalPlayTimeKey, TotalPlayTime.Ticks.ToString(CultureInfo.InvariantCulture));
	}

	public static void SetDebugOffsetTime(int days, int hours, int minutes)
	{
		DebugOffset = new TimeSpan(days, hours, minutes, 0);
	}

	public static bool IsTimeOffset
	{
		// Only the debug offset counts; OfflineOffset does not make this true.
		get { return DebugOffset != TimeSpan.Zero; }
	}

	public static DateTime SafeUtcTime
	{
		get { return DateTime.UtcNow + OfflineOffset + DebugOffset; }
	}

	public static DateTime SafeLocalTime
	{
		get { return SafeUtcTime.ToLocalTime(); }
	}

	public static int UtcDay
	{
		get { return DayOf(SafeUtcTime); }
	}

	public static int LocalDay
	{
		get { return DayOf(SafeLocalTime); }
	}

	/// <summary>
	/// While LastLogin is DateTime.MinValue (no log in saved), this is a large negative day.
	/// </summary>
	public static int LastLoginDay
	{
		get { return DayOf(LastLogin); }
	}

	public static TimeSpan TimeSinceLastLogin
	{
		get { return SafeUtcTime - LastLogin; }
	}

	/// Time left until the given local day begins.
	public static TimeSpan TimeUntilDay(int day)
	{
		// DayZero.AddDays(day) is that day's local midnight, e.g. day 2 is 3 Jan 2015 00:00. A
		// past day gives a negative span.
		return DayZero.AddDays(day) - SafeLocalTime;
	}

	/// Seconds of game time (frames run) this session.
	public static float GameSeconds
	{
		// Unscaled, so a change of Time.timeScale does not slow or stop it.
		get { return Time.unscaledTime; }
	}

	/// Real seconds since this session began.
	public static float SessionSeconds
	{
		get { return (float)SessionTime.TotalSeconds; }
	}

	public static TimeSpan SessionTime
	{
		get { return DateTime.UtcNow - mSessionStart; }
	}

	/// Play time over every session; saved when the app pauses.
	public static TimeSpan TotalPlayTime
	{
		get { return mPreviousPlayTime + SessionTime; }
	}

	public static TimeSpan TotalTime
	{
		get { return TotalPlayTime; }
	}

	private static int DayOf(DateTime time)
	{
		// Both dates are at midnight, so this is a whole day count. E.g. 3 Jan 2015 gives 2, and
		// times before DayZero are negative. The time's kind is ignored.
		return (int)Math.Floor((time.Date - DayZero).TotalDays);
	}

	private static long ReadTicks(string key)
	{
		long ticks;
		return long.TryParse(PlayerPrefs.GetString(key, "0"), NumberStyles.Integer, CultureInfo.InvariantCulture, out ticks) ? ticks : 0;
	}
}
