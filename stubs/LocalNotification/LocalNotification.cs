// Stand-in of the Unity local-notification plug-in (LocalNotification, Android notifications and
// toasts). There is no device notification tray here: what is scheduled is recorded under its id
// with the time it is due, and printed; cancelling removes it; toasts are printed.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class LocalNotification
{
	public enum NotificationExecuteMode
	{
		Inexact,
	}

	public class Scheduled
	{
		public int Id;
		public DateTime DueUtc;
		public string Title;
		public string Message;
		public string BigIcon;
	}

	static readonly SortedDictionary<int, Scheduled> sScheduled = new SortedDictionary<int, Scheduled>();

	/// The notifications waiting, by id.
	public static IEnumerable<Scheduled> Pending { get { return sScheduled.Values; } }

	/// Schedules a notification delay seconds from now, in place of any under the same id.
	public static void SendNotification(int id, long delay, string title, string message, Color32 bgColor,
		bool sound = true, bool vibrate = true, bool lights = true, string bigIcon = "",
		NotificationExecuteMode executeMode = NotificationExecuteMode.Inexact)
	{
		var notification = new Scheduled { Id = id, DueUtc = DateTime.UtcNow.AddSeconds(delay), Title = title, Message = message, BigIcon = bigIcon };
		sScheduled[id] = notification;
		Console.WriteLine("[LocalNotification] #" + id + " due " + notification.DueUtc.ToString("u") + " (in " + TimeSpan.FromSeconds(delay) + "): " + title + " - " + message);
	}

	public static void CancelNotification(int id)
	{
		if (sScheduled.Remove(id))
		{
			Console.WriteLine("[LocalNotification] #" + id + " cancelled");
		}
	}

	public static void SendDefaultToast(string message)
	{
		Console.WriteLine("[LocalNotification] toast: " + message);
	}

	public static void SendCustomToast(string message)
	{
		Console.WriteLine("[LocalNotification] toast: " + message);
	}
}
