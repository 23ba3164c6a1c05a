/*
 * Fills the dropdown's items with the string values of the enum named by EnumName.
 */
using UnityEngine;
using UnityEngine.UI;

public class DropDownEnumListController : DropDownListController
{
	#region Public Members
	public string EnumName;
	#endregion

	private void Start()
	{
		// Clears the items first, so entries set elsewhere are replaced rather than appended to.
		Items.Clear();
		string[] values = Utils.GetEnumStringValues(EnumName);
		for (int i = 0; i < values.Length; i++)
		{
			Items.Add(values[i]);
		}
	}
}
