/*
 * Stores quest rows of four ints and one string in a ScriptableObject asset, each field behind a
 * plain get/set property.
 */
using System;
using UnityEngine;

[Serializable]
public class QuestSheet : ScriptableObject {
	public QuestSheetData[] dataArray;
	[HideInInspector][SerializeField]
	public string SheetName = string.Empty;
	[HideInInspector][SerializeField]
	public string WorksheetName = string.Empty;

	/// <summary>
	/// A null dataArray becomes an empty array, so a sheet with no rows can still be looped over.
	/// </summary>
	void OnEnable()
	{
		if(dataArray == null)
		{
			dataArray = new QuestSheetData[0];
		}
	}
}

[Serializable]
public class QuestSheetData {
	[SerializeField]
	private int index;
	[SerializeField]
	private int type;
	/// <summary>
	/// Cleartype is held as a string while Type is an int, and nothing here links or converts them.
	/// </summary>
	[SerializeField]
	private string cleartype;
	[SerializeField]
	private int jewel;
	[SerializeField]
	private int param1;

	public int Index {
		get { return index; }
		set { index = value; }
	}
	public int Type {
		get { return type; }
		set { type = value; }
	}
	public string Cleartype {
		get { return cleartype; }
		set { cleartype = value; }
	}
	public int Jewel {
		get { return jewel; }
		set { jewel = value; }
	}
	public int Param1 {
		get { return param1; }
		set { param1 = value; }
	}

}
