using System;
using System.Collections.Generic;

/// <summary>
/// The level editor's record (DataType.AmazonUpload, kept on the device): the level packs saved
/// locally by the chapter editor that have not been uploaded to the CDN yet. The chapter editor
/// loads them back as unsaved work when it opens and clears the list once it uploads.
/// </summary>
[Serializable]
public class AmazonUploadData : DataFile
{
	public List<string> DirtyLevelPacks = new List<string>();

	public AmazonUploadData() {}
}
