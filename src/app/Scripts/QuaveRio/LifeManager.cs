using System;
using System.Globalization;

/// <summary>
/// Lives come back on the safe clock: one for each MinutesToGainLife (tuning) since the last one was
/// earned, up to the most lives; the time of the last one earned is kept in the static save
/// (SaveUtils), and the clock starts when a life is spent from full lives. Infinite lives: bought or
/// won as hours or minutes, they run on the safe clock until their end time, which is kept in the
/// static save too (it stays with the device, as the lives do).
/// </summary>
public partial class LifeManager
{
	private const string kRecord = "Lives";
	private const string kInfiniteEndField = "InfiniteEnd";

	private static LifeManager mInstance;

	private DateTime mInfiniteEnd;
	private bool mFull;

	public static LifeManager Instance
	{
		get
		{
			if (mInstance == null)
				mInstance = new LifeManager();
			return mInstance;
		}
	}

	/// Time left of infinite lives (zero when none).
	public TimeSpan InfiniteTime
	{
		get
		{
			TimeSpan left = mInfiniteEnd - TimeKeeper.SafeUtcTime;
			return left > TimeSpan.Zero ? left : TimeSpan.Zero;
		}
	}

	public bool HasInfinite
	{
		get { return InfiniteTime > TimeSpan.Zero; }
	}

	/// Time left until the next life comes back (zero while lives are full).
	public TimeSpan TimeToNextLife
	{
		get
		{
			if (Inventory.Instance.IsFull(RCRID.Life))
				return TimeSpan.Zero;
			TimeSpan left = SaveUtils.GetLastTimeLifeEarned() + TimeSpan.FromMinutes(Globals.MinutesToGainLife) - TimeKeeper.SafeUtcTime;
			return left > TimeSpan.Zero ? left : TimeSpan.Zero;
		}
	}

	public bool Initialize()
	{
		mInfiniteEnd = DateTime.MinValue;
		return true;
	}

	/// Reads the infinite lives left from the last session; the lives the time away earned come back.
	public bool StartUp()
	{
		SaveLoadManager.SaveLoadRecord record = SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord(kRecord, false);
		SaveLoadManager.SaveLoadField field = record == null ? null : record.GetSaveLoadField(kInfiniteEndField, false);
		mInfiniteEnd = field == null || string.IsNullOrEmpty(field.String) ? DateTime.MinValue
			: DateTime.Parse(field.String, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
		mFull = Inventory.Instance.IsFull(RCRID.Life);
		Update();
		return true;
	}

	/// Each frame (GameControl): the lives the time since the last one earned brings back.
	public void Update()
	{
		if (Inventory.Instance.IsFull(RCRID.Life))
		{
			mFull = true;
			return;
		}
		DateTime now = TimeKeeper.SafeUtcTime;
		if (mFull)
		{
			// A life was spent from full lives: the next one comes a full wait from now.
			mFull = false;
			SaveUtils.SetLastTimeLifeEarned(now);
			return;
		}
		TimeSpan wait = TimeSpan.FromMinutes(Globals.MinutesToGainLife);
		DateTime last = SaveUtils.GetLastTimeLifeEarned();
		long earned = (now - last).Ticks / wait.Ticks;
		if (earned <= 0)
			return;
		Inventory.Add(RCRID.Life, (int)Math.Min(earned, Inventory.Instance.MaxOf(RCRID.Life)));
		SaveUtils.SetLastTimeLifeEarned(last + TimeSpan.FromTicks(wait.Ticks * earned));
	}

	public void AddInfiniteHours(int hours)
	{
		AddInfinite(TimeSpan.FromHours(hours));
	}

	public void AddInfiniteMinutes(int minutes)
	{
		AddInfinite(TimeSpan.FromMinutes(minutes));
	}

	// More infinite time runs on from the end of what is left.
	private void AddInfinite(TimeSpan time)
	{
		DateTime now = TimeKeeper.SafeUtcTime;
		mInfiniteEnd = (mInfiniteEnd > now ? mInfiniteEnd : now) + time;
		SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord(kRecord).GetSaveLoadField(kInfiniteEndField).String = mInfiniteEnd.ToString("o", CultureInfo.InvariantCulture);
		SaveLoadManager.Instance.RequestSave();
	}
}
