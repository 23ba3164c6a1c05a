namespace SolneVo
{
	/// Called when DownloadUtil has finished (or given up on) a data file download.
	public delegate void DownloadRequestCallback(bool success, DataType type);
}
