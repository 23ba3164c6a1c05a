/// Called when Downloader has finished (or given up on) a download: the raw bytes on success.
public delegate void DownloaderCallback(bool success, byte[] data);
