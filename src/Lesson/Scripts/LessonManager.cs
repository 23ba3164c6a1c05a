using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The lessons (how-to pages) the game shows over a level. The game asks for a lesson
/// (RequestLesson, e.g. an event's lessons); the next level to begin shows each one asked for
/// and not seen yet, one at a time. A lesson seen is kept in the player's save.
/// </summary>
public class LessonManager
{
	private const string kRecord = "Lessons";

	private static LessonManager mInstance;

	private readonly List<LessonType> mRequested = new List<LessonType>();
	private Lesson mLesson;
	private LessonType mType;
	private Action mOnEnd;

	public static LessonManager Instance
	{
		get
		{
			if (mInstance == null)
				mInstance = new LessonManager();
			return mInstance;
		}
	}

	/// A lesson is on the screen.
	public bool IsActive
	{
		get { return mLesson != null; }
	}

	public void RequestLesson(LessonType type)
	{
		if (!mRequested.Contains(type) && !Seen(type))
			mRequested.Add(type);
	}

	/// Shows the first lesson asked for and not seen; onEnd runs once it is closed. False (and
	/// onEnd not run) when there is none to show.
	public bool ShowNextLesson(Action onEnd)
	{
		mRequested.RemoveAll(Seen);
		if (mLesson != null || mRequested.Count == 0)
			return false;
		mType = mRequested[0];
		mOnEnd = onEnd;
		GameObject go = ResourceManager.Create("Lesson");
		GameObject canvas = SceneManager.Instance.AlertParent;
		if (canvas != null)
			go.transform.SetParent(canvas.transform, false);
		mLesson = go.GetComponent<Lesson>();
		mLesson.Initialize(mType);
		return true;
	}

	/// The lesson's pages: the module "LessonModule_" + type (the plain one when it has none).
	public LessonModule GetModule(LessonType type)
	{
		GameObject prefab = ResourceManager.Instance.GetPrefab("LessonModule_" + type);
		GameObject go = ResourceManager.Create(prefab != null ? "LessonModule_" + type : "LessonModule");
		return go.GetComponent<LessonModule>();
	}

	/// The lesson was closed: it is seen, and leaves the screen.
	public void EndLesson()
	{
		if (mLesson == null)
			return;
		SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord(kRecord).GetSaveLoadField(mType.ToString()).Integer = 1;
		SaveLoadManager.Instance.RequestSave();
		mRequested.Remove(mType);
		Lesson lesson = mLesson;
		Action onEnd = mOnEnd;
		mLesson = null;
		mOnEnd = null;
		lesson.Terminate(onEnd);
	}

	static bool Seen(LessonType type)
	{
		SaveLoadManager.SaveLoadRecord record = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord(kRecord, false);
		return record != null && record.GetSaveLoadField(type.ToString(), false) != null;
	}
}
