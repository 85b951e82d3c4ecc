/*
 * Stores tile rows in a ScriptableObject asset, each with index, price, voice, tag and count ints
 * plus a string lock type, all behind get/set properties.
 */
using System;
using UnityEngine;

[Serializable]
public class TileSheet : ScriptableObject {
	public TileSheetData[] dataArray;
	[HideInInspector][SerializeField]
	public string SheetName = string.Empty;
	[HideInInspector][SerializeField]
	public string WorksheetName = string.Empty;

	/// <summary>
	/// Guarantees a non-null, possibly empty, dataArray once the asset is enabled.
	/// </summary>
	void OnEnable()
	{
		if(dataArray == null)
		{
			dataArray = new TileSheetData[0];
		}
	}
}

[Serializable]
public class TileSheetData {
	[SerializeField]
	private int index;
	/// <summary>
	/// The only string column. Its values are kept exactly as stored, with no parsing here.
	/// </summary>
	[SerializeField]
	private string locktype;
	[SerializeField]
	private int price;
	[SerializeField]
	private int voice;
	[SerializeField]
	private int tag;
	[SerializeField]
	private int count;

	public int Index {
		get { return index; }
		set { index = value; }
	}
	public string Locktype {
		get { return locktype; }
		set { locktype = value; }
	}
	public int Price {
		get { return price; }
		set { price = value; }
	}
	public int Voice {
		get { return voice; }
		set { voice = value; }
	}
	public int Tag {
		get { return tag; }
		set { tag = value; }
	}
	public int Count {
		get { return count; }
		set { count = value; }
	}

}
