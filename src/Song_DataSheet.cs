/*
 * Stores song rows of five int fields in a ScriptableObject asset, each exposed through a get/set
 * property.
 */
using System;
using UnityEngine;

[Serializable]
public class SongSheet : ScriptableObject {
	public SongSheetData[] dataArray;
	[HideInInspector][SerializeField]
	public string SheetName = string.Empty;
	[HideInInspector][SerializeField]
	public string WorksheetName = string.Empty;

	/// <summary>
	/// Swaps a null array for an empty one, so Length is zero rather than a null reference.
	/// </summary>
	void OnEnable()
	{
		if(dataArray == null)
		{
			dataArray = new SongSheetData[0];
		}
	}
}

[Serializable]
public class SongSheetData {
	[SerializeField]
	private int index;
	[SerializeField]
	private int price;
	/// <summary>
	/// Locked is an int, not a bool, and no range is enforced, so any value set is stored as is.
	/// </summary>
	[SerializeField]
	private int locked;
	[SerializeField]
	private int tag;
	[SerializeField]
	private int stepopen;

	public int Index {
		get { return index; }
		set { index = value; }
	}
	public int Price {
		get { return price; }
		set { price = value; }
	}
	public int Locked {
		get { return locked; }
		set { locked = value; }
	}
	public int Tag {
		get { return tag; }
		set { tag = value; }
	}
	public int Stepopen {
		get { return stepopen; }
		set { stepopen = value; }
	}

}
