/*
 * Drives the top menu buttons. These cover the sound toggle, jewel shop, credits, leaderboard,
 * daily quest and sharing, plus a support mail link. OnEnable resynchronizes the toggle and the
 * conditional objects each time the menu is shown. The other methods react to button presses,
 * mostly by playing a click sound and then opening a popup or calling a manager singleton.
 * ShowDecreaseJewelEffect flashes the jewel-decrease effect briefly.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UITopMenu : MonoSingleton<UITopMenu>
{
    public Toggle toggleSound;
    public GameObject effDecreaseJewel;
    public GameObject objGoogleRank;
    public GameObject objJewelTimeBonus;
    public JewelUpdate jewelUpdate;
    public UITileSelector uiTileSelector;
    public GameObject objVIPMail;
    public Image ImageJewelPlusForShop;

    void Start()
    {

    }

    void OnEnable()
    {
        toggleSound.isOn = MonoSingleton<PlayerDataManager>.Inst.IsOnSoundEffect;
        effDecreaseJewel.SetActive(false);

        // The leaderboard button is shown only on Android.
        if (Application.platform != RuntimePlatform.Android)
        {
            objGoogleRank.SetActive(false);
        }

        objVIPMail.SetActive(false);

        // The support mail button appears only for players who have ever paid or who have at least
        // 30 rewarded ads counted.
        if (PlayerPrefsX.GetBool(MonoSingleton<AppEventManager>.Inst.KEY_DID_PLAYER_EVER_PAY) || AppEventManager.m_TempBox.RewardAdCount >= 30)
        {
            objVIPMail.SetActive(true);
        }
    }

    public void OnPressVIPMail ()
    {
        string v_mailAddress = "support@studio.example";
        string v_subject = MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("CS_TITLE");
        // "%0D%0A" is an already-encoded line break, so the body is left unescaped while the
        // subject goes through EscapeURLFunction.
        string v_body =
            MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("CS_DESCRIPTION") + "%0D%0A" + "%0D%0A" +
            "Device Model : " + SystemInfo.deviceModel + "%0D%0A" +
            "Device OS : " + SystemInfo.operatingSystem + "%0D%0A" +
            "Game Version : " + GlobalSetting.ConfigData.AppVersion + "%0D%0A";

        Application.OpenURL("mailto:" + v_mailAddress + "?subject=" + Utils.EscapeURLFunction(v_subject) + "&body=" + v_body);
    }

    public void OnPressButtonJewelShop()
    {
        SoundSFX.Play(SFXIndex.Click);
        // While a free-jewel panel exists, this button plays its ad action instead of opening the
        // shop.
        if (UIFreeJewelByTime.instance != null)
        {
            UIFreeJewelByTime.instance.OnPressViewAD();
            return;
        }

        if (MonoSingleton<IRVManager>.Inst.CurrentNetStatus == NetworkReachability.NotReachable)
        {
            MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupNetworkOffline);
        }
        else
        {
            // Clears the jewel category, so the shop opens without a specific need attached.
            AppEventManager.m_TempBox.jewelCategory = AppEventManager.NeededJewelsForWhat.NULL;
            MonoSingleton<PlayerDataManager>.Inst.OpenJewelShopPopup(false);
        }
    }

    public void OnPressButtonSoundOnOff(bool isOn)
    {
        SoundSFX.Play(SFXIndex.Click);
        MonoSingleton<PlayerDataManager>.Inst.IsOnSoundEffect = isOn;
        // The sound manager's flag is the inverse of the toggle.
        SoundManager.Instance.offTheSFX = !isOn;
        MonoSingleton<PlayerDataManager>.Inst.SetOptionSoundOnOff();
    }

    public void OnPressButtonCredits()
    {
        SoundSFX.Play(SFXIndex.Click);
        MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupCredit);
    }

    public void OnPressButtonRank()
    {
        SoundSFX.Play(SFXIndex.Click);
        MonoSingleton<GPGSManager>.Inst.ShowLeaderBoard();
    }

    public void OnPressButtonDailyQuest()
    {
        SoundSFX.Play(SFXIndex.Click);
        MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupDailyQuest);
    }

    public void OnPressButtonShareWithFriends ()
    {
        SoundSFX.Play(SFXIndex.Click);
        MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupShareWithFriends,
            MonoSingleton<UIManager>.Inst.OnShareWithFriends);
    }

    public void ShowDecreaseJewelEffect()
    {
        StartCoroutine(PlayDecreaseJewelEffect());
    }

    /// <summary>
    /// The effect is visible for one second. Overlapping calls share one object, so an earlier
    /// coroutine can hide it before a later one's second is up.
    /// </summary>
    IEnumerator PlayDecreaseJewelEffect()
    {
        effDecreaseJewel.SetActive(true);
        yield return new WaitForSeconds(1);
        effDecreaseJewel.SetActive(false);
    }
}
