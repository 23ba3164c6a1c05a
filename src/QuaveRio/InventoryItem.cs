/// <summary>
/// Keeps a count for one item ID with an optional cap, where a MaxCount of zero or less means no
/// limit; Add clamps to the cap, and Remove stops at zero.
/// </summary>
public class InventoryItem
{
	public RCRID ID;
	public int Count;
	public int MaxCount;
	
	public InventoryItem(RCRID id, int qty, int max = 0)
	{
		ID = id;
		Count = qty;
		MaxCount = max;
	}
	
	public bool IsFull
	{
		get { return ((MaxCount > 0) && (MaxCount <= Count)); }
	}
	
	public void Add(int qty)
	{
		Count += qty;
		
		if(MaxCount > 0 && Count > MaxCount)
		{
			Count = MaxCount;
		}
	}
	
	public void Remove(int qty)
	{
		if(qty > Count)
		{
			Count = 0;
		}
		else
		{
			Count -= qty;
		}
	}
    
	public override string ToString ()
	{
		return  (" ID: " + ID.ToString()
		         + " Count: " + Count);			
	}
}
