/*
 * Shows a free-jewel button that can be claimed by watching a rewarded video, once per five-minute
 * cooldown. Start loads the last claim time from ObscuredPrefs. Update recomputes the remaining
 * time every frame and switches between the claim button and a countdown. The ad callback in
 * OnPressViewAD stores the new claim time, grants the jewels and opens the reward popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UIFreeJewelByTime : MonoBehaviour
{
	public Text TextRewardJewelCount;
	public GameObject ObjButtonFree;
	public GameObject ObjButtonRemainTime;

	public Text TextRemainTime;
	TimeSpan remainTime;

	public static UIFreeJewelByTime instance;

	readonly int REWARD_JEWEL_COUNT = 5;
	DateTime lastRecvDateTime = DateTime.Now;
	readonly TimeSpan baseTime = new TimeSpan(0, 5, 0);


	void Start()
	{
		// The default is one day before now, so on first launch the cooldown has already passed.
		// Reading and writing (below) both use the invariant culture, so the stored string parses
		// the same under any device locale.
		lastRecvDateTime = Convert.ToDateTime(CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("LastRecvFreeJewel", DateTime.Now.AddDays(-1).ToString(System.Globalization.CultureInfo.InvariantCulture)), System.Globalization.CultureInfo.InvariantCulture);
		TextRewardJewelCount.text = "+" + REWARD_JEWEL_COUNT;
	}

	void Update()
	{
		// The static instance is set on every frame rather than once.
		instance = this;

		// For example, with a claim 3:20 ago, 5:00 - 3:20 = 1:40, which is shown as "01:40".
		remainTime = baseTime - (DateTime.Now - lastRecvDateTime);

		if (remainTime.TotalSeconds <= 0)
		{
			// The AppsFlyer prompt event is sent only when the button switches from hidden to
			// shown, not on every frame.
			if (!ObjButtonFree.activeSelf)
			{
				ObjButtonFree.SetActive(true);
				MonoSingleton<AppEventManager>.Inst.SendAppsFlyerEventRewardADPrompt(AppEventManager.AdPlacement.Free_Jewel_Lobby);
			}

			if (ObjButtonRemainTime.activeSelf)
				ObjButtonRemainTime.SetActive(false);
		}
		else
		{
			if (ObjButtonFree.activeSelf)
				ObjButtonFree.SetActive(false);

			if (!ObjButtonRemainTime.activeSelf)
				ObjButtonRemainTime.SetActive(true);

			TextRemainTime.text = string.Format("{0:00}:{1:00}", remainTime.Minutes, remainTime.Seconds);
		}
	}

	public void OnPressViewAD()
	{
		MonoSingleton<AdNetworkManager>.Inst.ShowRewardVideoAd(AppEventManager.AdPlacement.Free_Jewel_Lobby, ()
		=>
		{
			lastRecvDateTime = DateTime.Now;
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString("LastRecvFreeJewel", lastRecvDateTime.ToString(System.Globalization.CultureInfo.InvariantCulture));

			MonoSingleton<PlayerDataManager>.Inst.IncreaseJewel(REWARD_JEWEL_COUNT, AppEventManager.EarnedBy.Reward_AD);
			var popup = MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupRewardJewel) as UIPopupRewardJewel;
			if (popup)
				popup.SetData(REWARD_JEWEL_COUNT);

			MonoSingleton<UIManager>.Inst.inAppPackageData.OnEventRewardJewelByWatchAD();
		});
	}
}
