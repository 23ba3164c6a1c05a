/// <summary>
/// How sure a day's login is: Connected (the server confirmed the time) beats Unconnected (device
/// clock only); 0, the default, is no login that day. Stored in two bits of a LoginEvent.
/// </summary>
public enum LoginState
{
	Unconnected = 1,
	Connected = 2,
}
