/*
 * Controls the lobby screen. Start hides the cross-promotion icon on iPhone and shows purchase
 * buttons only for things the player does not own yet. Update reports first touches to analytics.
 * The tab toggles switch the matching list panels on and off, and each button handler opens the
 * popup for its offer.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;

// 로비
public class UILobby : MonoBehaviour
{
	public enum TabMenu
	{
		Music, Like, Max
	}

	public Toggle[] ToggleTabMenu;
	/// <summary>
	/// This array is indexed in step with ToggleTabMenu, so it must be at least as long and in the
	/// same order.
	/// </summary>
	public GameObject[] ObjListMenus;
	public GameObject ObjCrossPromotionIcon;
	public GameObject objBuyVIPPackageButton;
	public GameObject objBuyAdFreeButton;
	public GameObject objBuyPeriodEventPackChristmas;
	public GameObject objBuyJewelPackage;


	void Start()
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
			ObjCrossPromotionIcon.SetActive(false);

		objBuyAdFreeButton.SetActive(false);
		objBuyVIPPackageButton.SetActive(false);

		// The two SetActive(false) calls above are overridden here, so these lines decide whether
		// the buttons are visible.
		objBuyAdFreeButton.SetActive( !MonoSingleton<AdNetworkManager>.Inst.AdFree );
		objBuyVIPPackageButton.SetActive(!MonoSingleton<PlayerDataManager>.Inst.VIP);
		// The jewel package button stays hidden once the KEY_BUY_PACKAGE_JEWEL flag is saved as
		// true.
		objBuyJewelPackage.SetActive(!CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool(InAppPackageData.KEY_BUY_PACKAGE_JEWEL, false));
		// The Christmas pack button shows only while the current period event is Christmas and the
		// pack has not been bought.
		objBuyPeriodEventPackChristmas.SetActive(UIManager.GetCurrentPeriodEvent() == PeriodEvent.Christmas &&
			!PlayerDataManager.AlreadyBuyPeriodEventPack(PeriodEvent.Christmas));
	}

	void Update()
	{
		if (Input.touchCount > 0)
		{
			if( Input.GetTouch(0).phase == TouchPhase.Began )
			{
				// Each new first touch sends the first-time-touched funnel step.
				MonoSingleton<AppEventManager>.Inst.SendAppEventInitialLaunchFunnel((int)AppEventManager.InitialLaunchFunnelSteps._03FirstTimeTouched);
			}
		}
	}

	void QuitGame()
	{
		Application.Quit();
	}

	public void OnPressToggleTabMenu(bool enabled)
	{
		// A toggle group also fires this handler with false for the toggle that turns off. Acting
		// only on true avoids updating the panels twice and playing the click sound twice.
		if (enabled)
		{
			for(int i=0; i<ToggleTabMenu.Length; i++)
			{
				// The panels are set from every toggle's isOn state, not only the one that fired.
				ObjListMenus[i].SetActive(ToggleTabMenu[i].isOn);
			}

			SoundSFX.Play(SFXIndex.Click);
		}
	}

	public void OnPressCrossPromotionIcon()
	{
		MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupCrossPromotion2);
	}

	public void OnPressButtonBuyVIPPackage()
	{
		MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupBuyVIPPackage );
	}

	public void OnPressButtonBuyAdFree()
	{
		MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupBuyAdFree);
	}

	public void OnPressButtonPeriodEventChristmas()
	{
		MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupBuyPeriodEventPackChristmas);
	}

	public void OnPressButtonBuyJewelPackage()
	{
		MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupSpecialPack_7);
	}

}
