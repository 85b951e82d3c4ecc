/*
 * Stores rows of thirteen strings in a ScriptableObject asset: a key column plus twelve text
 * columns, each with a plain get/set property. No lookup by key is done here.
 */
using System;
using UnityEngine;

[Serializable]
public class LangSheet : ScriptableObject {
	public LangSheetData[] dataArray;
	[HideInInspector][SerializeField]
	public string SheetName = string.Empty;
	[HideInInspector][SerializeField]
	public string WorksheetName = string.Empty;

	/// <summary>
	/// An empty array replaces null, so a sheet with no rows still has a zero-length dataArray.
	/// </summary>
	void OnEnable()
	{
		if(dataArray == null)
		{
			dataArray = new LangSheetData[0];
		}
	}
}

[Serializable]
public class LangSheetData {
	[SerializeField]
	private string key;
	[SerializeField]
	private string en;
	[SerializeField]
	private string kr;
	[SerializeField]
	private string jp;
	[SerializeField]
	private string vn;
	/// <summary>
	/// Exposed as Id, this is one of the text columns and is separate from the Key column above.
	/// </summary>
	[SerializeField]
	private string id;
	[SerializeField]
	private string pt;
	[SerializeField]
	private string es;
	[SerializeField]
	private string th;
	[SerializeField]
	private string tr;
	[SerializeField]
	private string zhcn;
	[SerializeField]
	private string zhtw;
	[SerializeField]
	private string ru;

	/// <summary>
	/// Every setter stores the value as given, so null or empty strings are kept unchanged.
	/// </summary>
	public string Key {
		get { return key; }
		set { key = value; }
	}
	public string En {
		get { return en; }
		set { en = value; }
	}
	public string Kr {
		get { return kr; }
		set { kr = value; }
	}
	public string Jp {
		get { return jp; }
		set { jp = value; }
	}
	public string Vn {
		get { return vn; }
		set { vn = value; }
	}
	public string Id {
		get { return id; }
		set { id = value; }
	}
	public string Pt {
		get { return pt; }
		set { pt = value; }
	}
	public string Es {
		get { return es; }
		set { es = value; }
	}
	public string Th {
		get { return th; }
		set { th = value; }
	}
	public string Tr {
		get { return tr; }
		set { tr = value; }
	}
	public string Zhcn {
		get { return zhcn; }
		set { zhcn = value; }
	}
	public string Zhtw {
		get { return zhtw; }
		set { zhtw = value; }
	}
	public string Ru {
		get { return ru; }
		set { ru = value; }
	}

}
