/*
 * Shows one entry in a tile-collection list and lets the player select the tile or unlock it.
 * SetData binds the entry to a tile index and reads that tile's sheet data from the TileData
 * singleton to set the badges, sprite, lock overlays and selection frame. A free tile is selected
 * straight away. A locked tile is unlocked by a reward video or by spending jewels, and both
 * routes go through UnlockTile, which logs an event and runs a timed effect coroutine. The popup
 * passed to SetData is called back on selection, so SetData must run before any button handler.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemListTile : MonoBehaviour
{
    /// <summary>
    /// Key into TileData's dicTileSheetData, set by SetData; every handler reads the tile's sheet
    /// entry through it.
    /// </summary>
    private int index;
    public Image ImageTile;
    public GameObject NewBadge;
    public GameObject HotBadge;
    public GameObject PremiumBadge;
    public GameObject ObjButtonAd;
    public GameObject ObjButtonJewel;
    public Text TextJewelPrice;
    public GameObject ObjSelectedFrame;
    public GameObject ObjLockByJewel;
    public GameObject ObjLockByAD;
    public GameObject[] ObjLockIcons;
    public Text TextAdCount;
    public GameObject PrefabUnlockEffect;

    /// <summary>
    /// Owning popup, told when this tile becomes selected or when a locked tile is pressed.
    /// </summary>
    UIPopupTileCollection popupData;


    public int Index
    {
        get
        {
            return index;
        }
    }


    void Start()
    {

    }

    public void SetData(int index, UIPopupTileCollection popupData)
    {
        this.index = index;
        this.popupData = popupData;

        // Tag 1 shows NewBadge, 2 HotBadge and 3 PremiumBadge; any other value hides all three.
        NewBadge.SetActive(((MonoSingleton<TileData>.Inst.dicTileSheetData[index].Tag == 1)));
        HotBadge.SetActive(((MonoSingleton<TileData>.Inst.dicTileSheetData[index].Tag == 2)));
        PremiumBadge.SetActive(((MonoSingleton<TileData>.Inst.dicTileSheetData[index].Tag == 3)));
        // The sprite list is read at index - 1, so tile index 1 uses the first sprite.
        ImageTile.sprite = MonoSingleton<TileData>.Inst.listSingleTileSprite[index - 1];
        ChangeLockType(MonoSingleton<TileData>.Inst.dicTileSheetData[index].LockType);
        // Only ad-locked tiles show the watched-count text and icons; other lock types leave them
        // as they are.
        if (MonoSingleton<TileData>.Inst.dicTileSheetData[index].LockType == TileData.TileLockType.Ad)
        {
            UpdateAdCount(index);
        }

        // The frame is on only when this tile is the player's saved tile.
        ObjSelectedFrame.SetActive(MonoSingleton<PlayerDataManager>.Inst.TileIndex == index);
    }

    private void UpdateAdCount(int index)
    {
        // Shows the current AdCount over the sheet total, so AdCount 2 with a total of 3 reads
        // "2/3".
        TextAdCount.text = string.Format("{0}/{1}", MonoSingleton<TileData>.Inst.dicTileSheetData[index].AdCount, MonoSingleton<TileData>.Inst.GetSheetAdCount(index));
        for (int i = 0; i < ObjLockIcons.Length; i++)
        {
            // Lights the first AdCount icons; with AdCount 2, icons 0 and 1 are on and the rest
            // are off.
            ObjLockIcons[i].SetActive(i < MonoSingleton<TileData>.Inst.dicTileSheetData[index].AdCount);
        }
    }

    public void OnPressAD()
    {
        SoundSFX.Play(SFXIndex.Click);
        // When offline, only the offline popup opens and no video is requested.
        if (MonoSingleton<IRVManager>.Inst.CurrentNetStatus == NetworkReachability.NotReachable)
        {
            MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupNetworkOffline);
        }
        else
        {
            // The unlock runs only from the reward callback, not when the call is made.
            MonoSingleton<AdNetworkManager>.Inst.ShowRewardVideoAd(AppEventManager.AdPlacement.Tile_Unlock, () =>
            {
                UnlockTile(true);
            }, null);
        }
    }

    public void OnPressBuyByJewel()
    {
        SoundSFX.Play(SFXIndex.Click);
        // DecreaseJewel returns whether the price could be paid; the unlock runs only on success.
        if (MonoSingleton<PlayerDataManager>.Inst.DecreaseJewel(MonoSingleton<TileData>.Inst.dicTileSheetData[index].Price, AppEventManager.Category.Unlock_Tile))
        {
            MonoSingleton<UITopMenu>.Inst.ShowDecreaseJewelEffect();
            UnlockTile(false);
        }
        else
        {
            // Records why jewels were needed before opening the shop, so the shop visit is tagged
            // as a tile unlock.
            AppEventManager.m_TempBox.jewelCategory = AppEventManager.NeededJewelsForWhat.Unlock_Tile;
            MonoSingleton<PlayerDataManager>.Inst.OpenJewelShopPopup(true);
        }
    }

    public void OnPressSelectTile()
    {
        PlayTileSound();

        // Selection happens only for a free tile that is not already chosen.
        if (MonoSingleton<TileData>.Inst.dicTileSheetData[index].LockType == TileData.TileLockType.Free && index != MonoSingleton<PlayerDataManager>.Inst.TileIndex)
        {
            SoundSFX.Play(SFXIndex.Click);
            MonoSingleton<AppEventManager>.Inst.SendAppEventTileChanged(MonoSingleton<PlayerDataManager>.Inst.TileIndex, index);
            MonoSingleton<PlayerDataManager>.Inst.SetTileIndex(index);
            SelectedTile(true);
            popupData.OnEventTileSelectedCallBack();
        }
        else
        {
            // Locked tiles and the already-selected free tile both land here, and the popup
            // decides what to show.
            popupData.OnPressSelectLockedTile(index);
        }
    }

    public void SelectedTile(bool selected)
    {
        ObjSelectedFrame.SetActive(selected);
    }

    void PlayTileSound()
    {
        // Voice is an offset from Block1, so Voice 0 plays Block1 and Voice 2 plays the entry two
        // past it.
        SoundSFX.Play(SFXIndex.Block1 + MonoSingleton<TileData>.Inst.dicTileSheetData[index].Voice);
    }

    void UnlockTile(bool isUnlockForAd)
    {
        // An ad unlock reports price 0, a jewel unlock reports the sheet price, and the name comes
        // from the "CAT_NAME_" + index localization key.
        MonoSingleton<AppEventManager>.Inst.SendAppEventTileUnlocked(
            isUnlockForAd ? "AD" : "Jewel",
            isUnlockForAd ? 0 : MonoSingleton<TileData>.Inst.dicTileSheetData[index].Price,
            MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("CAT_NAME_" + index),
            index
          );
        StartCoroutine(waitUnlockEffect(isUnlockForAd));
    }

    /// <summary>
    /// Sets which lock overlay and buy button are visible; any value other than the three handled
    /// leaves them unchanged.
    /// </summary>
    void ChangeLockType(TileData.TileLockType newLockType)
    {
        switch (newLockType)
        {
            case TileData.TileLockType.Free:
                ObjLockByAD.SetActive(false);
                ObjLockByJewel.SetActive(false);
                ObjButtonAd.SetActive(false);
                ObjButtonJewel.SetActive(false);
                break;
            case TileData.TileLockType.Ad:
                ObjLockByJewel.SetActive(false);
                ObjLockByAD.SetActive(true);
                ObjButtonAd.SetActive(true);
                ObjButtonJewel.SetActive(false);
                break;
            case TileData.TileLockType.Jewel:
                ObjLockByAD.SetActive(false);
                ObjLockByJewel.SetActive(true);
                ObjButtonAd.SetActive(false);
                ObjButtonJewel.SetActive(true);
                // The price text is set only for jewel-locked tiles.
                TextJewelPrice.text = MonoSingleton<TileData>.Inst.dicTileSheetData[index].Price.ToString();
                break;
        }
    }

    System.Collections.IEnumerator waitUnlockEffect(bool isAd)
    {
        // Input is off for the whole effect so no other press can act on the tile mid-unlock; it
        // is re-enabled at the end.
        MonoSingleton<UIManager>.Inst.DisableEventSystem();

        GameObject unlockEffect = Instantiate(PrefabUnlockEffect);
        // The destroy delay matches the 0.85-second wait below, so the effect is gone by the time
        // the unlock is applied.
        Destroy(unlockEffect, 0.85f);
        // Passing false keeps local values, so the position below is relative to the lock
        // overlay's parent.
        unlockEffect.transform.SetParent(ObjLockByAD.transform.parent, false);
        unlockEffect.transform.localPosition = new Vector3(-2.7f, -118.7f, 0);
        yield return new WaitForSeconds(0.85f);

        SoundSFX.Play(SFXIndex.UseJewelInLobby);

        bool refresh = false;
        if (isAd)
        {
            // Each watched video lowers AdCount by one. From 3 it drops to 2 and the tile stays
            // locked; from 1 it drops to 0 and the tile unlocks.
            MonoSingleton<TileData>.Inst.dicTileSheetData[index].AdCount--;
            if (MonoSingleton<TileData>.Inst.dicTileSheetData[index].AdCount <= 0)
            {
                refresh = true;
            }

            // Saves the new count before redrawing, so the text and icons show the saved value.
            MonoSingleton<TileData>.Inst.SetUnlockForAdCount(index, MonoSingleton<TileData>.Inst.dicTileSheetData[index].AdCount);
            UpdateAdCount(index);
        }
        else
        {
            // A jewel purchase unlocks in one step.
            refresh = true;
        }

        if (refresh == true)
        {
            // Marks the tile unlocked, makes it the player's tile, clears the lock visuals,
            // notifies the package data and tells the popup about the new selection.
            MonoSingleton<TileData>.Inst.SetUnlock(index);
            MonoSingleton<PlayerDataManager>.Inst.SetTileIndex(index);
            ChangeLockType(TileData.TileLockType.Free);
            MonoSingleton<UIManager>.Inst.inAppPackageData.OnEventUnlockTile();
            SelectedTile(true);
            popupData.OnEventTileSelectedCallBack();
        }
        MonoSingleton<UIManager>.Inst.EnableEventSystem();
    }
}
