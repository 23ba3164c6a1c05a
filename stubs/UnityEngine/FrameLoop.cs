// Stand-in of the Unity engine: the player loop. Awake/OnEnable/Start/Update/LateUpdate/OnDisable/
// OnDestroy in Unity's order, coroutines, Time and Destroy at the end of the frame. FrameLoop is the
// piece a host or a test drives: Step one frame, Run for a time, or RunUntil a condition.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Collections.Concurrent;

namespace UnityEngine
{
	public static class FrameLoop
	{
		/// The frame time used by Run and RunUntil.
		public const float kFrameTime = 1f / 60f;

		static readonly List<Coroutine> sCoroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> sDestroyQueue = new List<KeyValuePair<Object, float>>();

		static readonly MainThreadContext sContext = new MainThreadContext();

		/// Runs one frame of dt seconds. As in Unity, work posted to the main thread's
		/// synchronization context (async completions, WebClient events) runs at the frame's start.
		public static void Step(float dt)
		{
			if (SynchronizationContext.Current != sContext)
				SynchronizationContext.SetSynchronizationContext(sContext);
			Time.Advance(dt);
			sContext.Pump();
			StartNew();
			// Each frame sends only Update and LateUpdate, with no FixedUpdate pass, unlike Unity,
			// which sends FixedUpdate at fixed time steps before Update.
			foreach (Component c in LiveBehaviours())
				if (c.mStarted && ((Behaviour)c).isActiveAndEnabled)
					Messages.Send(c, "Update");
			foreach (Coroutine co in sCoroutines.ToArray())
				co.Step();
			sCoroutines.RemoveAll(co => co.mDone);
			// As in Unity, what was made during Update starts before LateUpdate, so the frame shows it started.
			StartNew();
			foreach (Component c in LiveBehaviours())
				if (c.mStarted && ((Behaviour)c).isActiveAndEnabled)
					Messages.Send(c, "LateUpdate");
			foreach (var pair in sDestroyQueue.ToArray())
				if (pair.Value <= Time.time)
				{
					sDestroyQueue.Remove(pair);
					DestroyNow(pair.Key);
				}
		}

		static void StartNew()
		{
			foreach (Component c in LiveBehaviours())
				if (!c.mStarted && c.mEnableCalled && ((Behaviour)c).isActiveAndEnabled)
				{
					c.mStarted = true;
					Messages.Send(c, "Start");
				}
		}

		/// Runs frames for the given game time.
		public static void Run(float seconds)
		{
			for (float t = 0f; t < seconds; t += kFrameTime)
				Step(kFrameTime);
		}

		/// Runs frames until the condition holds; false if it did not within the time.
		public static bool RunUntil(Func<bool> condition, float seconds)
		{
			for (float t = 0f; t < seconds; t += kFrameTime)
			{
				if (condition())
					return true;
				Step(kFrameTime);
			}
			return condition();
		}

		/// Sends OnApplicationPause to every live behaviour, as a device does on leaving or resuming the app.
		public static void Pause(bool paused)
		{
			foreach (Component c in LiveBehaviours())
				Messages.Send(c, "OnApplicationPause", paused);
		}

		/// Destroys every scene object, clears time and the touches: a fresh start for the next run.
		public static void Reset()
		{
			foreach (GameObject go in GameObject.sSceneObjects.ToArray())
				if (go.transform.parent == null)
					DestroyNow(go);
			GameObject.sSceneObjects.Clear();
			sCoroutines.Clear();
			sDestroyQueue.Clear();
			Time.Reset();
			TouchScreen.Release();
		}

		static List<Component> LiveBehaviours()
		{
			var list = new List<Component>();
			foreach (GameObject go in GameObject.sSceneObjects.ToArray())
				if (!go.mDestroyed && go.activeInHierarchy)
					foreach (Component c in go.mComponents.ToArray())
						if (c is MonoBehaviour && !c.mDestroyed)
							list.Add(c);
			return list;
		}

		/// Brings the components of a hierarchy in line with its activation (Awake, OnEnable, OnDisable).
		internal static void Activate(GameObject root)
		{
			foreach (GameObject go in root.SelfAndDescendants().ToArray())
				foreach (Component c in go.mComponents.ToArray())
					Sync(c);
		}

		internal static void Deactivate(GameObject root)
		{
			root.mActiveSelf = false;
			Activate(root);
			root.mActiveSelf = true;
		}

		internal static void Wake(Component c) { Sync(c); }

		internal static void Sync(Component c)
		{
			GameObject go = c.mGameObject;
			if (c.mDestroyed || go == null || go.mIsAsset)
				return;
			bool active = go.activeInHierarchy;
			if (active && !c.mAwoken)
			{
				c.mAwoken = true;
				Messages.Send(c, "Awake");
				active = go.activeInHierarchy && !c.mDestroyed;
			}
			bool enabled = active && (!(c is Behaviour b) || b.mEnabled);
			if (enabled && !c.mEnableCalled)
			{
				c.mEnableCalled = true;
				Messages.Send(c, "OnEnable");
			}
			else if (!enabled && c.mEnableCalled)
			{
				c.mEnableCalled = false;
				Messages.Send(c, "OnDisable");
				if (!active)
					StopAllCoroutines(c);
			}
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			sDestroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.mDestroyed)
				return;
			if (obj is GameObject go)
			{
				foreach (GameObject g in go.SelfAndDescendants().ToArray())
					foreach (Component c in g.mComponents.ToArray())
						DestroyComponent(c);
				go.transform.mParent?.mChildren.Remove(go.transform);
				foreach (GameObject g in go.SelfAndDescendants().ToArray())
				{
					g.mDestroyed = true;
					GameObject.sSceneObjects.Remove(g);
				}
			}
			else if (obj is Component comp)
			{
				if (comp is Transform)
					throw new InvalidOperationException("Destroying the transform component is not permitted.");
				DestroyComponent(comp);
				comp.mGameObject.mComponents.Remove(comp);
			}
			else
				obj.mDestroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c.mDestroyed)
				return;
			if (c.mEnableCalled)
			{
				c.mEnableCalled = false;
				Messages.Send(c, "OnDisable");
			}
			if (c.mAwoken)
				Messages.Send(c, "OnDestroy");
			StopAllCoroutines(c);
			c.mDestroyed = true;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var co = new Coroutine(owner, routine);
			sCoroutines.Add(co);
			co.Step();
			return co;
		}

		internal static void StopCoroutine(Coroutine co)
		{
			if (co != null)
				co.mDone = true;
		}

		internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			foreach (Coroutine co in sCoroutines)
				if (co.mOwner == owner && co.mRoutine == routine)
					co.mDone = true;
		}

		internal static void StopAllCoroutines(Component owner)
		{
			foreach (Coroutine co in sCoroutines)
				if (co.mOwner == owner)
					co.mDone = true;
		}
	}

	/// The main thread's synchronization context: posted work waits for the next frame.
	sealed class MainThreadContext : SynchronizationContext
	{
		readonly ConcurrentQueue<KeyValuePair<SendOrPostCallback, object>> mQueue = new ConcurrentQueue<KeyValuePair<SendOrPostCallback, object>>();

		public override void Post(SendOrPostCallback d, object state)
		{
			mQueue.Enqueue(new KeyValuePair<SendOrPostCallback, object>(d, state));
		}

		internal void Pump()
		{
			int count = mQueue.Count;
			for (int i = 0; i < count && mQueue.TryDequeue(out var work); i++)
			{
				try
				{
					work.Key(work.Value);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}
	}

	/// Calls Unity's messages (Awake, Start, Update …) by name, whatever their access.
	static class Messages
	{
		static readonly Dictionary<Tuple<Type, string>, MethodInfo> sCache = new Dictionary<Tuple<Type, string>, MethodInfo>();

		internal static MethodInfo Find(Type type, string name)
		{
			var key = Tuple.Create(type, name);
			if (sCache.TryGetValue(key, out MethodInfo m))
				return m;
			for (Type t = type; t != null && m == null; t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(x => x.Name == name && !x.IsGenericMethodDefinition)
					.OrderBy(x => x.GetParameters().Length).FirstOrDefault();
			sCache[key] = m;
			return m;
		}

		internal static object Invoke(Component target, string name, params object[] args)
		{
			MethodInfo m = Find(target.GetType(), name);
			if (m == null)
				return null;
			object[] call = m.GetParameters().Length == args.Length ? args : (args.Length > 0 ? args.Take(m.GetParameters().Length).ToArray() : new object[m.GetParameters().Length]);
			try
			{
				return m.Invoke(target, call);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		/// A message of the player loop: a Start that is a coroutine is started as one.
		internal static void Send(Component target, string name, params object[] args)
		{
			if (!(target is MonoBehaviour) || Find(target.GetType(), name) == null)
				return;
			object result = Invoke(target, name, args);
			if (result is IEnumerator routine && target is MonoBehaviour mb && mb.gameObject.activeInHierarchy)
				mb.StartCoroutine(routine);
		}
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly Component mOwner;
		internal readonly IEnumerator mRoutine;
		readonly Stack<IEnumerator> mStack = new Stack<IEnumerator>();
		object mWaitingOn;
		int mYieldFrame;
		internal bool mDone;

		internal Coroutine(Component owner, IEnumerator routine)
		{
			mOwner = owner;
			mRoutine = routine;
			mStack.Push(routine);
		}

		bool Waiting()
		{
			switch (mWaitingOn)
			{
				case null:
					return mYieldFrame == Time.frameCount;
				case WaitForSeconds w:
					return Time.time < w.mUntil;
				case WaitForSecondsRealtime w:
					return Time.realtimeSinceStartup < w.mUntil;
				case Coroutine c:
					return !c.mDone;
				case CustomYieldInstruction c:
					return c.keepWaiting;
				case WWW w:
					return !w.isDone;
				case AsyncOperation a:
					return !a.isDone;
				default:
					return false;
			}
		}

		internal void Step()
		{
			if (mDone)
				return;
			if (mOwner.mDestroyed || !mOwner.gameObject.activeInHierarchy)
			{
				mDone = true;
				return;
			}
			if (Waiting())
				return;
			while (mStack.Count > 0)
			{
				IEnumerator top = mStack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					mDone = true;
					return;
				}
				if (mDone)
					return;
				if (!more)
				{
					mStack.Pop();
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator nested)
				{
					mStack.Push(nested);
					continue;
				}
				if (current is WaitForSeconds ws)
					ws.mUntil = Time.time + ws.mSeconds;
				if (current is WaitForSecondsRealtime wr)
					wr.mUntil = Time.realtimeSinceStartup + wr.mSeconds;
				mWaitingOn = current;
				mYieldFrame = Time.frameCount;
				// WaitForEndOfFrame and WaitForFixedUpdate both hold the coroutine until the next
				// frame's coroutine pass after Update, unlike Unity, which resumes them at the end
				// of the current frame and after the next FixedUpdate.
				if (!Waiting() && !(current == null || current is WaitForEndOfFrame || current is WaitForFixedUpdate))
					continue;
				return;
			}
			mDone = true;
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float mSeconds;
		internal float mUntil;

		public WaitForSeconds(float seconds) { mSeconds = seconds; }
	}

	public class WaitForSecondsRealtime : YieldInstruction
	{
		internal readonly float mSeconds;
		internal float mUntil;

		public WaitForSecondsRealtime(float seconds) { mSeconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}

	public static class Time
	{
		static readonly System.Diagnostics.Stopwatch sClock = System.Diagnostics.Stopwatch.StartNew();

		public static float timeScale = 1f;
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		/// <summary>
		/// In this stub timeSinceLevelLoad is the same as time, unlike Unity, which counts from the
		/// last scene load.
		/// </summary>
		public static float timeSinceLevelLoad { get { return time; } }
		/// <summary>
		/// This clock counts from the class's first use, not from the application's start as in
		/// Unity.
		/// </summary>
		public static float realtimeSinceStartup { get { return (float)sClock.Elapsed.TotalSeconds; } }
		public static int frameCount { get; private set; }

		internal static void Advance(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt;
			unscaledTime += dt;
			// deltaTime is dt times timeScale with no cap, unlike Unity, which limits it to
			// Time.maximumDeltaTime; Step(1f) here gives a deltaTime of 1 at timeScale 1.
			deltaTime = dt * timeScale;
			time += deltaTime;
		}

		internal static void Reset()
		{
			time = deltaTime = unscaledTime = unscaledDeltaTime = 0f;
			timeScale = 1f;
		}
	}
}
