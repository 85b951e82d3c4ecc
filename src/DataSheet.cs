/*
 * Stores rows of serialized key and variable string pairs in a ScriptableObject asset.
 */
using System;
using UnityEngine;

[Serializable]
public class DataSheet : ScriptableObject {
	public DataSheetData[] dataArray;
	[HideInInspector][SerializeField]
	public string SheetName = string.Empty;
	[HideInInspector][SerializeField]
	public string WorksheetName = string.Empty;

	/// <summary>
	/// Turns a null array into an empty one, so Length and loops work without a null check.
	/// </summary>
	void OnEnable()
	{
		if(dataArray == null)
		{
			dataArray = new DataSheetData[0];
		}
	}
}

[Serializable]
public class DataSheetData {
	[SerializeField]
	private string key;
	[SerializeField]
	private string variable;

	public string Key {
		get { return key; }
		set { key = value; }
	}
	public string Variable {
		get { return variable; }
		set { variable = value; }
	}

}
