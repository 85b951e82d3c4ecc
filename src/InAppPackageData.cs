/*
 * Decides when to offer one-time special packs and grants their rewards once bought. Init loads
 * the pack sheet into dicPackageSheetData by Index and reads three purchase flags from
 * ObscuredPrefs, so it must run before BuySuccessPackage looks packs up. Unlock and ad-watch
 * events are counted per session and, every second unlock or third reward video, open a pack popup
 * whose tier grows with how much the player already owns. A purchase sets its flag in memory and
 * in prefs, which stops that offer from showing again.
 */
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class InAppPackageData
{
private readonly string KEY_BUY_PACKAGE_TILE = "BuyPackageTile";
private readonly string KEY_BUY_PACKAGE_MUSIC = "BuyPackageMusic";
public static readonly string KEY_BUY_PACKAGE_JEWEL = "BuyPackageJewel";
public Dictionary<int, InAppPackageSheetData> dicPackageSheetData = new Dictionary<int, InAppPackageSheetData>();
private bool alreadyBuyPackageTile;
private bool alreadyBuyPackageMusic;
private bool alreadyBuyPackageJewel;
/// <summary>
/// These counters start at zero for each instance and are never saved, so the every-second and
/// every-third cadence restarts each session.
/// </summary>
private int tileUnlockCountAtSession;
private int musicUnlockCountAtSession;
private int watchADCountAtSession;
public void Init()
{
InAppPackageSheet inAppPackageSheet = Resources.Load<InAppPackageSheet>("InAppPackageSheet");
for (int i = 0; i < inAppPackageSheet.dataArray.Length; i++)
{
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
// The pre-increment means the first unlock gives 1 and is skipped; the check passes on the 2nd,
// 4th, 6th unlock, and so on.
if (++tileUnlockCountAtSession % 2 == 0)
{
int unlockedTileCount = 0;
for (int i = 0; i < MonoSingleton<TileData>.Inst.tileDatas.dataArray.Length; i++)
{
// A tile counts when its LockType is 0 and its sheet Locktype is not "Free", so tiles that start
// free do not raise the tier.
if (MonoSingleton<TileData>.Inst.dicTileSheetData[MonoSingleton<TileData>.Inst.tileDatas.dataArray[i].Index].LockType == 0 && MonoSingleton<TileData>.Inst.tileDatas.dataArray[i].Locktype != "Free")
{
unlockedTileCount++;
}
}
Debug.Log("Tile Unlock count = " + unlockedTileCount);
// 0–6 tiles gives 1, 7–12 gives 2, 13+ gives 3; the popup is PopupSpecialPack_1 + (packageIndex - 1),
// so 13 tiles opens PopupSpecialPack_3.
int packageIndex = 1;
if (unlockedTileCount >= 13)
{
packageIndex = 3;
}
else if (unlockedTileCount >= 7)
{
packageIndex = 2;
}
Debug.LogWarning("TilePackage : " + packageIndex);
// The post-increment on this shared static lets the popup open only while it is still zero; later
// qualifying unlocks still bump it but open nothing.
if (UIPopupTileCollection.PackagePopupOpendCount++ == 0)
{
MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupSpecialPack_1 + (packageIndex - 1));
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
int unlockedSongCount = 0;
for (int i = 0; i < MonoSingleton<SongData>.Inst.SongDatas.dataArray.Length; i++)
{
// Counts songs that start locked in the sheet (Locked == 1) but are now unlocked in dicMusic.
if (MonoSingleton<SongData>.Inst.SongDatas.dataArray[i].Locked == 1 && !MonoSingleton<SongData>.Inst.dicMusic[MonoSingleton<SongData>.Inst.SongDatas.dataArray[i].Index].IsLocked)
{
unlockedSongCount++;
}
}
Debug.Log("Music Unlock count = " + unlockedSongCount);
// Offset from PopupSpecialPack_1: 0–10 songs gives 4, 11–20 gives 5, and 21 or more gives 6, so 15
// unlocked songs opens PopupSpecialPack_5.
int packageIndex = 4;
if (unlockedSongCount >= 21)
{
packageIndex = 6;
}
else if (unlockedSongCount >= 11)
{
packageIndex = 5;
}
Debug.LogWarning("TilePackage : " + packageIndex);
UIPopupSpecialPackSong popupSpecialPackSong = MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupSpecialPack_1 + (packageIndex - 1)) as UIPopupSpecialPackSong;
// The caller's close callback moves to the popup; a false return means no popup took it, and
// ItemListMusic then starts the song itself.
popupSpecialPackSong.actionCloseEvent = closeEvent;
return true;
}
return false;
}
public void OnEventRewardJewelByWatchAD()
{
// The && short-circuits, so the counter only advances while the jewel pack is unbought; the 3rd,
// 6th and 9th ad open the offer.
if (!alreadyBuyPackageJewel && ++watchADCountAtSession % 3 == 0)
{
// 7 maps to popup type PopupSpecialPack_7.
int packageIndex = 7;
Debug.LogWarning("JewelPackage : " + packageIndex);
MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupSpecialPack_1 + (packageIndex - 1));
}
}
public void BuySuccessPackage(int index)
{
// An index missing from the sheet throws KeyNotFoundException; a category other than tile, music
// or jewel returns without granting anything.
string category = dicPackageSheetData[index].Category;
if (category == null)
{
return;
}
switch (category)
{
default:
{
return;
}
case "tile":
for (int i = 0; i < dicPackageSheetData[index].Rewardlist.Length; i++)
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
for (int i = 0; i < dicPackageSheetData[index].Rewardlist.Length; i++)
{
int rewardIndex = dicPackageSheetData[index].Rewardlist[i];
PlayerPrefsX.SetInt(MonoSingleton<AppEventManager>.Inst.KEY_UNLOCKED_SONGS_COUNT, ++AppEventManager.m_TempBox.UnlockedSongsCount);
MonoSingleton<AppEventManager>.Inst.SendAppEventSongUnlocked("Package", 0, MonoSingleton<SongData>.Inst.dicMusic[rewardIndex].musicTitle, rewardIndex, "Lobby");
MonoSingleton<SongData>.Inst.SetLock(rewardIndex, false);
}
if (dicPackageSheetData[index].Jewel > 0)
{
MonoSingleton<PlayerDataManager>.Inst.IncreaseJewel(dicPackageSheetData[index].Jewel, AppEventManager.EarnedBy.Music_Package);
}
// Music lists that are open are refreshed so the newly unlocked songs show at once.
UIListMusic[] listMusics = Object.FindObjectsOfType<UIListMusic>();
if (listMusics != null)
{
for (int j = 0; j < listMusics.Length; j++)
{
listMusics[j].Refresh();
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
MonoSingleton<PlayerDataManager>.Inst.IncreaseJewel(dicPackageSheetData[index].Jewel, AppEventManager.EarnedBy.Jewel_Package);
break;
}
}
}
