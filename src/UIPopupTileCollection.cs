/*
 * Lists tiles for viewing and buying. Start sorts the tile keys, uses the existing
 * BaseItemListTile for the lowest key and clones it for the rest, and stores every item in
 * dicItemListTiles by key. Tile items call OnEventTileSelectedCallBack after a selection and
 * OnPressSelectLockedTile to preview a locked tile's name. Refresh rebinds every item after a
 * purchase.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using System.Linq;

// 타일 보여주고, 구매하는 팝업.
public class UIPopupTileCollection : Popup
{
	public Text TextCurrentTileName;	// 현재 타일명
	public ItemListTile BaseItemListTile;
	public GameObject ObjComingSoon;

	public Action onEventTileSelectedCallBack;	// 선택시 호출 콜백

	int currentSelectedTileIndex;
	Tweener TweenerTileNameFade;

	/// <summary>
	/// Reset to 0 both when this popup starts and when it closes.
	/// </summary>
	public static int PackagePopupOpendCount;

	Dictionary<int, ItemListTile> dicItemListTiles = new Dictionary<int, ItemListTile>();
	void Start()
	{
		// 타일 불러오기.
		List<int> sortedKeys = MonoSingleton<TileData>.Inst.dicTileSheetData.Keys.ToList();
		// Sorting gives the base item the lowest key and puts the clones in ascending order as
		// siblings.
		sortedKeys.Sort();

		PackagePopupOpendCount = 0;

		currentSelectedTileIndex = MonoSingleton<PlayerDataManager>.Inst.TileIndex;
		MonoSingleton<LocalizingStringManager>.Inst.SetFont(TextCurrentTileName);
		TextCurrentTileName.text = MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("CAT_NAME_" + currentSelectedTileIndex);

		bool addBaseItemTile = true;
		foreach(var i in sortedKeys)
		{
			if (addBaseItemTile)
			{
				BaseItemListTile.SetData(i, this);
				addBaseItemTile = false;

				dicItemListTiles.Add(i, BaseItemListTile);
			}
			else
			{
				// The first key always gets the base item. Later keys are cloned only while they
				// are at most the lobby sprite count, so with 8 sprites, keys above 8 are skipped.
				if( i <= MonoSingleton<TileData>.Inst.listLobbyTileSprite.Count )
				{
					GameObject addObj = Instantiate(BaseItemListTile.gameObject);
					addObj.transform.SetParent(BaseItemListTile.transform.parent, false);
					addObj.GetComponent<ItemListTile>().SetData(i, this);
					dicItemListTiles.Add(i, addObj.GetComponent<ItemListTile>());
				}
				
			}
		}

		// Moves "coming soon" behind all the clones so it stays last in the layout.
		ObjComingSoon.transform.SetAsLastSibling();


		MonoSingleton<AppEventManager>.Inst.SendAppsFlyerEventRewardADPrompt(AppEventManager.AdPlacement.Tile_Unlock);
	}

	public void Refresh()
	{
		foreach(var itemListTile in dicItemListTiles.Values)
		{
			itemListTile.SetData(itemListTile.Index, this);
		}
	}

	public void OnEventTileSelectedCallBack()
	{
		if (TweenerTileNameFade != null && TweenerTileNameFade.IsPlaying())
			TweenerTileNameFade.Kill();

		TextCurrentTileName.color = Color.white;

		// The previous tile is deselected first, then the new index is read from TileIndex, so the
		// new selection must already be saved there. Both indices must be keys in
		// dicItemListTiles.
		dicItemListTiles[currentSelectedTileIndex].SelectedTile(false);
		currentSelectedTileIndex = MonoSingleton<PlayerDataManager>.Inst.TileIndex;

		TextCurrentTileName.text = MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("CAT_NAME_" + currentSelectedTileIndex);

		if (onEventTileSelectedCallBack != null)
			onEventTileSelectedCallBack();

	}

	public override void OnEventClose()
	{
		PackagePopupOpendCount = 0;

		SoundSFX.Play(SFXIndex.Click);
		base.OnEventClose();
	}

	public void OnPressSelectLockedTile( int selectedTileIndex )
	{
		if (TweenerTileNameFade != null && TweenerTileNameFade.IsPlaying())
			TweenerTileNameFade.Kill();

		TextCurrentTileName.color = Color.white;

		// Shows the locked tile's name, fades it out over 2.2 s, then puts back the selected
		// tile's name at full alpha. Any running fade is killed first, and the color is reset
		// because a killed fade leaves the text part-transparent.
		TweenerTileNameFade = TextCurrentTileName.DOFade(0, 2.2f).SetEase(Ease.InCubic).OnComplete(()
		=>
		{
			TextCurrentTileName.color = Color.white;
			TextCurrentTileName.text = MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("CAT_NAME_" + currentSelectedTileIndex);
		});

		TextCurrentTileName.text = MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("CAT_NAME_" + selectedTileIndex);
 	}


}
