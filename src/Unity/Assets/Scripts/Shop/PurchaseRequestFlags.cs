using System;

/// <summary>
/// Where a purchase failure came from, for the error dialog: before anything was asked (PreRequest),
/// from the game server's check (FromRedServer), and whether it will be tried again (WillRetry).
/// </summary>
[Flags]
public enum PurchaseRequestFlags
{
    None = 0,
    PreRequest = 1,
    FromRedServer = 2,
    WillRetry = 4,
}
