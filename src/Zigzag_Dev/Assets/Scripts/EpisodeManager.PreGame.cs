public partial class EpisodeManager
{
	/// Sets the pre-game dialog up for an event's level: the level in play (a restart) or the one
	/// chosen on the event's map.
	public void SetUpPreGameDialog(PreGameController dialog)
	{
		Level level = Game.Instance.CurrentLevel;
		bool inLevel = level != null && level.Source == LevelSource.Episode;
		dialog.SetUpForEpisode(inLevel ? level.Data : Current.GetLevelDataAtIndex(mPlayIndex), inLevel);
	}
}
