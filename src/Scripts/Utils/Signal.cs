/*
 * Keeps each SigType's listeners as untyped delegates in registration order and dispatches by
 * checking each one's exact delegate type against the Send overload used; a listener of another
 * shape is logged as an error and skipped rather than thrown. Initialize discards every listener.
 */
using System;
using System.Collections.Generic;

public delegate void Callback();
public delegate void Callback<T>(T arg1);
public delegate void Callback<T, U>(T arg1, U arg2);

/// <summary>
/// Game-wide signals: listeners register for a SigType and are called, in the order they were added,
/// by every Send of that type with the arguments their callback takes.
/// </summary>
public static class Signal
{
	static Dictionary<SigType, List<Delegate>> mListeners = new Dictionary<SigType, List<Delegate>>();

	public static bool Initialize()
	{
		mListeners = new Dictionary<SigType, List<Delegate>>();
		return true;
	}

	/// <summary>
	/// With unique, a delegate equal to one already listed (same method and target) is not added
	/// again; otherwise each registration is called once per Send.
	/// </summary>
	public static void AddListener(SigType type, Callback handler, bool unique = false) { Add(type, handler, unique); }
	public static void AddListener<T>(SigType type, Callback<T> handler, bool unique = false) { Add(type, handler, unique); }
	public static void AddListener<T, U>(SigType type, Callback<T, U> handler, bool unique = false) { Add(type, handler, unique); }

	/// <summary>
	/// List.Remove drops only the first equal entry, so a handler added twice needs two removals.
	/// </summary>
	public static void RemoveListener(SigType type, Callback handler) { Remove(type, handler); }
	public static void RemoveListener<T>(SigType type, Callback<T> handler) { Remove(type, handler); }
	public static void RemoveListener<T, U>(SigType type, Callback<T, U> handler) { Remove(type, handler); }

	/// <summary>
	/// Removes a listener whatever arguments it takes.
	/// </summary>
	public static void RemoveListener(SigType type, Delegate handler) { Remove(type, handler); }

	public static void Send(SigType type)
	{
		foreach (Delegate d in Listeners(type))
		{
			if (d is Callback c)
				c();
			else
				Mismatch(type, d);
		}
	}

	public static void Send<T>(SigType type, T arg1)
	{
		foreach (Delegate d in Listeners(type))
		{
			// Callback<T> is not variant, so the types must match exactly: Send(type, 3) infers
			// int, and a Callback<long> listener only gets the mismatch log.
			if (d is Callback<T> c)
				c(arg1);
			else
				Mismatch(type, d);
		}
	}

	public static void Send<T, U>(SigType type, T arg1, U arg2)
	{
		foreach (Delegate d in Listeners(type))
		{
			if (d is Callback<T, U> c)
				c(arg1, arg2);
			else
				Mismatch(type, d);
		}
	}

	static void Add(SigType type, Delegate handler, bool unique)
	{
		if (!mListeners.ContainsKey(type))
			mListeners[type] = new List<Delegate>();
		if (unique && mListeners[type].Contains(handler))
			return;
		mListeners[type].Add(handler);
	}

	static void Remove(SigType type, Delegate handler)
	{
		if (mListeners.ContainsKey(type))
			mListeners[type].Remove(handler);
	}

	static Delegate[] Listeners(SigType type)
	{
		// A copy, so listeners added or removed during a Send affect only later sends.
		return mListeners.ContainsKey(type) ? mListeners[type].ToArray() : new Delegate[0];
	}

	static void Mismatch(SigType type, Delegate d)
	{
		Logger.Log("Signal " + type + " sent with arguments its listener " + d.Method.Name + " does not take", LogLevel.Error, LogTag.Default);
	}
}
