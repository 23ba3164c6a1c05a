using System;
using System.Globalization;

/// <summary>
/// Infinite lives: bought or won as hours or minutes, they run on the safe clock until their end
/// time, which is kept in the static save (it stays with the device, as the lives do).
/// </summary>
public partial class LifeManager
{
	private const string kRecord = "Lives";
	private const string kInfiniteEndField = "InfiniteEnd";

	private static LifeManager mInstance;

	private DateTime mInfiniteEnd;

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

	public bool Initialize()
	{
		mInfiniteEnd = DateTime.MinValue;
		return true;
	}

	/// Reads the infinite lives left from the last session.
	public bool StartUp()
	{
		SaveLoadManager.SaveLoadRecord record = SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord(kRecord, false);
		SaveLoadManager.SaveLoadField field = record == null ? null : record.GetSaveLoadField(kInfiniteEndField, false);
		mInfiniteEnd = field == null || string.IsNullOrEmpty(field.String) ? DateTime.MinValue
			: DateTime.Parse(field.String, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
		return true;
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
