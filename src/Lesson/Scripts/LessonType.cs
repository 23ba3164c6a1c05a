/// <summary>
/// Which lesson (tutorial) to show: picks LessonManager's module and the "LessonIcon_" + name sprite.
/// An event's details list the lessons it needs by these names.
/// </summary>
public enum LessonType
{
	// How to play: matches, and letters that fill in the quote (the plain LessonModule's pages).
	HowToPlay
}
