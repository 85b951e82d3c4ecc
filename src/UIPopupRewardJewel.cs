/*
 * Popup that shows the jewels just received and scales in when it opens. For daily-quest rewards
 * it offers a watch-ad button that grants the same amount again. Closing plays a 0.5 s jewel
 * effect with input blocked before the popup really closes. After a daily-bonus reward it can open
 * the daily bonus popup again.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;

public class UIPopupRewardJewel : Popup
{
	public enum ByWhere
	{
		DailyBonus, RewardDailyQuest, ETC
	}

	public GameObject ObjMainPanel;
	public Text TextRecvedJewelCount;
	public GameObject ObjButton;
	public GameObject ObjButtonByAD;

	int recvJewelCount = 0;
	ByWhere byWhere = ByWhere.ETC;

	/// <summary>
	/// Call this after the popup opens, because the text, the ad button and the close behaviour all
	/// depend on it.
	/// </summary>
	public void SetData(int recvJewelCount, ByWhere byWhere = ByWhere.ETC)
	{
		this.recvJewelCount = recvJewelCount;
		TextRecvedJewelCount.text = "+" + recvJewelCount;
		this.byWhere = byWhere;

		ObjButtonByAD.SetActive(byWhere == ByWhere.RewardDailyQuest);

		if (byWhere == ByWhere.RewardDailyQuest)
		{
			// 앱스플라이어 이벤트 쏘기.
			MonoSingleton<AppEventManager>.Inst.SendAppsFlyerEventRewardADPrompt(AppEventManager.AdPlacement.Daily_Quest);
		}
	}

	void Start()
	{
		// From() makes the panel grow from 0.2 scale to its set scale.
		ObjMainPanel.transform.DOScale(0.2f, 0.5f).From().SetEase(Ease.InOutBack);
		SoundSFX.Play(SFXIndex.GetJewelInShop2);
      }

	public override void OnEventClose()
	{
		SoundSFX.Play(SFXIndex.Click);

		// 등장 효과 끝나고, 닫아야 한다.
		StartCoroutine(waitEffect());
	}

	// 광고보고 2배 받기.
	public void OnPressDoubleJewelByAD()
	{
		MonoSingleton<AdNetworkManager>.Inst.ShowRewardVideoAd(AppEventManager.AdPlacement.Daily_Quest, ()
		=>
		{
			// Grants recvJewelCount a second time. For example, a 10-jewel quest reward becomes 20
			// in total.
			MonoSingleton<PlayerDataManager>.Inst.IncreaseJewel(recvJewelCount, AppEventManager.EarnedBy.ETC);
			StartCoroutine(waitEffect());
		});
	}

	IEnumerator waitEffect()
	{
		// The event system is off during the effect to block taps, and it is turned back on before
		// the base close runs.
		MonoSingleton<UIManager>.Inst.DisableEventSystem();
		MonoSingleton<UIManager>.Inst.ShowGetJewelEffect(ObjButton.transform, Vector3.zero);
		yield return new WaitForSeconds( 0.5f);
		MonoSingleton<UIManager>.Inst.EnableEventSystem();
		base.OnEventClose();

		// For daily bonus rewards, the daily bonus popup reopens while there are bonuses left.
		if (byWhere == ByWhere.DailyBonus)
		{

			if (MonoSingleton<PlayerDataManager>.Inst.GetDailyBonusRemainCount() > 0)
			{
				MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupDailyBonus);
			}

			MonoSingleton<PlayerDataManager>.Inst.CheckKorThanksGivingDayPopup();
			
		}
	}
}
