using System;

/// <summary>
/// A Reward, Cost or Requirement: so many of one kind (a store item's costs and rewards, a daily gift).
/// </summary>
[Serializable]
public class RCR
{
	public RCRID ID;
	public int Quantity;

	public RCR()
	{
	}

	public RCR(RCRID id, int quantity)
	{
		ID = id;
		Quantity = quantity;
	}
}
