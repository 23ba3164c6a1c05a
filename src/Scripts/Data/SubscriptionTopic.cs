/// <summary>
/// The push-message topics a device can subscribe to, in pairs (X and NonX). Each is its own bit, so a
/// set of topics packs into one int (the subscriptions in the account's blob).
/// </summary>
[System.Flags]
public enum SubscriptionTopic
{
	Facebook = 1 << 0,
	NonFacebook = 1 << 1,
	QuoteShared = 1 << 2,
	NonQuoteShared = 1 << 3,
	EventPlayer = 1 << 4,
	NonEventPlayer = 1 << 5,
	GameFinished = 1 << 6,
	NonGameFinished = 1 << 7,
	Spender = 1 << 8,
	NonSpender = 1 << 9,
}
