/// <summary>
/// Called when a server request ends, with whether it succeeded.
/// </summary>
public delegate void ServerRequestCallback(bool success);
