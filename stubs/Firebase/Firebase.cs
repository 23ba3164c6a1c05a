// Stand-in of Firebase for Unity (Firebase, Firebase.Messaging): the app's dependencies are always
// there; Cloud Messaging records and prints the topics the device subscribes to, and hands a
// registration token (made once per run) to whoever listens for it. No push message arrives here.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Firebase
{
	public enum DependencyStatus
	{
		Available,
		UnavailableOther,
	}

	public static class FirebaseApp
	{
		public static DependencyStatus CheckDependencies()
		{
			return DependencyStatus.Available;
		}

		public static Task<DependencyStatus> FixDependenciesAsync()
		{
			return Task.FromResult(CheckDependencies());
		}
	}
}

namespace Firebase.Messaging
{
	public class FirebaseNotification
	{
		public string Title { get; set; }
		public string Body { get; set; }
	}

	public class FirebaseMessage
	{
		public string From { get; set; } = string.Empty;
		public IDictionary<string, string> Data { get; set; } = new Dictionary<string, string>();
		public FirebaseNotification Notification { get; set; }
	}

	public sealed class MessageReceivedEventArgs : EventArgs
	{
		public FirebaseMessage Message { get; }

		public MessageReceivedEventArgs(FirebaseMessage message) { Message = message; }
	}

	public sealed class TokenReceivedEventArgs : EventArgs
	{
		public string Token { get; }

		public TokenReceivedEventArgs(string token) { Token = token; }
	}

	public static class FirebaseMessaging
	{
		static readonly string sToken = Guid.NewGuid().ToString("N");
		static readonly List<string> sTopics = new List<string>();

		/// The topics subscribed to, in order.
		public static IReadOnlyList<string> Topics { get { return sTopics; } }

		public static event EventHandler<MessageReceivedEventArgs> MessageReceived;

		/// A new listener gets the registration token at once, as after registering with the service.
		public static event EventHandler<TokenReceivedEventArgs> TokenReceived
		{
			add
			{
				sTokenReceived += value;
				if (value != null) { value(null, new TokenReceivedEventArgs(sToken)); }
			}
			remove { sTokenReceived -= value; }
		}

		static EventHandler<TokenReceivedEventArgs> sTokenReceived;

		public static void Subscribe(string topic)
		{
			if (!sTopics.Contains(topic)) { sTopics.Add(topic); }
			Console.WriteLine("[Firebase] subscribed to topic " + topic + " (topics: " + string.Join(", ", sTopics) + ")");
		}

		public static void Unsubscribe(string topic)
		{
			sTopics.Remove(topic);
			Console.WriteLine("[Firebase] unsubscribed from topic " + topic + " (topics: " + string.Join(", ", sTopics) + ")");
		}
	}
}
