using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

/// <summary>
/// Offers each package kind on a per-session count of events until that kind is bought; purchase
/// flags persist in ObscuredPrefs, so a bought kind is never offered again.
/// </summary>
public class InAppPackageData
{
private readonly string KEY_BUY_PACKAGE_TILE = "BuyPackageTile";
private readonly string KEY_BUY_PACKAGE_MUSIC = "BuyPackageMusic";
public static readonly string KEY_BUY_PACKAGE_JEWEL = "BuyPackageJewel";
public Dictionary<int, InAppPackageSheetData> dicPackageSheetData = new Dictionary<int, InAppPackageSheetData>();
private bool alreadyBuyPackageTile;
private bool alreadyBuyPackageMusic;
private bool alreadyBuyPackageJewel;
private int tileUnlockCountAtSession;
private int musicUnlockCountAtSession;
private int watchADCountAtSession;
public void Init()
{
InAppPackageSheet inAppPackageSheet = Resources.Load<InAppPackageSheet>("InAppPackageSheet");
for (int i = 0; i < inAppPackageSheet.dataArray.Length; i++)
{
// Add throws on a duplicate Index, so sheet indices must be unique and Init must run only once.
dicPackageSheetData.Add(inAppPackageSheet.dataArray[i].Index, inAppPackageSheet.dataArray[i]);
}
alreadyBuyPackageTile = ObscuredPrefs.GetBool(KEY_BUY_PACKAGE_TILE, false);
alreadyBuyPackageMusic = ObscuredPrefs.GetBool(KEY_BUY_PACKAGE_MUSIC, false);
alreadyBuyPackageJewel = ObscuredPrefs.GetBool(KEY_BUY_PACKAGE_JEWEL, false);
}
public void OnEventUnlockTile()
{
if (alreadyBuyPackageTile)
{
return;
}
// Pre-increment: the offer fires on the 2nd, 4th, 6th... tile unlock of the session.
if (++tileUnlockCountAtSession % 2 == 0)
{
int num = 0;
for (int i = 0; i < MonoSingleton<TileData>.Inst.tileDatas.dataArray.Length; i++)
{
// Counts tiles with LockType 0 in dicTileSheetData, skipping those whose sheet Locktype is "Free".
if (MonoSingleton<TileData>.Inst.dicTileSheetData[MonoSingleton<TileData>.Inst.tileDatas.dataArray[i].Index].LockType == 0 && MonoSingleton<TileData>.Inst.tileDatas.dataArray[i].Locktype != "Free")
{
num++;
}
}
Debug.Log("Tile Unlock count = " + num);
// 0–6 tiles gives 1, 7–12 gives 2, 13+ gives 3; popup type is 17 + (num2 - 1), so 13 tiles opens
// type 19.
int num2 = 1;
if (num >= 13)
{
num2 = 3;
}
else if (num >= 7)
{
num2 = 2;
}
Debug.LogWarning("TilePackage : " + num2);
// Post-increment: the popup opens only while the static counter is still 0.
if (UIPopupTileCollection.PackagePopupOpendCount++ == 0)
{
MonoSingleton<PopupManager>.Inst.Open((PopupType)(17 + (num2 - 1)));
}
}
}
public bool OnEventUnlockMusic(System.Action closeEvent)
{
if (alreadyBuyPackageMusic)
{
return false;
}
if (++musicUnlockCountAtSession % 2 == 0)
{
int num = 0;
for (int i = 0; i < MonoSingleton<SongData>.Inst.SongDatas.dataArray.Length; i++)
{
// Counts songs flagged Locked == 1 in the sheet that are no longer locked.
if (MonoSingleton<SongData>.Inst.SongDatas.dataArray[i].Locked == 1 && !MonoSingleton<SongData>.Inst.dicMusic[MonoSingleton<SongData>.Inst.SongDatas.dataArray[i].Index].IsLocked)
{
num++;
}
}
Debug.Log("Music Unlock count = " + num);
// 0–10 songs gives 4, 11–20 gives 5, 21+ gives 6, i.e. popup types 20 to 22.
int num2 = 4;
if (num >= 21)
{
num2 = 6;
}
else if (num >= 11)
{
num2 = 5;
}
Debug.LogWarning("TilePackage : " + num2);
// Returns true only when the popup opened; closeEvent then runs on close, so the caller must not
// run it again.
UIPopupSpecialPackSong uIPopupSpecialPackSong = MonoSingleton<PopupManager>.Inst.Open((PopupType)(17 + (num2 - 1))) as UIPopupSpecialPackSong;
uIPopupSpecialPackSong.actionCloseEvent = closeEvent;
return true;
}
return false;
}
public void OnEventRewardJewelByWatchAD()
{
// Short-circuit: once the jewel package is bought the counter stops advancing; otherwise every 3rd
// ad opens the offer.
if (!alreadyBuyPackageJewel && ++watchADCountAtSession % 3 == 0)
{
// 7 maps to popup type 23.
int num = 7;
Debug.LogWarning("JewelPackage : " + num);
MonoSingleton<PopupManager>.Inst.Open((PopupType)(17 + (num - 1)));
}
}
public void BuySuccessPackage(int index)
{
// An unknown index throws KeyNotFoundException; an unknown category returns without setting any
// flag.
string category = dicPackageSheetData[index].Category;
if (category == null)
{
return;
}
int i;
int num;
switch (category)
{
default:
{
return;
}
case "tile":
for (i = 0; i < dicPackageSheetData[index].Rewardlist.Length; i++)
{
int rewardIndex = dicPackageSheetData[index].Rewardlist[i];
MonoSingleton<AppEventManager>.Inst.SendAppEventTileUnlocked("Package", 0, MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("CAT_NAME_" + rewardIndex), rewardIndex);
MonoSingleton<TileData>.Inst.SetUnlock(rewardIndex);
}
if (dicPackageSheetData[index].Jewel > 0)
{
MonoSingleton<PlayerDataManager>.Inst.IncreaseJewel(dicPackageSheetData[index].Jewel, AppEventManager.EarnedBy.Tile_Package);
}
alreadyBuyPackageTile = true;
ObscuredPrefs.SetBool(KEY_BUY_PACKAGE_TILE, true);
break;
case "music":
{
for (num = 0; num < dicPackageSheetData[index].Rewardlist.Length; num++)
{
int num2 = dicPackageSheetData[index].Rewardlist[num];
PlayerPrefsX.SetInt(MonoSingleton<AppEventManager>.Inst.KEY_UNLOCKED_SONGS_COUNT, ++AppEventManager.m_TempBox.UnlockedSongsCount);
MonoSingleton<AppEventManager>.Inst.SendAppEventSongUnlocked("Package", 0, MonoSingleton<SongData>.Inst.dicMusic[num2].musicTitle, num2, "Lobby");
MonoSingleton<SongData>.Inst.SetLock(num2, false);
}
if (dicPackageSheetData[index].Jewel > 0)
{
MonoSingleton<PlayerDataManager>.Inst.IncreaseJewel(dicPackageSheetData[index].Jewel, AppEventManager.EarnedBy.Music_Package);
}
// Open song lists are refreshed so the newly unlocked songs show.
UIListMusic[] array = Object.FindObjectsOfType<UIListMusic>();
if (array != null)
{
for (int j = 0; j < array.Length; j++)
{
array[j].Refresh();
}
}
UIListMusic.likeMusicDirtyChanged = true;
alreadyBuyPackageMusic = true;
ObscuredPrefs.SetBool(KEY_BUY_PACKAGE_MUSIC, true);
break;
}
case "jewel":
alreadyBuyPackageJewel = true;
ObscuredPrefs.SetBool(KEY_BUY_PACKAGE_JEWEL, true);
// Unlike the other kinds, Jewel is granted here without a > 0 check.
MonoSingleton<PlayerDataManager>.Inst.IncreaseJewel(dicPackageSheetData[index].Jewel, AppEventManager.EarnedBy.Jewel_Package);
break;
}
}
}
