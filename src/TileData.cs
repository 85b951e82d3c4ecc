/*
 * Loads the TileSheet asset once at startup and builds a list of TileSheetCustomData entries, plus
 * a dictionary keyed by each row's sheet Index that holds the same objects. Saved lock states and
 * ad counts from PlayerPrefs are then applied on top. SetUnlock and SetUnlockForAdCount take a
 * 1-based list position, change one entry and save the whole array again. OwnedTile looks tiles up
 * by sheet Index.
 */
using System.Collections.Generic;
using UnityEngine;

public class TileSheetCustomData
{
    public int Index;
    public TileData.TileLockType LockType;
    public int Price;
    public int Voice;
    public int Tag;
    public int AdCount;
    public TileSheetCustomData(TileSheetData tileSheetData)
    {
        Index = tileSheetData.Index;
        Price = tileSheetData.Price;
        Voice = tileSheetData.Voice;
        Tag = tileSheetData.Tag;
        AdCount = tileSheetData.Count;
        // Enum.Parse throws if Locktype is not exactly one of the enum's names.
        LockType = (TileData.TileLockType)System.Enum.Parse(typeof(TileData.TileLockType), tileSheetData.Locktype);
    }
}
public class TileData : MonoSingleton<TileData>
{
    public enum TileLockType
    {
        None = -1,
        Free = 0,
        Ad =1,
        Jewel = 2
    }

    public List<Sprite> listLobbyTileSprite;
    public List<Sprite> listSingleTileSprite;
    public List<Sprite> listLongTileSprite;
    [HideInInspector]
    public TileSheet tileDatas;

    private List<TileSheetCustomData> listTileSheetData = new List<TileSheetCustomData>();
    public Dictionary<int, TileSheetCustomData> dicTileSheetData = new Dictionary<int, TileSheetCustomData>();
    private readonly string KEY_LIST_LOCK = "TileLock";
    private readonly string KEY_LIST_AD_COUNT = "TileAdCount";

    public override void Awake()
    {
        tileDatas = Resources.Load<TileSheet>("TileSheet");


        for (int i = 0; i < tileDatas.dataArray.Length; i++)
        {
            listTileSheetData.Add(new TileSheetCustomData(tileDatas.dataArray[i]));
            // The dictionary and the list share each object, so changes through either show in
            // both. A repeated sheet Index makes Dictionary.Add throw.
            dicTileSheetData.Add(tileDatas.dataArray[i].Index, listTileSheetData[i]);
        }

        // The code treats -1 as no saved value for a tile.
        int[] tilelock = PlayerPrefsX.GetIntArray(KEY_LIST_LOCK, -1, tileDatas.dataArray.Length);
        for (int i = 0; i < tilelock.Length; i++)
        {
            if (tilelock[i] == -1)
            {
                // Only a saved Free changes state: it unlocks the skin. Other saved values leave the
                // sheet's lock type.
                tilelock[i] = (int)listTileSheetData[i].LockType;
            }
            else if (tilelock[i] == (int)TileLockType.Free)
            {
                listTileSheetData[i].LockType = TileLockType.Free;
            }
        }

        int[] tileADcount = PlayerPrefsX.GetIntArray(KEY_LIST_AD_COUNT, -1, tileDatas.dataArray.Length);
        for (int i = 0; i < tileADcount.Length; i++)
        {
            if (tileADcount[i] == -1)
            {
                listTileSheetData[i].AdCount = listTileSheetData[i].AdCount;
            }
            else
            {
                listTileSheetData[i].AdCount = tileADcount[i];
            }
        }
    }

    /// <summary>
    /// Saves every tile's current lock type. Only a saved Free has any effect when the data is
    /// loaded again in Awake.
    /// </summary>
    public void SetUnlock(int index)
    {
        listTileSheetData[index - 1].LockType = TileLockType.Free;
        List<int> list = new List<int>();
        for (int i = 0; i < listTileSheetData.Count; i++)
        {
            list.Add((int)listTileSheetData[i].LockType);
        }
        PlayerPrefsX.SetIntArray(KEY_LIST_LOCK, list.ToArray());
    }

    public void SetUnlockForAdCount(int index, int count)
    {
        listTileSheetData[index - 1].AdCount = count;
        List<int> list = new List<int>();
        for (int i = 0; i < listTileSheetData.Count; i++)
        {
            list.Add(listTileSheetData[i].AdCount);
        }
        PlayerPrefsX.SetIntArray(KEY_LIST_AD_COUNT, list.ToArray());
    }

    /// <summary>
    /// Returns the count from the sheet, not the saved ad progress kept in AdCount.
    /// </summary>
    public int GetSheetAdCount(int index)
    {
        return tileDatas.dataArray[index - 1].Count;
    }

    public bool OwnedTile(int index)
    {
        // An Index not in the sheet counts as not owned.
        if (dicTileSheetData.ContainsKey(index) && dicTileSheetData[index].LockType == TileLockType.Free)
        {
            return true;
        }

        return false;
    }

}
