/*
 * Holds the player's persistent state as a singleton: jewel balance, selected tile, play count,
 * VIP flag and first-play flags. Awake and Start read them from PlayerPrefsX, PlayerPrefs and
 * ObscuredPrefs, and the setter methods write each one back as soon as it changes. Start also
 * loads reward numbers from the DataSheet asset, resolves the country code that picks the
 * interstitial schedule, and starts notifications. CheckInterstitalAD turns a play counter that
 * other code raises into interstitial requests, and IncreaseJewel and DecreaseJewel report balance
 * changes to AppEventManager. Daily bonus and period pack state live only in ObscuredPrefs under
 * fixed keys.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using CodeStage.AntiCheat.Detectors;

public class PlayerDataManager : MonoSingleton<PlayerDataManager>
{
    #region Persistant
    //Obscured
    private ObscuredInt jewelCount;
    private ObscuredInt tileIndex;
    public int TotalPlayCount;
    private bool isUnlockAfterDay1;
    public bool ShowNewBadge;

    [HideInInspector] public bool VIP = false;

    //Normal
    private readonly string KEY_DEVICE_ID = "Device";
    private readonly string KEY_JEWEL = "JewelCount";
    private readonly string KEY_TILE_INDEX = "TileIndex";
    private readonly string KEY_OPTION_SOUND_EFFECT = "SoundEffect";
    private readonly string KEY_FIRST_PLAY = "FirstPlay";
    private readonly string KEY_PLAY_COUNT = "PlayCount";
    public readonly string KEY_IS_TUTORIAL_SHOWN = "IsTutorialShown";
    private readonly string KEY_IS_UNLOCK_AFTER_DAY1 = "IsUnlockAfterDay1";
    private readonly string KEY_VIP = "VIP";

    private string deviceID = string.Empty;
    /// <summary>
    /// Set once, in UTC, when the instance is created.
    /// </summary>
    public readonly DateTime AppLaunchTime = DateTime.UtcNow;
    public int JewelCount
    {
        get { return jewelCount; }
        private set { jewelCount = value; }
    }

    public int TileIndex
    {
        get { return tileIndex; }
        private set { tileIndex = value; }
    }
    #endregion

    #region not saved persistant
    public bool IsOnSoundEffect = true;
    public bool IsFirstPlayer = true;

    /// <summary>
    /// Starts equal to IsFirstPlayer and is cleared by UIManager when the app comes back after a
    /// pause of at least SessionTimeMinute minutes.
    /// </summary>
    public bool IsFirstSession = true;
    public readonly int SessionTimeMinute = 30;
    #endregion

    #region Interstical
    /// <summary>
    /// Raised outside this class; CheckInterstitalAD compares it with the current schedule entry
    /// and resets it to 0 when an ad is due.
    /// </summary>
    public int PlayCountForInterstitialAd = 0;
    /// <summary>
    /// Each array is a cycle of play counts between interstitials, walked by interstitalAdIndex: a
    /// first-time player waits 3 plays each time, while others wait 2, then 3, then 2.
    /// </summary>
    int[] interstitialAdCheckPlayCountForFirstPlay = new int[3] { 3, 3, 3};
    int[] interstitialAdCheckPlayCount = new int[3] { 2, 3, 2 };
    private int interstitalAdIndex = 0;
    /// <summary>
    /// Set when an ad was due but not loaded, so the next check tries again regardless of the play
    /// count.
    /// </summary>
    private bool forceInterstitial = false;
    public bool IsFirstPlayBySession = true;
    #endregion

    #region Countries from which money can be earned
    int[] interstitialAdCheckPlayCountForSelectedCountry = new int[3] { 1, 1, 1 };

    /// <summary>
    /// A country code not in this list puts the player on the one-play schedule in
    /// interstitialAdCheckPlayCountForSelectedCountry.
    /// </summary>
    readonly List<string> listExceptCountryCode = new List<string> { "KR", "JP", "US", "SG", "TH" };

    private string CountryCode = string.Empty;
    private bool selectedCountryForInterstitial = false;
    #endregion

    #region scriptable object
    public Dictionary<string, string> dicOptions = new Dictionary<string, string>();
    /// <summary>
    /// Index 0 holds the free daily bonus and index 1 the ad bonus; the array length, 2, is also
    /// the number of bonuses per day. Filled by LoadDataSheetOption.
    /// </summary>
    [NonSerialized] public int[] dailyBonusRewardJewelCounts = new int[2];
    [NonSerialized] public int dailyQuestAllClearRewardJewelCount;
    #endregion

    /// <summary>
    /// The saved sound option is read here, before the top menu shows it.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        IsOnSoundEffect = PlayerPrefsX.GetBool(KEY_OPTION_SOUND_EFFECT, true);
        SoundManager.Instance.offTheSFX = !IsOnSoundEffect;
    }

    // Use this for initialization
    void Start ()
    {
        //Init Require Data
        JewelCount = PlayerPrefsX.GetInt(KEY_JEWEL, 25);
        TileIndex = PlayerPrefsX.GetInt(KEY_TILE_INDEX, 1);   
        Debug.Log("saved TileIndex : " + TileIndex);
        // One-time migration guarded by the ConvertedTileIndex flag: the saved index moves up by
        // one and is saved, so 3 becomes 4. A fresh install also passes through here, so its
        // default 1 is stored as 2.
        if (PlayerPrefs.GetInt("ConvertedTileIndex", 0) == 0)
        {
            PlayerPrefs.SetInt("ConvertedTileIndex", 1);
            TileIndex += 1;
            PlayerPrefsX.SetInt(KEY_TILE_INDEX, TileIndex);
        }
        VIP = ObscuredPrefs.GetBool(KEY_VIP, false);

        TotalPlayCount = PlayerPrefsX.GetInt(KEY_PLAY_COUNT, 0);
        // Read before MarkFirstPlay stores 0, so IsFirstPlayer stays true for the whole first run
        // and is false from the next launch on.
        IsFirstPlayer = PlayerPrefsX.GetInt(KEY_FIRST_PLAY, 1) == 1 ? true : false;
        IsFirstSession = IsFirstPlayer;
        MarkFirstPlay();

        // A first-time player always asks for the country by IP; later launches use the stored
        // code and ask only if none was stored. selectedCountryForInterstitial is set only in this
        // method, so a freshly fetched code affects the schedule from the next launch.
        if (IsFirstPlayer)
            StartCoroutine(waitCheckCountryCode());
        else
        {
            selectedCountryForInterstitial = false;

            CountryCode = PlayerPrefsX.GetString("CountryCode", string.Empty);
            if (string.IsNullOrEmpty(CountryCode))
            {
                StartCoroutine(waitCheckCountryCode());
            }
            else
            {
                if (!listExceptCountryCode.Contains(CountryCode))
                    selectedCountryForInterstitial = true;
            }
        }

        isUnlockAfterDay1 = PlayerPrefsX.GetBool(KEY_IS_UNLOCK_AFTER_DAY1, false);

        // 새로 기능 추가된 배지
        string prevVersion = PlayerPrefs.GetString("LastPlayedVersion", string.Empty);
        // The stored version differs once per app version, so the badge shows on the first launch
        // after each version change, including the very first launch.
        if (prevVersion != GlobalSetting.ConfigData.AppVersion)
        {
            ShowNewBadge = true;
            PlayerPrefs.SetString("LastPlayedVersion", GlobalSetting.ConfigData.AppVersion);
        }


        // Once the account is at least one day old, the unlock is saved and is not cleared
        // anywhere in this class.
        if (!isUnlockAfterDay1 && AppEventCommonParameters.GetDurationAfterAccountCreated() >= 1)
        {
            isUnlockAfterDay1 = true;
            PlayerPrefsX.SetBool(KEY_IS_UNLOCK_AFTER_DAY1, isUnlockAfterDay1);
        }

        // The daily bonus and all-clear reward values stay 0 until this has run.
        LoadDataSheetOption();

        OneSignal.StartInit("YOUR_ONESIGNAL_APP_ID").HandleNotificationOpened(HandleNotificationOpened).EndInit();
        OneSignal.inFocusDisplayType = OneSignal.OSInFocusDisplayOption.Notification;
    }

    /// <summary>
    /// The body is empty, so opening a notification triggers nothing in this class.
    /// </summary>
    private static void HandleNotificationOpened(OSNotificationOpenedResult result)
    {
    }
    public void SetVIP()
    {
        // The VIP flag is saved first, then SongData is asked to unlock songs.
        ObscuredPrefs.SetBool(KEY_VIP, true);
        VIP = true;
        MonoSingleton<SongData>.Inst.SetAllUnlockExceptStepOpen();
    }

    public void CloudStoredData()
    {
    }
    #region OptionData Load
    void LoadDataSheetOption()
    {
        // Builds dicOptions from the asset's key/value rows; Clear lets it run again. A repeated
        // key makes Dictionary.Add throw, and a missing reward key makes the indexer throw, while
        // a value that does not parse leaves its field at 0.
        DataSheet dataSheet = Resources.Load<DataSheet>("DataSheet");

        dicOptions.Clear();
        for (int i = 0; i < dataSheet.dataArray.Length; i++)
        {
            dicOptions.Add(dataSheet.dataArray[i].Key, dataSheet.dataArray[i].Variable);
        }

        int.TryParse(dicOptions["DAILY_BONUS_REWARD_FREE_JEWEL_COUNT"], out dailyBonusRewardJewelCounts[0]);
        int.TryParse(dicOptions["DAILY_BONUS_REWARD_AD_JEWEL_COUNT_1"], out dailyBonusRewardJewelCounts[1]);
        int.TryParse(dicOptions["DAILY_QUEST_ALL_CLEAR_REWARD_JEWEL_COUNT"], out dailyQuestAllClearRewardJewelCount);
    }
#endregion

    #region Interstitial
    public void CheckInterstitalAD()
    {
        // No interstitial is shown after a play in which the player already watched an ad.
        if (MonoSingleton<UIManager>.Inst.WatchedADInGamePlay)
            return;

        int showInterstitialPlayCount = 0;
        // The country schedule takes precedence over the first-player one; for example, a player
        // on neither schedule at index 0 needs 2 plays.
        if (selectedCountryForInterstitial)
        {
            showInterstitialPlayCount = interstitialAdCheckPlayCountForSelectedCountry[interstitalAdIndex];
        }
        else if (IsFirstPlayer)
        {
            showInterstitialPlayCount = interstitialAdCheckPlayCountForFirstPlay[interstitalAdIndex];
        }
        else
        {
            showInterstitialPlayCount = interstitialAdCheckPlayCount[interstitalAdIndex];
        }

        if (forceInterstitial || PlayCountForInterstitialAd >= showInterstitialPlayCount)
        {
            // A forced retry neither resets the counter nor advances the index. Otherwise the
            // index steps through the schedule and wraps, so on the normal cycle the thresholds
            // run 2, 3, 2 and then 2 again.
            if (!forceInterstitial)
            {
                PlayCountForInterstitialAd = 0;
                if (IsFirstPlayer)
                {
                    // The wrap uses the length of the first-play or normal array; all three arrays
                    // have 3 entries, so the index also stays in range for the country schedule.
                    if (++interstitalAdIndex == interstitialAdCheckPlayCountForFirstPlay.Length)
                        interstitalAdIndex = 0;
                }
                else
                {
                    if (++interstitalAdIndex == interstitialAdCheckPlayCount.Length)
                        interstitalAdIndex = 0;
                }
            }


            Debug.Log("Show Interstital");

            // The request event is sent every time an ad is due, but the completed event is sent
            // only when one is ready to show.
            MonoSingleton<AppEventManager>.Inst.SendAppsFlyerEventInterstitalADReqeust(AppEventManager.InterstitialADPlcacement.GameResult);

            if (MonoSingleton<AdNetworkManager>.Inst.IsInterstitialReady())
            {
                MonoSingleton<AppEventManager>.Inst.SendAppsFlyerEventInterstitalADCompleted(AppEventManager.InterstitialADPlcacement.GameResult);
                MonoSingleton<AdNetworkManager>.Inst.ShowInterstitial();
                forceInterstitial = false;
            }
            else
            {
                // When no ad is ready, a load is requested and forceInterstitial makes the next
                // call try again.
                MonoSingleton<AdNetworkManager>.Inst.RequestInterstitial();
                Debug.Log("can't be ready.");
                forceInterstitial = true;
            }
        }
    }
    #endregion

    #region Player Data Setter
    public void MarkFirstPlay()
    {
        // Writes only while the in-memory flag is still true, and leaves the flag itself
        // unchanged.
        if (IsFirstPlayer)
            PlayerPrefsX.SetInt(KEY_FIRST_PLAY, 0);
    }
    public void SetOptionSoundOnOff()
    {
        PlayerPrefsX.SetBool(KEY_OPTION_SOUND_EFFECT, IsOnSoundEffect);
    }
    #endregion

    #region resource
    public void IncreaseJewel(int incJewel, AppEventManager.EarnedBy earnedBy = AppEventManager.EarnedBy.ETC)
    {
        // The balance before the change is recorded in AppEventManager.m_TempBox, then the new
        // balance is saved and the earn event is sent.
        AppEventManager.m_TempBox.jewelBalanceBeforeEvent = JewelCount;
        JewelCount += incJewel;
        PlayerPrefsX.SetInt(KEY_JEWEL, JewelCount);

        MonoSingleton<AppEventManager>.Inst.SendAppEventJewelEarned(earnedBy, incJewel);
    }
    /// <summary>
    /// Same as IncreaseJewel, but records no prior balance and sends no event.
    /// </summary>
    public void IncreaseJewelTemp(int incJewel)
    {
        JewelCount += incJewel;
        PlayerPrefsX.SetInt(KEY_JEWEL, JewelCount);
    }

    public bool DecreaseJewel(int decJewel, AppEventManager.Category category = AppEventManager.Category.ETC)
    {
        // When the balance is short, for example 10 jewels against a cost of 15, this returns
        // false and changes nothing.
        if (JewelCount >= decJewel)
        {
            AppEventManager.m_TempBox.jewelBalanceBeforeEvent = JewelCount;
            JewelCount -= decJewel;
            PlayerPrefsX.SetInt(KEY_JEWEL, JewelCount);

            MonoSingleton<AppEventManager>.Inst.SendAppEventJewelConsumed(category, decJewel);
            return true;
        }
        return false;
    }
    #endregion

    #region tile
    public void SetTileIndex(int index)
    {
        TileIndex = index;
        PlayerPrefsX.SetInt(KEY_TILE_INDEX, TileIndex);
    }
    #endregion

    #region PlayCount
    public void SetPlayCount()
    {
        // Saves TotalPlayCount as it stands; callers change the public field before calling this.
        PlayerPrefsX.SetInt(KEY_PLAY_COUNT, TotalPlayCount);
    }
    #endregion

    public string GetDeviceID()
    {
        // The id is looked up in memory, then in PlayerPrefs, and only then taken from the device
        // and stored, so later calls return the same id.
        if (string.IsNullOrEmpty(deviceID))
        {
            deviceID = PlayerPrefs.GetString(KEY_DEVICE_ID, string.Empty);
        }
        if (string.IsNullOrEmpty(deviceID))
        {
            deviceID = SystemInfo.deviceUniqueIdentifier;
            PlayerPrefs.SetString(KEY_DEVICE_ID, deviceID);
        }
        return deviceID;
    }

    public void OpenJewelShopPopup(bool insufficentJewel, System.Action _actionCloseEvent = null)
    {
        // A short balance opens the special pack popup unless that package was already bought;
        // _actionCloseEvent is passed only to the discount shop popup.
        if (insufficentJewel && !ObscuredPrefs.GetBool(InAppPackageData.KEY_BUY_PACKAGE_JEWEL))
        {
            UIPopupSpecialPack popup = MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupSpecialPack_7) as UIPopupSpecialPack;
            popup.byOpenedJewelShop = true;
        }
        else
        {
            MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupJewelShopDiscount, null, null, _actionCloseEvent);
        }
    }

    IEnumerator waitCheckCountryCode()
    {
        // Asks an IP geolocation service for the country. On success the code is kept in
        // CountryCode and in prefs; on failure only the error is logged and the code stays as it
        // was.
        WWW www = new WWW("https://pro.ip-api.com/json/?fields=49155&key=YOUR_IP_API_KEY");
        yield return www;
        if (www.isDone && string.IsNullOrEmpty(www.error))
        {
            Dorteria.GDPR.LocationData locationData = JsonUtility.FromJson<Dorteria.GDPR.LocationData>(www.text);
            if (locationData != null)
            {
                Debug.Log("CountryCode = " + locationData.countryCode);
                CountryCode = locationData.countryCode;

                PlayerPrefsX.SetString("CountryCode", locationData.countryCode);
            }
        }
        else
        {
            Debug.Log(www.error);
        }
    }

    public void CheckKorThanksGivingDayPopup()
    {
    }

    void RecvKorThanksGivingDay()
    {
        // After the reward video, the callback closes the current popup, records the claim,
        // unlocks tiles 21 and 28, selects tile 28 and refreshes the selector before opening the
        // reward popup.
        MonoSingleton<AdNetworkManager>.Inst.ShowRewardVideoAd(AppEventManager.AdPlacement.Kor_Thanks_Giving_Day, () =>
        {
            MonoSingleton<PopupManager>.Inst.CurrentPopup.OnEventClose();
            PlayerPrefsX.SetBool("KorThanksGiving", true);
            MonoSingleton<TileData>.Inst.SetUnlock(21);
            MonoSingleton<TileData>.Inst.SetUnlock(28);
            TileIndex = 28;
            MonoSingleton<UITopMenu>.Inst.uiTileSelector.Refresh();

            MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupKoreaThanksGivingDayReward);
        });
    }

    #region Check Event Period Pack
    public static bool AlreadyBuyPeriodEventPack(PeriodEvent p)
    {
        // The key is "BuyPackage" followed by the enum member's name, such as
        // "BuyPackageChristmas", so renaming a PeriodEvent member loses its saved purchase.
        return ObscuredPrefs.GetBool("BuyPackage" + p);
    }
    public static void SetBuyPeriodEventPack(PeriodEvent p)
    {
        ObscuredPrefs.SetBool("BuyPackage" + p, true);
    }
    #endregion

    #region Daily Bonus
    public int GetDailyBonusRemainCount()
    {
        string lastDailyBonusString = ObscuredPrefs.GetString("LastDailyBonus", string.Empty);       

        DateTime lastDailyBonusDateTime = DateTime.Now;
        // With no saved date, a time one day back is used for the day check.
        if (lastDailyBonusString == string.Empty)
            lastDailyBonusDateTime = DateTime.Now.AddDays(-1);
        else
            lastDailyBonusDateTime = Convert.ToDateTime(lastDailyBonusString, System.Globalization.CultureInfo.InvariantCulture);

        if (Utils.IsDifferentDay(lastDailyBonusDateTime))
        {
            // On a new day the remaining count is reset to the array length, 2, and saved.
            ObscuredPrefs.SetInt("RemainDailyBonus", dailyBonusRewardJewelCounts.Length);
            return dailyBonusRewardJewelCounts.Length;
        }
        else
            return ObscuredPrefs.GetInt("RemainDailyBonus", dailyBonusRewardJewelCounts.Length);
    }


    public void RecvDailyBonus()
    {
        // Saves the current time as the last bonus time, in the invariant format that
        // GetDailyBonusRemainCount parses.
        ObscuredPrefs.SetString("LastDailyBonus", DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture));
        int remainBonus = ObscuredPrefs.GetInt("RemainDailyBonus", dailyBonusRewardJewelCounts.Length);
        // The payout index is the array length minus the remaining count: with 2 left it pays
        // index 0, the free bonus, and with 1 left it pays index 1, the ad bonus. The count then
        // drops by one.
        IncreaseJewel(dailyBonusRewardJewelCounts[dailyBonusRewardJewelCounts.Length - remainBonus], AppEventManager.EarnedBy.Daily_Bonus);
        ObscuredPrefs.SetInt("RemainDailyBonus", remainBonus - 1);
    }
    #endregion
}
