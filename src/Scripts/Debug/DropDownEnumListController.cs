using UnityEngine;
using UnityEngine.UI;

public class DropDownEnumListController : DropDownListController
{
	#region Public Members
	public string EnumName;
	#endregion

	private void Start()
	{
		Items.Clear();
		string[] l = Utils.GetEnumStringValues(EnumName);
		for (int i = 0; i < l.Length; i++)
		{
			Items.Add(l[i]);
		}
	}
}
