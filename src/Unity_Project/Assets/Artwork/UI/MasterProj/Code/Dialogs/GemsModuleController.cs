using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// "GemsModule", the map HUD's gems: the gems held, and the way to the shop for more.
/// </summary>
public class GemsModuleController : DialogModule
{
	public Text GemCount;

	private void Update()
	{
		GemCount.text = Inventory.Instance.CountOf(RCRID.Gem).ToString();
	}

	public void OpenShop()
	{
		ShopController shop = (ShopController)DialogManager.Instance.Show("ShopDialog");
		shop.SetData(null, null, null, SpendPath.PlainGemStore);
	}
}
