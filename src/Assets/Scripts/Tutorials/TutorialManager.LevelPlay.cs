/// <summary>
/// Tutorials during level play.
/// </summary>
public partial class TutorialManager
{
	/// A tutorial (a lesson) is over the game; the board's buttons wait for it.
	public bool IsActive
	{
		get { return LessonManager.Instance.IsActive; }
	}
}
