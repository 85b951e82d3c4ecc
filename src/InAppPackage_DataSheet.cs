/*
 * Stores rows of index, category, discount, jewel and an int array in a ScriptableObject asset,
 * each behind a plain get/set property.
 */
using System;
using UnityEngine;

[Serializable]
public class InAppPackageSheet : ScriptableObject {
	public InAppPackageSheetData[] dataArray;
	[HideInInspector][SerializeField]
	public string SheetName = string.Empty;
	[HideInInspector][SerializeField]
	public string WorksheetName = string.Empty;

	/// <summary>
	/// Turns a null array into an empty one, so loops need no null check.
	/// </summary>
	void OnEnable()
	{
		if(dataArray == null)
		{
			dataArray = new InAppPackageSheetData[0];
		}
	}
}

[Serializable]
public class InAppPackageSheetData {
	[SerializeField]
	private int index;
	[SerializeField]
	private string category;
	[SerializeField]
	private int discount;
	[SerializeField]
	private int jewel;
	/// <summary>
	/// Starts empty, not null, though the setter can still assign null. The getter returns this
	/// same array, so editing its elements edits the row.
	/// </summary>
	[SerializeField]
	private int[] rewardlist = new int[0];

	public int Index {
		get { return index; }
		set { index = value; }
	}
	public string Category {
		get { return category; }
		set { category = value; }
	}
	public int Discount {
		get { return discount; }
		set { discount = value; }
	}
	public int[] Rewardlist {
		get { return rewardlist; }
		set { rewardlist = value; }
	}
	public int Jewel {
		get { return jewel; }
		set { jewel = value; }
	}

}
