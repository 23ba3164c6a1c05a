/*
 * Tracks a player's daily login streak and hands out one tiered, randomly chosen reward per streak
 * day. StartUpNew loads the saved reward record and reward tables, then runs Evaluate, which calls
 * CheckForDayChange. That method compares the local day with the last checked and claimed days to
 * move the offline strike count, the streak and the pending-gift flag. RetentionInterrupt then
 * picks which dialog to show (tutorial, gift menu, offline warning or streak-lost popup), and
 * ClaimReward grants the chosen goodies. Most persistent values are cached in fields with a -1
 * "not loaded" marker and written through to SaveUtils on every set, and StartUpNew must run
 * before anything that reads mData or mRecord.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Text;
using EnumExtensions;
using Activities;

public class RetentionManager {
	public bool OfflineWarning {get; private set;}
	public bool OfflineBreak {get; private set;}
	private bool mHasStrikes { get { return mStrikes > 0; } }
	/// <summary>
	/// Days since the last claim, clamped at zero: today 105 with a claim on 103 gives 2, and a
	/// claim on 107 gives 0.
	/// </summary>
	private int mDayDifference { get { return TimeKeeper.LocalDay - mLastDayClaimed < 0 ? 0 : TimeKeeper.LocalDay - mLastDayClaimed; } }
	public bool NeedsAttention {
		get {
			// True only when there is something to show (a gift, the unseen tutorial or an offline
			// warning) and the session did not start before level one was beaten.
			return mActive && (PendingGift || !mSeenTut || OfflineWarning) && !mStartedSessionOnLevel1;
		}
	}
	public bool ShowPanel {
		get {
			return mActive && !mStartedSessionOnLevel1;
		}
	}
	public bool HasPendingReward
	{
		get { return pPendingGift; }
	}

	/// <summary>
	/// Reads only the per-day history and yields 0 when today has no entry; it is separate from
	/// DayStreak.
	/// </summary>
	public int TodaysStreak {
		get {
			if(_History.ContainsKey(TimeKeeper.LocalDay)) {
				return _History[TimeKeeper.LocalDay].Streak;
			}
			return 0;
		}
	}
	public LoginEvent TodaysLogin {
		get {
			if(_History.ContainsKey(TimeKeeper.LocalDay)) {
				return _History[TimeKeeper.LocalDay];
			}
			// The fallback event is not added to _History, so changing it has no lasting effect.
			return new LoginEvent();
		}
	}
	/// <summary>
	/// Walks back from today through the previous 29 days, newest first, and skips days with no
	/// entry, so the list can hold fewer than 30 events.
	/// </summary>
	public List<LoginEvent> LastMonthsHistory {
		get {
			List<LoginEvent> history = new List<LoginEvent>();
			int day = TimeKeeper.LocalDay;
			const int DAYS_TO_SHOW = 30;
			for(int i=0; i<DAYS_TO_SHOW; ++i) {
				int testDay = day - i;
				if(_History.ContainsKey(testDay)) {
					history.Add(_History[testDay]);
				}
			}
			return history;
		}
	}

	private RetentionData mData;
	private RetentionRecord mRecord;
	private RetentionReward mTodaysReward;

	private bool mShowMenuPanelOpen = false;
	private bool mSeenWarningThisLogin = false;

	private bool mActive = true;

	/// <summary>
	/// Backing field for PendingGift: the property setter also saves, while assigning this field
	/// directly only changes memory.
	/// </summary>
	private bool pPendingGift = false;
	public bool PendingGift {
		get { return pPendingGift; }
		private set {
			pPendingGift = value;
			SaveUtils.SetPendingGift(pPendingGift);
		}
	}

	private bool pSeenTut = false;
	private bool mSeenTut {
		get { return pSeenTut; }
		set {
			pSeenTut = value;
			SaveUtils.SetRetTutSeen (pSeenTut);
		}
	}

	private bool pSeenBreakTut = false;
	private bool mSeenBreakTut  {
		get { return pSeenBreakTut; }
		set {
			pSeenBreakTut = value;
			SaveUtils.SetRetBreakTutSeen(pSeenBreakTut);
		}
	}

	private bool mInitialized = false;
	private bool mAllowToOpen = false;
	private bool mNonCheaterBreak = false;

	/// <summary>
	/// A value of -1 means "not loaded yet". The first read fills it from SaveUtils, and every set
	/// saves it back.
	/// </summary>
	private int pStrikes = -1;
	/// <summary>
	/// Offline strikes move through 1–3 on unconfirmed consecutive days, 3 stops streak growth, 4
	/// marks a detected break whose popup is pending, and 5 means that popup already ran.
	/// </summary>
	public int mStrikes {
		get { if(pStrikes == -1) { pStrikes = SaveUtils.GetRetStrikes(); } return pStrikes; }
		private set { pStrikes = value; SaveUtils.SetRetStrikes(pStrikes); }
	}

	private int pLastChecked = -1;
	private int mLastDayChecked { get { if(pLastChecked == -1) { pLastChecked = SaveUtils.GetLastCheckedDay(); } return pLastChecked; }
		set { pLastChecked = value; SaveUtils.SetLastCheckedDay(pLastChecked); }
	}

	private int pLastClaim = -1;
	public int mLastDayClaimed { get { if(pLastClaim == -1) { pLastClaim = SaveUtils.GetLastClaimDay(); } return pLastClaim; }
		private set { pLastClaim = value; SaveUtils.SetLastClaimDay(pLastClaim); }
	}

	private int pDayStreak = -1;
	public int DayStreak {
		get { if(pDayStreak == -1) { pDayStreak = SaveUtils.GetDayStreak(); } return pDayStreak; }
		private set { pDayStreak = value; SaveUtils.SetDayStreak(pDayStreak); }
	}

	private bool mStartedSessionOnLevel1 = false;
	private static System.Action<MenuPanelController> ags;


	/// <summary>
	/// Runs the one-time streak conversion, loads the record and reward tables, and then evaluates
	/// with menu opening disallowed. Any exception is logged and returns false, and one thrown
	/// before initialization finishes leaves mInitialized false.
	/// </summary>
	public bool StartUpNew() {
		if(!SaveUtils.GetConversion(ConversionType.RetentionStreak)) { 	ConvertRetentionStreak();}

		try {
			mRecord = DataManager.Instance.GetData<RetentionRecord>(DataType.RetentionRecord, AccessLevel.PDPOnly);
			// An empty record lets SetTodaysAward add rewards even when nothing was saved before.
			if(mRecord == null) { mRecord = new RetentionRecord(); }
			mActive = true;

			mData = DataManager.Instance.GetData<RetentionData>(DataType.Retention, AccessLevel.StartAtServer);

			// Fields are assigned directly so that loading does not write the same values straight
			// back to the save.
			pPendingGift = SaveUtils.GetPendingGift();
			pSeenBreakTut = SaveUtils.GetRetBreakTutSeen();
			pSeenTut = SaveUtils.GetRetTutSeen();

			Logger.Log(pSeenTut ? "I have already seen the tutorial" : "I have not seen the ret tutorial");

			mInitialized = true;
			// Passing false keeps the menu closed until AllowToOpen or Evaluate(true) permits it.
			Evaluate(false);
		} catch(System.Exception e) {
			Logger.Log("Retention Manager Failed to Start Up: " + e.Message + "\n" + e.StackTrace, 2);
			return false;
		}

		return true;
	}

	//Login event data
	Dictionary<int, LoginEvent> _History = new Dictionary<int, LoginEvent>();
	int _gracePeriod = 3;

	/// <summary>
	/// Rebuilds _History with exactly 30 saved events, today and the 29 days before it, and logs
	/// each one.
	/// </summary>
	void LoadHistory() {
		_History.Clear();
		int today = TimeKeeper.LocalDay;

		StringBuilder history = new StringBuilder();
		history.AppendLine("LOGIN HISTORY FROM DAY : " + today.ToString());

		bool containsData = false;
		for(int i=0; i<30; ++i) {
			int day = today - i;
			LoginEvent login = SaveUtils.GetLoginDay(day);
			_History.Add(day, login);

			history.AppendLine("    " + day.ToString() + " - " + login.ToString());
		}

		// Before login events were converted, today's event is seeded with the saved streak as
		// Connected and left unevaluated, so that Login will run EvaluateToday on it.
		if(!SaveUtils.HasConvertedLoginEvents()) {
			var todaysEvent = GetLoginEvent(today);
			todaysEvent.Streak = SaveUtils.GetDayStreak();
			todaysEvent.Sure = LoginState.Connected;

			todaysEvent.Evaluated = false;
		}

		Debug.Log(history.ToString());
	}

	/// <summary>
	/// The conversion is marked done before anything else, so it never runs again even if reading
	/// the old "Retention" record throws.
	/// </summary>
	void ConvertRetentionStreak() {
		try {
			SaveUtils.SetConversion(ConversionType.RetentionStreak);

			SaveLoadRecord data = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Retention");

			int Streak = data.GetSaveLoadField("DayStreak").Integer;
			// Only streaks above 1 carry over, and they also count as having seen the tutorial.
			if(Streak > 1) {
				DayStreak = Streak;
				mSeenTut = true;
			}

			// Setting both days to today keeps the next CheckForDayChange from treating this
			// launch as a new or missed day.
			mLastDayChecked = TimeKeeper.LocalDay;
			mLastDayClaimed = TimeKeeper.LocalDay;
		} catch(System.Exception e) {
			Logger.Log("Exception Caught attempting to Convert Retention Data to new Format.", 3);
			DayStreak = 1;
			mSeenTut = true;
		}
	}

	/// <summary>
	/// Counts down to the start of the day after the later of today and the last claim day. With
	/// today 105 and a claim day of 107, it returns the time until day 108; a non-positive span
	/// becomes zero.
	/// </summary>
	public System.TimeSpan TimeUntilNextGift() {
		int day = TimeKeeper.LocalDay > mLastDayClaimed ? TimeKeeper.LocalDay : mLastDayClaimed;

		System.TimeSpan time = TimeKeeper.TimeUntilDay(day + 1);

		if(time.TotalSeconds > 0) {
			return time;
		} else {
			return new System.TimeSpan();
		}
	}

	public void Evaluate(bool allowOpen) {
		mAllowToOpen = allowOpen;
		// Once this flag is set, RetentionInterrupt honours its manual argument; before any
		// Evaluate it treats every call as manual and never opens the panel.
		mShowMenuPanelOpen = true;

		CheckForDayChange();
	}

	/// <summary>
	/// Raises today's connection state only upward, using enum order, and saves it. A day already
	/// evaluated returns early, so the streak advances at most once per day through this path.
	/// </summary>
	public void Login() {
		int day = TimeKeeper.LocalDay;
		Logger.Log("Retention Manager Login: Day " + day, 2);

		//Update the login state
		LoginState loginState = (TimeKeeper.AreYouSure) ? LoginState.Connected : LoginState.Unconnected;
		LoginEvent today = GetLoginEvent(day);

		if(loginState > today.Sure) {
			today.Sure = loginState;
			SaveUtils.SetLoginDay(day, today);
		}

		if(today.Evaluated) {
			Logger.Log("(Day " + day + ") TODAY's PREVIOUS LOGIN EVENT: " + today.ToString(), 2);
			return;
		}

		EvaluateToday();
		SaveUtils.SetLoginDay(day, today);

		Logger.Log("(Day " + day + ") TODAY's NEW LOGIN EVENT: " + today.ToString(), 2);
	}

	/// <summary>
	/// Today's streak restarts at 1 when yesterday has no known state, or when today is unconnected
	/// and the offline run reached the grace period; otherwise it continues from yesterday.
	/// </summary>
	void EvaluateToday() {
		int day = TimeKeeper.LocalDay;
		Logger.Log("Evaluating Retention rewards for Day: " + day);
		LoginEvent today = GetLoginEvent(day);
		today.Evaluated = true;

		LoginEvent yesterday = GetLoginEvent(day-1);

		//If we have no information about yesterday... Break the streak.
		if(yesterday.Sure == default(LoginState)) {
			HandleBrokenStreak(today);
			return;
		}

		//Check for longer grace period.
		if(today.Sure == LoginState.Unconnected && CheckEndGracePeriod()) {
			Logger.Log("Player exceeded the offline grace period.", 2);
			HandleBrokenStreak(today);
			return;
		}

		HandleContinueStreak(today, yesterday);
	}

	void HandleBrokenStreak(LoginEvent today) {
		Logger.Log("Streak Broken. Starting back at Day 1");
		today.Streak = 1;
	}

	void HandleContinueStreak(LoginEvent today, LoginEvent yesterday) {
		// Yesterday at 4 makes today 5.
		today.Streak = yesterday.Streak + 1;
		Logger.Log("Continuing Current Streak: "  + today.Streak + " consecutive days.", 2);

		//We are not current fulfilling rewards based on the streak.
		mTodaysReward = GetRewardForStreak(today.Streak);
		if(mTodaysReward.Goodies.Count >= 1)
			today.GiftA = mTodaysReward.Goodies[0];
		if(mTodaysReward.Goodies.Count >= 2)
			today.GiftB = mTodaysReward.Goodies[1];
	}

	/// <summary>
	/// Counts back from yesterday through at most five days and stops at the first day that is not
	/// Unconnected. Yesterday and the two days before it unconnected, then a connected day, gives
	/// 3, which meets the grace period of 3.
	/// </summary>
	bool CheckEndGracePeriod() {
		int day = TimeKeeper.LocalDay;
		int count = 0;

		for(int i=1; i<=5; ++i) {
			if(GetLoginEvent(day-i).Sure != LoginState.Unconnected) {
				break;
			}
			++count;
		}

		mStrikes = count;	//This is to inform the game how many days the player was unconnected

		return mStrikes >= _gracePeriod;
	}

	private RetentionReward GetRewardForStreak (int streak) {
		int tier = FindTier(streak);
		// Chooses uniformly among the tier's rewards, because the int Random.Range upper bound is
		// exclusive.
		var selectedReward = mData.TieredRewards [tier].Rewards [Random.Range (0, mData.TieredRewards [tier].Rewards.Count)];

		selectedReward = Shuffle(selectedReward);
		return selectedReward;
	}

	/// <summary>
	/// A missing day is inserted into _History in memory only, so later lookups for that day return
	/// the same stored entry; nothing is saved here.
	/// </summary>
	private LoginEvent GetLoginEvent(int day) {
		if(!_History.ContainsKey(day)) {
			var ev = new LoginEvent(0);
			_History.Add(day, ev);
		}

		return _History[day];
	}

	private void SaveTodaysRewards() {
		mRecord.Rewards.Add(DayStreak.ToString(), mTodaysReward);
		DataManager.Instance.SaveUnversionedData<RetentionRecord>(DataType.RetentionRecord, mRecord);
	}
	
	public void CheckForDayChange() {
		// this fixes the mLastDayClaimed value, making sure that it is always set correctly
		// if the player picked a streak gift from the inbox, they do not recieve the next streak
		// gift until mLastDayClaimed + mStrikes so this will account for that case
		if (mLastDayClaimed > TimeKeeper.LocalDay + mStrikes) {
			mLastDayClaimed = TimeKeeper.LocalDay + mStrikes;
		}

		// Until level one is beaten, nothing else is evaluated and ShowPanel and NeedsAttention
		// stay false.
		if(!GameUtils.BeatLevelOne()) {
			mStartedSessionOnLevel1 = true;
			return;
		} else { mStartedSessionOnLevel1 = false; }

		// Skipping more than one day drops an unclaimed gift.
		if(mDayDifference > 1) {
			PendingGift = false;
		}

		mSeenWarningThisLogin = false;

		// A recheck on the same day only settles strikes through ConfidentLogin when time is
		// confirmed, or moves an offline 4 to 5 so the break popup is not repeated.
		if(mLastDayChecked == TimeKeeper.LocalDay) {
			if(TimeKeeper.AreYouSure && mHasStrikes) {
				ConfidentLogin();
			} else if (!TimeKeeper.AreYouSure && mStrikes == 4) {
				mStrikes = 5;
			}
		} else {
			// Reset!
			mLastDayChecked = TimeKeeper.LocalDay;
			if(TimeKeeper.AreYouSure) {
				ConfidentLogin();
			} else {
				mNonCheaterBreak = false;
				if(mStrikes == 4) {
					mStrikes = 5;
				} else if(mStrikes != 5) {
					// Worked cases: 1 strike with a one-day gap becomes 2 strikes, +1 streak and a
					// pending gift; at 3 strikes nothing advances; a gap of two or more sets 4,
					// flagging a non-cheater break when strikes were below 3.
					switch(mDayDifference) {
					case 0:
						break;
					case 1: // Increment days
						if(mStrikes != 3) {
							mStrikes += 1;
							DayStreak += 1;
							PendingGift = true;
						}
						break;
					default:
						if(mStrikes < 3) { mNonCheaterBreak = true; }
						mStrikes = 4;					
						break;
					}
				}
			}
		}

		MenuPanelController ctrl = DialogManager.Instance.GetActiveDialog<MenuPanelController>("MenuPanelDialog");
		if(ctrl != null) {
			ctrl.RefreshClock();
		}
	}

	/// <summary>
	/// Caps strikes at 3 rather than clearing them (ClaimReward clears them once time is
	/// confirmed), drops both offline flags, and advances the streak only when exactly one day has
	/// passed since the last claim.
	/// </summary>
	private void ConfidentLogin() {
		if(mStrikes > 3) {
			mStrikes = 3;
		}
		
		OfflineWarning = false;
		OfflineBreak = false;
		
		//If we are connecting to confirm our streak, let's make sure we were actually connected last time
		//And give the player their next streak bonus.
		if(mDayDifference == 1) {
			DayStreak += 1;
			PendingGift = true;
		}
	}

	public void AllowToOpen() {
		mAllowToOpen = true;
	}

	/// <summary>
	/// Checks in order: tutorial, pending gift, offline strikes, then missed days. Returns true
	/// when it showed or queued UI; onFinished runs through OpenMenuPanel or at the fall-through,
	/// but not when a pending gift is handled manually.
	/// </summary>
	public bool RetentionInterrupt(System.Action onFinished = null, bool manual = false) {
		if(!mShowMenuPanelOpen) { manual = true; }
		if(!mActive) { if(onFinished != null) { onFinished(); } return false; }

		// Interupt and open tutorial
		if (!pSeenTut && !mStartedSessionOnLevel1) {
			// Starting the streak at 0 makes the first award come from the tier for streak 0.
			pSeenTut = true;
			SaveUtils.SetRetTutSeen(true);
			PendingGift = true;
			DayStreak = 0;
			SetTodaysAward();

			RetentionTutorialController ctrl = DialogManager.Instance.Show<RetentionTutorialController>("RetentionTutorialDialog");
			ctrl.OnExit(() => { OpenMenuPanel(onFinished); });
			return true;
		}
		// pending the reception of a gift
		if (PendingGift) {
			SetTodaysAward();

			// With three strikes on unconfirmed time, an extra generic dialog appears alongside
			// the gift.
			if (mStrikes == 3 && !TimeKeeper.AreYouSure) {
				var genCtrl = (GenericDialogController)DialogManager.Instance.Show("GenericDialog");
				genCtrl.SetData(Translator.Instance.GetCopy("generic_msg_5"));
			}

			if(!manual) { OpenMenuPanel(onFinished); }
			return true;
			// Warning Popup
		}  else if (mHasStrikes && !TimeKeeper.AreYouSure) {
			switch(mStrikes) {
			case 5:
				OfflineWarning = false;
				OfflineBreak = true;
				break;
			// Strikes stay at 4 here, and the next offline CheckForDayChange moves them to 5, so
			// this popup and its telemetry are not repeated.
			case 4:
				OfflineWarning = false;
				OfflineBreak = true;
				GenericDialogController ctrl = DialogManager.Instance.Show<GenericDialogController>("GenericDialog");
				if(mNonCheaterBreak) {
					ctrl.SetData(Translator.Instance.GetCopy("generic_msg_7"));
				} else {
					ctrl.SetData(Translator.Instance.GetCopy("generic_msg_8"));
				}

				TelemetryManager.ProcessRetStreakBreak(DayStreak, SaveUtils.IncrementRetBreakCount());
				DayStreak = 0;
				break;
			case 3:
				// The warning shows at most once per CheckForDayChange, because that method resets
				// mSeenWarningThisLogin.
				if(mDayDifference != 0 && !mSeenWarningThisLogin) {
					mSeenWarningThisLogin = true;
					OfflineWarning = true;
					if(!manual) { OpenMenuPanel(onFinished); }
					return true;
				}
				break;
			}

		// Broke streak, display end popup
		} else if (mDayDifference > 1) {
			if(DayStreak > 0) {
				TelemetryManager.ProcessRetStreakBreak(DayStreak, SaveUtils.IncrementRetBreakCount());
			}
			if(!mSeenBreakTut && DayStreak > 1) {
				DialogManager.Instance.Show("RetentionLostDialog");
				mSeenBreakTut = true;
			}
			DayStreak = 0;
			mRecord = new RetentionRecord();
			DataManager.Instance.SaveUnversionedData<RetentionRecord>(DataType.RetentionRecord, mRecord);
			PendingGift = true;

			SetTodaysAward();
			if(!manual) { OpenMenuPanel(onFinished); }
			return true;
		}

		// Default Fall-Through
		mAllowToOpen = false;
		if(onFinished != null) { onFinished(); }
		return false;
	}

	/// <summary>
	/// Rewards are keyed by the DayStreak string, so reopening on the same streak reuses the stored
	/// reward instead of rolling a new one; a newly rolled reward is saved immediately.
	/// </summary>
	void SetTodaysAward() {
		if(mRecord.Rewards.ContainsKey(DayStreak.ToString())) {
			Logger.Log("A reward was already recorded for day # " + (DayStreak + 1), 1, LogTag.Data);
			mTodaysReward = mRecord.Rewards[DayStreak.ToString()];
		} else {
			int tier = FindTier(DayStreak);
			var selectedReward = mData.TieredRewards[tier].Rewards[Random.Range(0, mData.TieredRewards[tier].Rewards.Count)];
			mTodaysReward = Shuffle(selectedReward);
			mRecord.Rewards.Add(DayStreak.ToString(), mTodaysReward);

			DataManager.Instance.SaveUnversionedData<RetentionRecord>(DataType.RetentionRecord, mRecord);
		}
	}

	/// <summary>
	/// Expects mTodaysReward to be set already, through SetTodaysAward or GetPresentForToday.
	/// Strikes clear only when time is confirmed.
	/// </summary>
	public void ClaimReward() {
		if(TimeKeeper.AreYouSure) { 
			mStrikes = 0; 
		}

		PendingGift = false;
		mLastDayClaimed = TimeKeeper.LocalDay;

		for(int i = 0; i < mTodaysReward.Goodies.Count; i++) {
			 Inventory.GiveBonusReward(mTodaysReward.Goodies[i].ID, mTodaysReward.Goodies[i].Quantity, ItemSource.Retention);
		}
	}

	/// <summary>
	/// Each allowance opens the menu once, because the flag is consumed; without it, only the
	/// callback runs.
	/// </summary>
	private void OpenMenuPanel(System.Action onClose) {
		if(!mAllowToOpen) {
			if(onClose != null) { onClose(); }
		} else {
			mAllowToOpen = false;
			if(!DialogManager.Instance.IsActiveUI("MenuPanelDialog")) {
				DialogManager.Instance.Show<MenuPanelController>("MenuPanelDialog",  (MenuPanelController ctrl) => { ctrl.SpecialInitialize(onClose);});
			} else {
				var ctrl = DialogManager.Instance.GetActiveDialog<MenuPanelController>("MenuPanelDialog");
				ctrl.ForceOpen(onClose);
			}
		}
	}

	/// <summary>
	/// Scans thresholds from the highest index down to 1 and falls back to tier 0. With thresholds
	/// [0,7,14], streak 10 gives 1, 20 gives 2 and 3 gives 0.
	/// </summary>
	int FindTier(int streak) {
		for(int r = mData.DayToUpgradeTier.Count - 1; r > 0; --r) {
			if(streak >= mData.DayToUpgradeTier[r]) {
				return r;
			}
		}
		return 0;
	}

	/// <summary>
	/// Fisher–Yates shuffle on a copy. The result replaces Goodies on the passed object itself,
	/// which here is the entry taken from mData or the record.
	/// </summary>
	RetentionReward Shuffle(RetentionReward input) {
		if(input.Goodies.Count < 2) { return input; }

		List<RCR> rand = new List<RCR>();
		rand.AddRange(input.Goodies);

		int n = rand.Count;
		while(n > 1) {
			n--;
			int k = Random.Range(0, n+1);
			RCR temp = rand[k];
			rand[k] = rand[n];
			rand[n] = temp;
		}

		input.Goodies = rand;

		return input;
	}

	/// <summary>
	/// Picks the largest key not above the day. With keys "0","5","10" and day 12, key 10 is used;
	/// a Gigantic size there gives "Gigantic1" (12 % 3 + 1), and any other size gets suffix "1".
	/// With no matching key, ret stays -1 and "Tiny" is returned.
	/// </summary>
	public string GetPresentNameForDay(int day) {
		if(!mInitialized) {
			Logger.Log("Cannot get Present Name. Retention is not initialized.", 0);
			return string.Empty;
		}
		int ret = -1;
		foreach(string s in mData.DayToUpgradeGiftImage.Keys) {
			int stepper = Utils.StringToInt(s);
			// Make sure iterator is less than current streak but the greatest number that satisfies that criteria
			if(day >= stepper && ret < stepper) {
				ret = stepper;
			}
		}

		if(!mData.DayToUpgradeGiftImage.ContainsKey(ret.ToString())) {
			Logger.Log("There is no data for gift on day, " + ret.ToString(), 2);
			return "Tiny";
		}

		string giftType = mData.DayToUpgradeGiftImage[ret.ToString()].ToString();
		if(mData.DayToUpgradeGiftImage[ret.ToString()] == RetentionGiftSize.Gigantic) {
			giftType += (day % 3 + 1).ToString();
		} else {
			giftType += "1";
		}

		Logger.Log("Found gift: " + giftType + " for day: " + day);

		return giftType;
	}

	public string GetPresentNameForToday() {
		// Uses the saved DayStreak, not the per-day history.
		return GetPresentNameForDay(DayStreak);
	}

	public RetentionReward GetPresentForToday() {
		if(!mInitialized) { return new RetentionReward(); }
		// Rolls and stores the award on first request if none is set yet.
		if(mTodaysReward == null) { SetTodaysAward(); }
		return mTodaysReward;
	}

	public RetentionReward GetPastPresent(int day) {
		if(!mInitialized) { return new RetentionReward(); }

		// Looks up a reward stored under a streak number, not a calendar day, and falls back to an
		// empty reward when none is found.
		if(mRecord.Rewards.ContainsKey(day.ToString())) {
			return mRecord.Rewards[day.ToString()];
		} else { 
			Logger.Log("Error! could not find day # " + day + " in retention record data!", 3, LogTag.Data);
			return new RetentionReward();
		}
	}

	public float GetPresentOffset(string name) {
		if(!mInitialized) { return 0f; }
		return mData.GetPresentOffset(name);
	}
}
