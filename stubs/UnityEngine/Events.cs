// Stand-in of the Unity engine: UnityEvent and UnityAction. Listeners added in a prefab (the
// inspector's persistent calls) are copied with the object; those added from code are not.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public class PersistentCall
	{
		public Object target;
		public string methodName;
		// The inspector's argument of the call (an int, float, bool or string), null for none.
		public string argument;
	}

	[Serializable]
	public abstract class UnityEventBase
	{
		public List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

		public int GetPersistentEventCount() { return m_PersistentCalls.Count; }
		public Object GetPersistentTarget(int index) { return m_PersistentCalls[index].target; }
		public string GetPersistentMethodName(int index) { return m_PersistentCalls[index].methodName; }

		/// A call "Method" or "Method(argument)".
		internal void AddPersistentListener(KeyValuePair<Component, string> call)
		{
			int paren = call.Value.IndexOf('(');
			m_PersistentCalls.Add(paren < 0 ? new PersistentCall { target = call.Key, methodName = call.Value }
				: new PersistentCall { target = call.Key, methodName = call.Value.Substring(0, paren), argument = call.Value.Substring(paren + 1).TrimEnd(')') });
		}

		protected void InvokePersistent(object[] args)
		{
			foreach (PersistentCall call in m_PersistentCalls.ToArray())
			{
				// Persistent calls reach only Component targets here, unlike Unity, where they can
				// also target other objects such as a GameObject.
				if (!(call.target is Component c) || call.target == null)
					continue;
				System.Reflection.MethodInfo m = call.argument == null ? null : Messages.Find(c.GetType(), call.methodName);
				if (m != null && m.GetParameters().Length == 1)
					Messages.Invoke(c, call.methodName, Convert.ChangeType(call.argument, m.GetParameters()[0].ParameterType, System.Globalization.CultureInfo.InvariantCulture));
				else
					Messages.Invoke(c, call.methodName, args);
			}
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		[NonSerialized] List<UnityAction> mListeners = new List<UnityAction>();

		List<UnityAction> Listeners { get { return mListeners ?? (mListeners = new List<UnityAction>()); } }

		public void AddListener(UnityAction call) { Listeners.Add(call); }
		public void RemoveListener(UnityAction call) { Listeners.Remove(call); }
		public void RemoveAllListeners() { Listeners.Clear(); }

		public void Invoke()
		{
			InvokePersistent(new object[0]);
			foreach (UnityAction a in Listeners.ToArray())
				a();
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		[NonSerialized] List<UnityAction<T0>> mListeners = new List<UnityAction<T0>>();

		List<UnityAction<T0>> Listeners { get { return mListeners ?? (mListeners = new List<UnityAction<T0>>()); } }

		public void AddListener(UnityAction<T0> call) { Listeners.Add(call); }
		public void RemoveListener(UnityAction<T0> call) { Listeners.Remove(call); }
		public void RemoveAllListeners() { Listeners.Clear(); }

		public void Invoke(T0 arg0)
		{
			InvokePersistent(new object[] { arg0 });
			foreach (UnityAction<T0> a in Listeners.ToArray())
				a(arg0);
		}
	}
}
