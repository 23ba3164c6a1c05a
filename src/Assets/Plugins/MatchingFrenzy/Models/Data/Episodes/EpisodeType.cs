/// <summary>
/// How an event (episode) is won: finish its levels (Completion), or play them in one run (Marathon).
/// </summary>
public enum EpisodeType
{
	Completion,
	Marathon
}
