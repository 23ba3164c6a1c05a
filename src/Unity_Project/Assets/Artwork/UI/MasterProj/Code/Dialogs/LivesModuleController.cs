using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// "LivesModule", the map HUD's lives: the lives held and the time to the next one, or the time left
/// of infinite lives; below the most lives there can be, its "+" offers more.
/// </summary>
public class LivesModuleController : DialogModule
{
	public Text LivesCount;
	public Text LivesTimer;

	private void Update()
	{
		if (LifeManager.Instance.HasInfinite)
		{
			LivesCount.text = "\u221e";
			LivesTimer.text = Utils.GetTimeSpanAsString(LifeManager.Instance.InfiniteTime);
			return;
		}
		LivesCount.text = Inventory.Instance.CountOf(RCRID.Life).ToString();
		LivesTimer.text = Inventory.Instance.IsFull(RCRID.Life) ? string.Empty : Utils.GetTimeSpanAsString(LifeManager.Instance.TimeToNextLife);
	}

	public void AddLives()
	{
		if (LifeManager.Instance.HasInfinite || Inventory.Instance.IsFull(RCRID.Life))
			return;
		DialogManager.Instance.Show<MoreLivesController>("MoreLivesDialog", c => c.SetData(null, null, string.Empty));
	}
}
