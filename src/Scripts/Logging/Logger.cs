using System;

/// <summary>
/// How important a log line is. The game names these levels in several ways (LogSeverity, LogType,
/// Logger.Level, Logger.Type, Logger.LoggingLevel, Logger.AssertLevel, and plain ints 0-3); each of
/// those names points at a value here.
/// </summary>
public enum LogLevel
{
	Verbose = 0,
	Debug = 0,
	DEBUG = 0,
	Cascade = 0,
	Normal = 1,
	Status = 1,
	Info = 1,
	Notice = 2,
	Warning = 3,
	Error = 4,
	ERROR = 4,
}

/// <summary>
/// What part of the game a log line comes from.
/// </summary>
public static class LogTag
{
	public const string Default = "Default";
	public const string Data = "Data";
	public const string Dialogs = "Dialogs";
	public const string Episodes = "Episodes";
	public const string Init = "Init";
	public const string Server = "Server";
	public const string Store = "Store";
	public const string AssetBundles = "AssetBundles";
	public const string AutoPlayer = "AutoPlayer";
	public const string FileLoading = "FileLoading";
	public const string Interactions = "Interactions";
	public const string Notifications = "Notifications";
	public const string Social = "Social";
}

public static class LogSeverity
{
	public const LogLevel Detail = LogLevel.Verbose;
	public const LogLevel Normal = LogLevel.Normal;
	public const LogLevel Warning = LogLevel.Warning;
	public const LogLevel Error = LogLevel.Error;
}

public static class LogType
{
	public const LogLevel Debug = LogLevel.Debug;
	public const LogLevel Log = LogLevel.Normal;
	public const LogLevel Warning = LogLevel.Warning;
	public const LogLevel Assert = LogLevel.Error;
	public const LogLevel Error = LogLevel.Error;
}

/// <summary>
/// The game's log: lines at or above the level, from the tag (or every tag, for Default), that
/// Initialize set go to the console.
/// </summary>
public static class Logger
{
	public static class Level
	{
		public const LogLevel DEBUG = LogLevel.Debug;
		public const LogLevel INFO = LogLevel.Info;
		public const LogLevel RELEASE = LogLevel.Notice;
		public const LogLevel WARN = LogLevel.Warning;
		public const LogLevel WARNING = LogLevel.Warning;
		public const LogLevel ERROR = LogLevel.Error;
	}

	public static class Type
	{
		public const LogLevel Verbose = LogLevel.Verbose;
		public const LogLevel Debug = LogLevel.Debug;
		public const LogLevel Error = LogLevel.Error;
	}

	public static class LoggingLevel
	{
		public const LogLevel Verbose = LogLevel.Verbose;
		public const LogLevel Debug = LogLevel.Debug;
		public const LogLevel Info = LogLevel.Info;
		public const LogLevel Error = LogLevel.Error;
	}

	public static class AssertLevel
	{
		public const LogLevel Warning = LogLevel.Warning;
		public const LogLevel Critical = LogLevel.Error;
	}

	static readonly string[] sLevelNames = { "VERBOSE", "INFO", "NOTICE", "WARNING", "ERROR" };

	static LogLevel mMinimum = LogLevel.Verbose;
	static string mTag = LogTag.Default;

	public static void Initialize(LogLevel minimum, string tag)
	{
		mMinimum = minimum;
		mTag = tag;
	}

	public static bool IsLogged(LogLevel level, string tag)
	{
		return level >= mMinimum && (mTag == LogTag.Default || tag == mTag);
	}

	public static void Log(object message)
	{
		Log(message, LogLevel.Normal, LogTag.Default);
	}

	public static void Log(object message, string tag)
	{
		Log(message, LogLevel.Normal, tag);
	}

	public static void Log(object message, int level, string tag = LogTag.Default)
	{
		Log(message, (LogLevel)Math.Max(0, Math.Min(level, (int)LogLevel.Error)), tag);
	}

	public static void Log(object message, LogLevel level, string tag = LogTag.Default)
	{
		if (!IsLogged(level, tag))
			return;
		string line = "[" + sLevelNames[(int)level] + "][" + tag + "] " + message;
		if (level >= LogLevel.Warning)
			Console.Error.WriteLine(line);
		else
			Console.WriteLine(line);
	}
}
