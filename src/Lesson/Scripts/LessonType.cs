/// <summary>
/// Which lesson (tutorial) to show: picks LessonManager's module and the "LessonIcon_" + name sprite.
/// An event's details list the lessons it needs; no caller names a value yet.
/// </summary>
public enum LessonType
{
}
