/*
 * Song-pack version of the special pack popup. After the base setup, it fills each title text from
 * the package's Rewardlist. On close it calls actionCloseEvent when the package category is
 * "music".
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

public class UIPopupSpecialPackSong : UIPopupSpecialPack
{
	public Text[] TextSongLists;

	public Action actionCloseEvent;		// 곡을 구매한 경우

	public override void Start()
	{
		base.Start();
		// TextSongLists must not be longer than the package's Rewardlist, or the index goes out of
		// range.
		for (int i = 0; i < TextSongLists.Length; i++)
		{
			MonoSingleton<LocalizingStringManager>.Inst.SetFont(TextSongLists[i]);
			TextSongLists[i].text = MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("SONG_TITLE_" + 
				MonoSingleton<UIManager>.Inst.inAppPackageData.dicPackageSheetData[PackageIndex].Rewardlist[i]);
		}
	}

	public override void OnEventClose()
	{
		base.OnEventClose();

		// 곡을 구매한 경우
        if (MonoSingleton<UIManager>.Inst.inAppPackageData.dicPackageSheetData[PackageIndex].Category == "music")
        {
            if (actionCloseEvent != null)
				actionCloseEvent();
        }

    }

}
