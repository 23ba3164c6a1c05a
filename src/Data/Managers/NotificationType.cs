/// <summary>
/// The kinds of local notification; each is scheduled under its own id (the value), and the come-back
/// reminders under ComeBack + 1 and up, so ComeBack stays last.
/// </summary>
public enum NotificationType
{
	NextLife,
	LivesFull,
	InfLives15Min,
	InfLives30Min,
	InfLives1Hour,
	InfLives2Hour,
	Default,
	ComeBack,
}
