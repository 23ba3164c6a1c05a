/*
 * Manages Firebase Cloud Messaging topic subscriptions and schedules device-local notifications
 * for full lives, infinite-lives expiry and come-back reminders. Initialize checks Firebase
 * dependencies, repairing them asynchronously if needed, then builds the table of opposing topic
 * pairs, loads saved subscriptions and hooks the message and token events. Subscriptions are held
 * as topic-name strings in mSubscriptions, mirrored to SaveUtils and Firebase on every change, and
 * can be packed into an int bit mask for BlobUtil. DoYourThing cancels local notifications by id
 * and then schedules a fresh set. SetUnpausedTime sets the base time for the come-back reminders.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Firebase;
using Firebase.Messaging;

using UnityEngine;

public class NotificationManager
{
    private static NotificationManager s_Instance;

    public static NotificationManager Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new NotificationManager();
            }

            return s_Instance;
        }
    }

    /// <summary>
    /// Holds DateTime.MinValue until SetUnpausedTime runs; ScheduleComeBackNotifications counts its
    /// reminders forward from this time.
    /// </summary>
    private DateTime mComeBackAlertTime = new DateTime();

    private List<string> mMessageList = new List<string>();
    private List<DateTime> mMessageTimes = new List<DateTime>();
    /// <summary>
    /// Topic names as produced by SubscriptionTopic.ToString, compared as exact strings;
    /// SubscribeToTopic keeps them free of duplicates.
    /// </summary>
    private List<string> mSubscriptions = new List<string>();

    /// <summary>
    /// Maps each topic to its opposite in both directions, so subscribing to either side drops the
    /// other.
    /// </summary>
    private Dictionary<SubscriptionTopic, SubscriptionTopic> mTopicPairs = new Dictionary<SubscriptionTopic, SubscriptionTopic>();

    private DependencyStatus dependencyStatus = DependencyStatus.UnavailableOther;
    private string topic = "TestTopic";

    /// <summary>
    /// Background colour passed with every local notification.
    /// </summary>
    private Color32 mBgColor = new Color32(255, 68, 68, 255);

    /// <summary>
    /// Returns a copy, so callers cannot change the internal list.
    /// </summary>
    public string[] CurrentSubscriptions
    {
        get
        {
            string[] o_list = new string[mSubscriptions.Count];
            for(int i = 0; i < mSubscriptions.Count; ++i)
            {
                o_list[i] = mSubscriptions[i];
            }
            return o_list;
        }
    }

    /// <summary>
    /// Returns true even when setup fails. When dependencies need repair, InitializeFirebase runs
    /// later inside the ContinueWith continuation, after this method has already returned.
    /// </summary>
    public bool Initialize()
    {
        try
        {
            dependencyStatus = FirebaseApp.CheckDependencies();
            if (dependencyStatus != DependencyStatus.Available)
            {
                Debug.Log("Fixing Firebase dependency status...");
                FirebaseApp.FixDependenciesAsync().ContinueWith(task =>
                {
                    Debug.Log("Finished Fixing Firebase dependencies");
                    dependencyStatus = FirebaseApp.CheckDependencies();
                    if (dependencyStatus == DependencyStatus.Available)
                    {
                        InitializeFirebase();
                    }
                    else
                    {
                        Debug.LogError(
                            "Could not resolve all Firebase dependencies: " + dependencyStatus);
                    }
                });
            }
            else
            {
                InitializeFirebase();
            }
        }
        catch (Exception e)
        {
            // Exceptions are logged and not rethrown.
            Logger.Log("Error: failed to initialize Firebase Messaging - " + e.ToString(), Logger.LoggingLevel.Error, LogTag.Notifications);
        }

        return true;
    }

    void SetTopicPairs()
    {
        // Clearing first lets this run again, since Dictionary.Add throws on a key that is already
        // present.
        mTopicPairs.Clear();

        mTopicPairs.Add(SubscriptionTopic.EventPlayer, SubscriptionTopic.NonEventPlayer);
        mTopicPairs.Add(SubscriptionTopic.Facebook, SubscriptionTopic.NonFacebook);
        mTopicPairs.Add(SubscriptionTopic.GameFinished, SubscriptionTopic.NonGameFinished);
        mTopicPairs.Add(SubscriptionTopic.QuoteShared, SubscriptionTopic.NonQuoteShared);
        mTopicPairs.Add(SubscriptionTopic.Spender, SubscriptionTopic.NonSpender);

        mTopicPairs.Add(SubscriptionTopic.NonEventPlayer, SubscriptionTopic.EventPlayer);
        mTopicPairs.Add(SubscriptionTopic.NonFacebook, SubscriptionTopic.Facebook);
        mTopicPairs.Add(SubscriptionTopic.NonGameFinished, SubscriptionTopic.GameFinished);
        mTopicPairs.Add(SubscriptionTopic.NonQuoteShared, SubscriptionTopic.QuoteShared);
        mTopicPairs.Add(SubscriptionTopic.NonSpender, SubscriptionTopic.Spender);
    }

    private void InitializeFirebase()
    {
        Debug.Log("Initializing Firebase...");
        // The pairs must exist before subscriptions load, because SubscribeToTopic looks up
        // mTopicPairs to drop the opposing topic.
        SetTopicPairs();
        LoadTopicSubscriptions(); // the topics saved on this device; a new player's first ones
        Firebase.Messaging.FirebaseMessaging.MessageReceived += OnMessageReceived;
        Firebase.Messaging.FirebaseMessaging.TokenReceived += OnTokenReceived;

        Logger.Log("Firebase Messaging Initialized", Logger.LoggingLevel.Info, LogTag.Notifications);
    }

    private void LoadTopicSubscriptions()
    {
        Logger.Log("Load Topic Subscriptions", Logger.LoggingLevel.Debug, LogTag.Notifications);

        // Replaces the whole in-memory list with the saved one.
        mSubscriptions = SaveUtils.GetSubscriptionTopics();
        var oldSubscriptions = UnpackSubscriptionsBlob();

        MergeServerSubscriptions();

        // A device with no saved topics gets the Non side of every pair; because the opposing
        // topics are absent, the pair lookups unsubscribe nothing.
        if (mSubscriptions.Count == 0)
        {
            Logger.Log("New User: Registering Original Topic Subscriptions", Logger.LoggingLevel.Info, LogTag.Notifications);
            SubscribeToTopic(SubscriptionTopic.NonGameFinished);
            SubscribeToTopic(SubscriptionTopic.NonEventPlayer);
            SubscribeToTopic(SubscriptionTopic.NonQuoteShared);
            SubscribeToTopic(SubscriptionTopic.NonFacebook);
            SubscribeToTopic(SubscriptionTopic.NonSpender);
        }
    }

    public void PrintSubscriptions()
    {
        StringBuilder mySb = new StringBuilder("Subscribed Topics:\n");
        for (int i = 0; i < mSubscriptions.Count; i++)
        {
            mySb.AppendLine("    Topic: " + mSubscriptions[i]);
        }
        Debug.Log(mySb.ToString());
    }

    private void MergeServerSubscriptions()
    {
    }

    /// <summary>
    /// Each enum value is used as a mask, and a topic counts as subscribed when any of its bits is
    /// set; e.g. subBits 5 with a topic value 4 gives 5 &amp; 4 = 4, so it is included, while a
    /// topic whose value is 0 is never included.
    /// </summary>
    public List<SubscriptionTopic> UnpackSubscriptionsBlob()
    {
        int subBits = BlobUtil.GetSubscriptions();
        Debug.Log("Subscription int: " + subBits);

        List<SubscriptionTopic> cloudSub = new List<SubscriptionTopic>();

        SubscriptionTopic[] topics = Utils.GetEnumArray<SubscriptionTopic>();
        for (int i = 0; i < topics.Length; ++i)
        {
            int value = (int)(topics[i]);
            bool isSubscribed = (subBits & value) > 0;
            if (isSubscribed)
            {
                cloudSub.Add(topics[i]);
            }
        }

        StringBuilder mySb = new StringBuilder("Subscribed Topics:\n");
        for (int i = 0; i < cloudSub.Count; i++)
        {
            mySb.AppendLine("    Topic: " + cloudSub[i]);
        }
        Debug.Log(mySb.ToString());

        return cloudSub;
    }

    /// <summary>
    /// Adding values matches a bitwise OR only while each topic has its own bit and no topic
    /// repeats; e.g. topics with values 1 and 4 pack to 5.
    /// </summary>
    private int PackSubscriptionsBlob()
    {
        int Bits = 0;
        for (int i = 0; i < mSubscriptions.Count; ++i)
        {
            SubscriptionTopic myTopic = Utils.ParseEnum<SubscriptionTopic>(mSubscriptions[i], true);

            Bits += (int)(myTopic);
        }

        Debug.Log("Packed Subscriptions: " + Bits);
        return Bits;
    }

    /// <summary>
    /// Stores the packed mask through BlobUtil, the same source UnpackSubscriptionsBlob reads.
    /// </summary>
    public void SyncTopicSubscriptions()
    {
        int subBits = PackSubscriptionsBlob();
        BlobUtil.SetSubscriptions(subBits);
    }

    /// <summary>
    /// Removes the same handlers InitializeFirebase added.
    /// </summary>
    public void OnDestroy()
    {
        Firebase.Messaging.FirebaseMessaging.MessageReceived -= OnMessageReceived;
        Firebase.Messaging.FirebaseMessaging.TokenReceived -= OnTokenReceived;
    }

    /// <summary>
    /// Only logs the incoming message: title and body when a notification is present, then the
    /// sender and each data pair.
    /// </summary>
    public void OnMessageReceived(object sender, Firebase.Messaging.MessageReceivedEventArgs e)
    {
        Logger.Log("Received a new message", Logger.LoggingLevel.Info, LogTag.Notifications);
        var notification = e.Message.Notification;
        if (notification != null)
        {
            Debug.Log("title: " + notification.Title);
            Debug.Log("body: " + notification.Body);
        }
        if (e.Message.From.Length > 0)
            Debug.Log("from: " + e.Message.From);
        if (e.Message.Data.Count > 0)
        {
            Debug.Log("data:");
            foreach (System.Collections.Generic.KeyValuePair<string, string> iter in e.Message.Data)
            {
                Debug.Log("  " + iter.Key + ": " + iter.Value);
            }
        }
    }

    /// <summary>
    /// The token goes to telemetry and Globals before the log line; a failure is logged at Verbose
    /// level under the default tag.
    /// </summary>
    public void OnTokenReceived(object sender, Firebase.Messaging.TokenReceivedEventArgs token)
    {
        try
        {
            string regToken = token.Token;
            TelemetryManager.ProcessAllowNotifications(regToken);
            Globals.PushNotesDeviceToken = regToken;
            Logger.Log("Received Registration Token: " + regToken + ". Firebase is Initialized.", Logger.LoggingLevel.Info, LogTag.Notifications);
        }
        catch (Exception e)
        {
            Logger.Log("Error durring Firebase Token Registration: " + e.Message, Logger.LoggingLevel.Verbose, LogTag.Default);
        }
    }

    /// <summary>
    /// A topic already in the list returns early. Otherwise the topic is recorded locally, saved
    /// and subscribed in Firebase before its opposite is dropped, and any exception along the way
    /// is logged rather than thrown.
    /// </summary>
    public void SubscribeToTopic(SubscriptionTopic topic)
    {
        try
        {
            string topic_str = topic.ToString();

            if (mSubscriptions.Contains(topic_str))
            {
                return;
            }

            Logger.Log("Subscribing to Topic: " + topic, Logger.LoggingLevel.Info, LogTag.Notifications);

            mSubscriptions.Add(topic_str);
            SaveUtils.SubscribeToTopic(topic_str);
            Firebase.Messaging.FirebaseMessaging.Subscribe(topic_str);

            // E.g. subscribing to Facebook then unsubscribes NonFacebook if it is held.
            if (mTopicPairs.ContainsKey(topic))
            {
                UnsubscribeFromTopic(mTopicPairs[topic]);
            }
        }
        catch (Exception e)
        {
            Logger.Log("Error Caught Subscribing to Topic: " + e.Message, Logger.LoggingLevel.Error, LogTag.Notifications);
        }
    }

    /// <summary>
    /// Does nothing for a topic that is not held. It has no try block, so when called from
    /// SubscribeToTopic its exceptions land in that method's catch.
    /// </summary>
    private void UnsubscribeFromTopic(SubscriptionTopic topic)
    {
        string topic_str = topic.ToString();

        if (!mSubscriptions.Contains(topic_str))
        {
            return;
        }

        mSubscriptions.Remove(topic_str);
        SaveUtils.UnsubscribeFromTopic(topic_str);
        Firebase.Messaging.FirebaseMessaging.Unsubscribe(topic_str);
    }

    public void Update()
    {
    }

    /// <summary>
    /// Silently does nothing if Instance has never been read, because no instance exists yet.
    /// </summary>
    public static void SetNotification(NotificationType i_type,
        int i_delay, string i_title, string i_message, bool i_largeIcon)
    {
        if (s_Instance == null)
        {
            return;
        }

        s_Instance.SetLocalNotification(i_type, i_delay, i_title, i_message, i_largeIcon);
    }

    private void SetLocalNotification(NotificationType i_type,
        int i_delay, string i_title, string i_message, bool i_largeIcon)
    {
        // The enum value becomes the notification id, which CancelAllNotifications uses to cancel
        // it later.
        SetLocalNotificationInt((int)i_type, i_delay, i_title, i_message, i_largeIcon);
    }

    private void SetLocalNotificationInt(int i_id,
        int i_delay, string i_title, string i_message, bool i_largeIcon)
    {
        // Only the icon name differs between the two calls: "notify_icon_large" or null.
        if (i_largeIcon)
        {
            LocalNotification.SendNotification(i_id, i_delay, i_title, i_message, mBgColor,
                false, false, true, "notify_icon_large", LocalNotification.NotificationExecuteMode.Inexact);
        }
        else
        {
            LocalNotification.SendNotification(i_id, i_delay, i_title, i_message, mBgColor,
                false, false, true, null, LocalNotification.NotificationExecuteMode.Inexact);
        }
    }

    private void SendLocalNotification(string message, DateTime dateTime, IDictionary userInfo = null)
    {
    }

    /// <summary>
    /// Cancelling first clears the previously scheduled ids before the new set is scheduled.
    /// </summary>
    public void DoYourThing()
    {
        CancelAllNotifications();
        ScheduleLivesFullNotification();
        ScheduleComeBackNotifications();
        ScheduleInfiniteLivesExpires();
    }

    public void CancelAllNotifications()
    {
        // Cancels every id from NextLife up to, but not including, ComeBack. This covers the other
        // types only if their enum values lie between those two. The second loop cancels ComeBack
        // + 1 through + 9, the ids ScheduleComeBackNotifications uses.
        for (int k_Id = (int)NotificationType.NextLife; k_Id < (int)NotificationType.ComeBack; ++k_Id)
        {
            LocalNotification.CancelNotification(k_Id);
        }

        for (int i = 1; i < 10; ++i)
        {
            LocalNotification.CancelNotification((int)NotificationType.ComeBack + i);
        }
    }

    public void SetUnpausedTime()
    {
        mComeBackAlertTime = TimeKeeper.SafeUtcTime;
    }

    private void ScheduleLivesFullNotification()
    {
        // No reminder is set when lives are already full.
        if (Inventory.Instance.IsFull(RCRID.Life))
        {
            return;
        }

        DateTime dt = SaveUtils.GetLastTimeLifeEarned();

        // Example: 30 minutes per life with a maximum of 5 and 2 held gives 90 minutes after the
        // last life was earned.
        int delayMins = Globals.MinutesToGainLife *
            (Inventory.Instance.MaxOf(RCRID.Life) - Inventory.Instance.CountOf(RCRID.Life));

        DateTime alertTime = dt.AddMinutes(delayMins);
        DateTime soonestTime = DateTime.UtcNow.AddMinutes(Globals.MinMinutesForGainLifeNotification);

        // Clamps the alert so it is never sooner than the configured minimum number of minutes
        // from now.
        if (alertTime < soonestTime)
        {
            alertTime = soonestTime;
        }

        if (Game.Instance.Notifications != null)
        {
            string message = Translator.Instance.GetCopy(Game.Instance.Notifications.GetRandomNotification(
                NotificationType.LivesFull).Message);

            // The delay is passed in whole seconds; the int cast drops any fraction.
            long ticksDifference = alertTime.Ticks - DateTime.UtcNow.Ticks;
            TimeSpan timeToAlert = new TimeSpan(ticksDifference);

            SetLocalNotification(NotificationType.LivesFull, (int)timeToAlert.TotalSeconds, "BoldMoves", message, false);
        }
    }

    private void ScheduleInfiniteLivesExpires()
    {
        // The end time is the current safe time plus the remaining infinite-lives span; if that
        // span is negative, nothing is scheduled.
        DateTime infiniteLifeEndTime = TimeKeeper.SafeUtcTime.Add(LifeManager.Instance.InfiniteTime);
        DateTime now = TimeKeeper.SafeUtcTime;

        if (infiniteLifeEndTime < now)
        {
            return;
        }

        DateTime twoHourWarning = infiniteLifeEndTime.AddHours(-2);
        DateTime oneHourWarning = infiniteLifeEndTime.AddHours(-1);
        DateTime thirtyMinuteWarning = infiniteLifeEndTime.AddMinutes(-30);
        DateTime fifteenMinWarning = infiniteLifeEndTime.AddMinutes(-15);
        DateTime fiveMinWarning = infiniteLifeEndTime.AddMinutes(-15);

        // Only the earliest warning still in the future is scheduled. Example: with 90 minutes
        // left, the two-hour mark has passed and the one-hour mark is 30 minutes away, so
        // InfLives1Hour fires in about 1800 seconds.
        if (twoHourWarning > now)
        {
            string message = Translator.Instance.GetCopy(Game.Instance.Notifications.GetRandomNotification(
                NotificationType.InfLives2Hour).Message);

            long ticksDifference = twoHourWarning.Ticks - DateTime.UtcNow.Ticks;
            TimeSpan timeToAlert = new TimeSpan(ticksDifference);

            SetLocalNotification(NotificationType.InfLives2Hour, (int)timeToAlert.TotalSeconds, "BoldMoves", message, false);
        }
        else if (oneHourWarning > now)
        {
            string message = Translator.Instance.GetCopy(Game.Instance.Notifications.GetRandomNotification(
                NotificationType.InfLives1Hour).Message);

            long ticksDifference = oneHourWarning.Ticks - DateTime.UtcNow.Ticks;
            TimeSpan timeToAlert = new TimeSpan(ticksDifference);

            SetLocalNotification(NotificationType.InfLives1Hour, (int)timeToAlert.TotalSeconds, "BoldMoves", message, false);
        }
        else if (thirtyMinuteWarning > now)
        {
            string message = Translator.Instance.GetCopy(Game.Instance.Notifications.GetRandomNotification(
                NotificationType.InfLives30Min).Message);

            long ticksDifference = thirtyMinuteWarning.Ticks - DateTime.UtcNow.Ticks;
            TimeSpan timeToAlert = new TimeSpan(ticksDifference);

            SetLocalNotification(NotificationType.InfLives30Min, (int)timeToAlert.TotalSeconds, "BoldMoves", message, false);
        }
        else if (fifteenMinWarning > now)
        {
            string message = Translator.Instance.GetCopy(Game.Instance.Notifications.GetRandomNotification(
                NotificationType.InfLives15Min).Message);

            long ticksDifference = fifteenMinWarning.Ticks - DateTime.UtcNow.Ticks;
            TimeSpan timeToAlert = new TimeSpan(ticksDifference);

            SetLocalNotification(NotificationType.InfLives15Min, (int)timeToAlert.TotalSeconds, "BoldMoves", message, false);
        }
    }

    /// <summary>
    /// Schedules nine reminders spaced TimeBetweenComeBackNotifications apart, counting from
    /// mComeBackAlertTime. Example: with a 24-hour spacing they land 24, 48, up to 216 hours after
    /// that time, under ids ComeBack + 1 to + 9.
    /// </summary>
    private void ScheduleComeBackNotifications()
    {
        DateTime rollingTime = mComeBackAlertTime;
        for (int i = 1; i < 10; ++i)
        {
            rollingTime = rollingTime + Globals.TimeBetweenComeBackNotifications;
            long ticksDifference = rollingTime.Ticks - DateTime.UtcNow.Ticks;
            TimeSpan timeToAlert = new TimeSpan(ticksDifference);
            SetLocalNotificationInt((int)NotificationType.ComeBack + i, (int)timeToAlert.TotalSeconds, "BoldMoves",
                Game.Instance.Notifications.GetRandomNotification(NotificationType.ComeBack).Message, false);
        }
    }

    /// <summary>
    /// Targets one life interval after the last life was earned; the message comes from the
    /// "notifaction_life" translation key.
    /// </summary>
    private void ScheduleEarnedLifeNotification()
    {
        Logger.Log("Warning! ScheduleEarnedLifeNotification is not verified to work properly!", Logger.LoggingLevel.Error, LogTag.Default);

        DateTime dt = SaveUtils.GetLastTimeLifeEarned();

        dt = dt.AddMinutes(Globals.MinutesToGainLife);

        TimeSpan diff = dt.Subtract(DateTime.UtcNow);

        string message = Translator.Instance.GetCopy("notifaction_life");

        // If less than the tuning minimum remains, the target is pushed later by the shortfall;
        // e.g. 3 minutes left with a minimum of 10 adds 7, giving 10 minutes.
        if ((int)diff.TotalMinutes < Game.Instance.Tuning.Lives.MinMinutesForGainLifeNotification)
        {
            dt = dt.AddMinutes(Game.Instance.Tuning.Lives.MinMinutesForGainLifeNotification -
                               (int)diff.TotalMinutes);
        }

        long ticksDifference = dt.Ticks - DateTime.UtcNow.Ticks;
        TimeSpan timeToAlert = new TimeSpan(ticksDifference);

        SetLocalNotification(NotificationType.NextLife, (int)timeToAlert.TotalSeconds, "BoldMoves", message, false);
    }
}
