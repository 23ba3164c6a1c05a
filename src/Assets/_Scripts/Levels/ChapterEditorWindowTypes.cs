/// <summary>
/// What the chapter editor's info window ("EditChapterInfoDialog") edits: a chapter's name, map,
/// environment and ring colour; the play count the autoplayer gives each level of its batch; or a
/// new event (episode) level pack.
/// </summary>
public enum ChapterEditorWindowTypes
{
	ChapterInfo,
	AutoPlayCounts,
	EpisodePack,
}
