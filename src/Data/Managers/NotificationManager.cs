/*
 * Stores notification messages grouped by notification type as serializable data and returns a
 * random message for a requested type. GetRandomNotification maps the type to one of its lists and
 * picks an entry. It falls back to DefaultNotification when the type is unmapped or its list is
 * null or empty. The constructor leaves every list null, so Initialize must run before code adds
 * entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JsonFx.Json;

using UnityEngine;

[Serializable]
public class NotificationsData : DataFile
{
    public List<NotificationData> LivesFullNotifications;
    public List<NotificationData> ComeBackNotifications;

    public List<NotificationData> InfLives15MinWarning;
    public List<NotificationData> InfLives30MinWarning;
    public List<NotificationData> InfLives1HourWarning;
    public List<NotificationData> InfLives2HourWarning;

    public NotificationData DefaultNotification;

    public NotificationsData()
    {

    }

    /// <summary>
    /// Replaces all six lists with new empty ones, discarding any existing entries.
    /// DefaultNotification is left unchanged.
    /// </summary>
    public void Initialize()
    {
        LivesFullNotifications = new List<NotificationData>();
        ComeBackNotifications = new List<NotificationData>();
        InfLives15MinWarning = new List<NotificationData>();
        InfLives30MinWarning = new List<NotificationData>();
        InfLives1HourWarning = new List<NotificationData>();
        InfLives2HourWarning = new List<NotificationData>();
    }

    public NotificationData GetRandomNotification(NotificationType type)
    {
        List<NotificationData> notificationToUse = new List<NotificationData>();

        switch (type)
        {
            case NotificationType.ComeBack: notificationToUse = ComeBackNotifications; break;
            case NotificationType.LivesFull: notificationToUse = LivesFullNotifications; break;

            case NotificationType.InfLives15Min: notificationToUse = InfLives15MinWarning; break;
            case NotificationType.InfLives30Min: notificationToUse = InfLives30MinWarning; break;
            case NotificationType.InfLives1Hour: notificationToUse = InfLives1HourWarning; break;
            case NotificationType.InfLives2Hour: notificationToUse = InfLives2HourWarning; break;

            // An unmapped type keeps the empty list created above, so control reaches the
            // DefaultNotification fallback.
            default: { Logger.Log("Error! NotificationType not identified!", Logger.LoggingLevel.Error, LogTag.Default); } break;
        }

        if (notificationToUse == null || notificationToUse.Count == 0)
        {
            Logger.Log("Error! No notifications in this list!", Logger.LoggingLevel.Info, LogTag.Default);
            return DefaultNotification;
        }

        // The integer overload excludes the upper bound, so a list of 3 yields index 0, 1 or 2.
        int indx = UnityEngine.Random.Range(0, notificationToUse.Count);
        return notificationToUse[indx];
    }
}

[Serializable]
public class NotificationData
{
    public string Message;
    public NotificationType Type;
}
