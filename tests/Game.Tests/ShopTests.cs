/*
 * Drives the shop, pack, ad and interstitial flows through the same UI handlers a touch reaches,
 * and checks jewels, unlocks, saved flags and logged lines. Each test starts from a fresh save
 * through TestGame, where a new player holds 25 jewels. Purchases go through StandInStore:
 * RequestedProductIds records each product id asked for, and a purchase is paid only when
 * PayNextPurchase was called just before it. That call covers one purchase only, as the unpaid
 * ad-free buy right after the paid VIP buy shows. Time moves only by TestGame frames at 60 per
 * second, so each check waits a set number of frames after a press.
 */
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Game.Tests
{
    public class ShopTests
    {
        /// <summary>
        /// Reads the singleton anew at each use and never caches it.
        /// </summary>
        static PlayerDataManager Player { get { return MonoSingleton<PlayerDataManager>.Inst; } }
        /// <summary>
        /// Its activeSelf tells whether the purchase wait is on screen.
        /// </summary>
        static GameObject Loading { get { return MonoSingleton<UIManager>.Inst.modalLoading.gameObject; } }

        /// <summary>
        /// Closing the popups the lobby opens at its show leaves the popup a test opens next as the
        /// current one, which TestGame.Popup reads.
        /// </summary>
        static void Lobby()
        {
            TestGame.ToLobby();
            TestGame.CloseAllPopups();
        }

        [Fact]
        public void JewelShopPurchasesAreUnpaidUntilPaidAndPayTheirJewelsOnce()
        {
            Lobby();
            TestGame.Find<UITopMenu>().OnPressButtonJewelShop();
            UIPopupJewelShopDiscount shop = TestGame.Popup<UIPopupJewelShopDiscount>();
            // One frame lets the popup fill its texts before they are read.
            TestGame.Frames(1);
            Assert.Equal("+2100", shop.itemNormal[1].textJewelCount.text);
            Assert.Equal("25", shop.textCurJewel.text);

            // The store answers unpaid on a later frame; the loading modal shows until then.
            shop.OnPressPurchaseButton(1);
            // The loading modal turns on in the same frame as the press, before any frame has run.
            Assert.True(Loading.activeSelf);
            Assert.Equal("jewel_sale2_1_02", StandInStore.RequestedProductIds.Last());
            // 30 frames later the unpaid answer has arrived: the modal is off, the balance is
            // still 25 and the ever-paid flag was never set.
            TestGame.Seconds(0.5f);
            Assert.False(Loading.activeSelf);
            Assert.Equal(25, Player.JewelCount);
            Assert.False(PlayerPrefsX.GetBool(MonoSingleton<AppEventManager>.Inst.KEY_DID_PLAYER_EVER_PAY));

            StandInStore.PayNextPurchase();
            shop.OnPressPurchaseButton(1);
            // The paid answer takes longer to settle, so this waits 150 frames.
            TestGame.Seconds(2.5f);
            Assert.Equal(25 + 2100, Player.JewelCount);
            Assert.Equal("2125", shop.textCurJewel.text);
            Assert.True(PlayerPrefsX.GetBool(MonoSingleton<AppEventManager>.Inst.KEY_DID_PLAYER_EVER_PAY));
            // Each analytics line appears exactly once, and the first-purchase marker is logged
            // with it.
            Assert.Equal(1, TestGame.Logged("Facebook event PURCHASES value=1.99"));
            Assert.Equal(1, TestGame.Logged("IS_FIRST_TIME_PURCHASE=YES"));
            Assert.Equal(1, TestGame.Logged("AppsFlyer event af_purchase"));

            // Free jewels by ad, and the cat pays 10 on the tenth tap, once a day.
            shop.OnPressShowAd();
            // 186 frames outlast the reward ad's 3-second countdown, so closing it pays: 2125 + 5
            // = 2130.
            TestGame.Seconds(3.1f);
            TestGame.Popup<UIPopupRewardAd>().OnEventClose();
            TestGame.Frames(2);
            Assert.Equal(2130, Player.JewelCount);
            // Twelve taps pay 10 only once (2130 to 2140); the eleventh and twelfth pay nothing.
            for (int i = 0; i < 12; i++) shop.OnPressCat();
            Assert.Equal(2140, Player.JewelCount);
            TestGame.CloseAllPopups();
            TestGame.Find<UITopMenu>().OnPressButtonJewelShop();
            TestGame.Frames(1);
            // Reopening the shop does not start the count again, so ten more taps the same day
            // leave 2140.
            for (int i = 0; i < 10; i++) TestGame.Popup<UIPopupJewelShopDiscount>().OnPressCat();
            Assert.Equal(2140, Player.JewelCount);

            // Restore asks first; the store here has nothing to restore.
            TestGame.Popup<UIPopupJewelShopDiscount>().OnPressRestorePurchase();
            TestGame.Find<SimplePopup.SimplePopupManager>();
            // Single throws unless exactly one Button named "Yes" exists, so this also checks that
            // the confirmation popup is up.
            UnityEngine.UI.Button yes = Object.FindObjectsOfType<UnityEngine.UI.Button>().Single(b => b.name == "Yes");
            yes.Press();
            Assert.Equal(1, TestGame.Logged("RestorePurchases FAIL. Not supported on this platform. Current = Android"));

            // Offline, buying shows the network notice and asks the store nothing.
            EngineHost.Offline = true;
            int asked = StandInStore.RequestedProductIds.Count;
            TestGame.Popup<UIPopupJewelShopDiscount>().OnPressPurchaseButton(0);
            Assert.Equal(PopupType.PopupNetworkOffline, MonoSingleton<PopupManager>.Inst.CurrentPopupType);
            // An unchanged count shows that no product id was requested.
            Assert.Equal(asked, StandInStore.RequestedProductIds.Count);
        }

        [Fact]
        public void SpecialPacksGrantTheirRewardsOnceAndAreNotOfferedAgain()
        {
            Lobby();
            // Tile pack 2, paid.
            UIPopupSpecialPack pack = (UIPopupSpecialPack)MonoSingleton<PopupManager>.Inst.Open(PopupType.PopupSpecialPack_2);
            TestGame.Frames(1);
            // The description is the localized format string with 3 inserted.
            Assert.Equal(string.Format(MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("IN_APP_PACKAGE_DESC_2"), 3), pack.TextDesc.text);
            StandInStore.PayNextPurchase();
            pack.OnEventPressBuy();
            Assert.True(Loading.activeSelf);
            TestGame.Seconds(2f);
            // A paid pack closes its own popup, and its tiles 3, 4 and 5 are then owned.
            Assert.Null(TestGame.Find<UIPopupSpecialPack>());
            Assert.True(new[] { 3, 4, 5 }.All(MonoSingleton<TileData>.Inst.OwnedTile));
            Assert.Equal("animalpackage_sale2_2", StandInStore.RequestedProductIds.Last());

            // Tile unlocks no longer offer a tile pack.
            MonoSingleton<UIManager>.Inst.inAppPackageData.OnEventUnlockTile();
            MonoSingleton<UIManager>.Inst.inAppPackageData.OnEventUnlockTile();
            // After the tile pack is bought, two unlock events in a row open no popup at all.
            Assert.Equal(PopupType.None, MonoSingleton<PopupManager>.Inst.CurrentPopupType);

            // Music pack 6 unpaid changes nothing; paid, it unlocks its songs, pays and runs the unlock callback.
            bool played = false;
            // Both calls set the same flag, so played shows only that some unlock callback ran.
            MonoSingleton<UIManager>.Inst.inAppPackageData.OnEventUnlockMusic(() => played = true);
            // The second call returns true and leaves the song pack popup current, with popupType
            // PopupSpecialPack_4.
            Assert.True(MonoSingleton<UIManager>.Inst.inAppPackageData.OnEventUnlockMusic(() => played = true));
            UIPopupSpecialPackSong songs = TestGame.Popup<UIPopupSpecialPackSong>();
            Assert.Equal(PopupType.PopupSpecialPack_4, songs.popupType);
            songs.OnEventPressBuy();
            TestGame.Seconds(0.5f);
            // Unpaid: after 30 frames song 3 is still locked.
            Assert.True(MonoSingleton<SongData>.Inst.dicMusic[3].IsLocked);
            StandInStore.PayNextPurchase();
            songs.OnEventPressBuy();
            TestGame.Seconds(2f);
            // Paid: song 3 unlocks while song 4 stays locked, so the pack unlocks only its own
            // songs.
            Assert.False(MonoSingleton<SongData>.Inst.dicMusic[3].IsLocked);
            Assert.True(MonoSingleton<SongData>.Inst.dicMusic[4].IsLocked);
            Assert.True(played);
            // Once bought, the pack is no longer offered, so the call returns false.
            Assert.False(MonoSingleton<UIManager>.Inst.inAppPackageData.OnEventUnlockMusic(() => { }));

            // The jewel pack: 300 jewels, and its lobby button is gone on the next lobby.
            int jewels = Player.JewelCount;
            TestGame.Find<UILobby>().OnPressButtonBuyJewelPackage();
            StandInStore.PayNextPurchase();
            TestGame.Popup<UIPopupSpecialPack>().OnEventPressBuy();
            TestGame.Seconds(2f);
            Assert.Equal(jewels + 300, Player.JewelCount);
            // The relaunch reuses the same save folder, so the hidden button shows the purchase
            // was saved.
            TestGame.Relaunch();
            Assert.False(TestGame.Find<UILobby>().objBuyJewelPackage.activeSelf);
        }

        [Fact]
        public void ChristmasPackUnlocksItsTilesAndSongsAndHidesItsButton()
        {
            Lobby();
            TestGame.Find<UILobby>().OnPressButtonPeriodEventChristmas();
            UIPopupPeriodEvent pack = TestGame.Popup<UIPopupPeriodEvent>();
            TestGame.Frames(2);
            // Accepts a remaining time with or without a day part, for example "2d 05:13:09" or
            // "05:13:09".
            Assert.Matches(@"^(\d+d )?\d\d:\d\d:\d\d$", pack.TextRemainTime.text);
            Assert.Equal("Minuet in G", pack.TextMusicLists[0].text);

            // A declined payment leaves everything as it was.
            pack.OnEventPressBuy();
            TestGame.Seconds(0.5f);
            Assert.False(PlayerDataManager.AlreadyBuyPeriodEventPack(PeriodEvent.Christmas));
            Assert.Equal("christmas_pack", StandInStore.RequestedProductIds.Last());

            StandInStore.PayNextPurchase();
            pack.OnEventPressBuy();
            TestGame.Seconds(2f);
            Assert.True(PlayerDataManager.AlreadyBuyPeriodEventPack(PeriodEvent.Christmas));
            Assert.True(MonoSingleton<TileData>.Inst.OwnedTile(5) && MonoSingleton<TileData>.Inst.OwnedTile(6));
            Assert.False(MonoSingleton<SongData>.Inst.dicMusic[4].IsLocked || MonoSingleton<SongData>.Inst.dicMusic[6].IsLocked);
            // 225 is the fresh save's 25 plus 200 from the pack.
            Assert.Equal(225, Player.JewelCount);
            Assert.False(TestGame.Find<UILobby>().objBuyPeriodEventPackChristmas.activeSelf);
            Assert.Null(TestGame.Find<UIPopupPeriodEvent>());
        }

        [Fact]
        public void VipUnlocksSongsAndPaysJewelsAndAdFreeRemovesTheBanner()
        {
            Lobby();
            UILobby lobby = TestGame.Find<UILobby>();
            lobby.OnPressButtonBuyVIPPackage();
            TestGame.Frames(2);
            UIPopupBuyVIP vip = TestGame.Popup<UIPopupBuyVIP>();
            // A 168-hour countdown read a moment after opening can show 168:00 or 167:59,
            // depending on when the second ticks.
            Assert.Matches("^(167:59|168:00):", vip.TextRemainTime.text);
            StandInStore.PayNextPurchase();
            vip.OnEventPressBuy();
            TestGame.Seconds(0.5f);
            Assert.True(Player.VIP);
            // 1025 is the fresh save's 25 plus 1000 from VIP.
            Assert.Equal(1025, Player.JewelCount);
            Assert.DoesNotContain(MonoSingleton<SongData>.Inst.dicMusic.Values, m => m.IsLocked);
            Assert.False(lobby.objBuyVIPPackageButton.activeSelf);
            // The lobby list's song 6 loses its lock badge too, not only the song data.
            Assert.False(lobby.GetComponentsInChildren<ItemListMusic>().Single(i => i.Index == 6).LockBadge.activeSelf);

            // Ad-free: a cancelled purchase first, then a paid one; no banner after it.
            lobby.OnPressButtonBuyAdFree();
            TestGame.Frames(2);
            // Same as the VIP check, for a 72-hour countdown.
            Assert.Matches("^(71:59|72:00):", TestGame.Popup<UIPopupBuyAdFree>().TextRemainTime.text);
            TestGame.Popup<UIPopupBuyAdFree>().OnEventPressBuy();
            TestGame.Seconds(0.5f);
            // This purchase is unpaid because PayNextPurchase covered only the VIP buy.
            Assert.False(MonoSingleton<AdNetworkManager>.Inst.AdFree);
            StandInStore.PayNextPurchase();
            TestGame.Popup<UIPopupBuyAdFree>().OnEventPressBuy();
            TestGame.Seconds(0.5f);
            Assert.True(MonoSingleton<AdNetworkManager>.Inst.AdFree);
            Assert.False(MonoSingleton<AdNetworkManager>.Inst.IsBannerShown);
            Assert.False(lobby.objBuyAdFreeButton.activeSelf);
            // After the relaunch VIP and ad-free still hold and no banner is shown; "AdFree" is
            // read back from ObscuredPrefs.
            TestGame.Relaunch();
            Assert.False(MonoSingleton<AdNetworkManager>.Inst.IsBannerShown);
            Assert.True(MonoSingleton<PlayerDataManager>.Inst.VIP);
            Assert.True(ObscuredPrefs.GetBool("AdFree"));
        }

        [Fact]
        public void RewardedAdsPayOnlyWhenWatchedToTheEndAndAreCounted()
        {
            Lobby();
            ItemListMusic song3 = TestGame.Find<UILobby>().GetComponentsInChildren<ItemListMusic>().Single(i => i.Index == 3);
            song3.OnPressButtonUnlockAd();
            UIPopupRewardAd ad = TestGame.Popup<UIPopupRewardAd>();
            TestGame.Frames(1);
            // The countdown starts at 3, and the close button stays hidden until it ends.
            Assert.Equal("3", ad.textRemainTime.text);
            Assert.False(ad.btnClose.activeSelf);
            // Closed early (back key): no reward.
            TestGame.Back();
            TestGame.Seconds(1.5f);
            Assert.True(MonoSingleton<SongData>.Inst.dicMusic[3].IsLocked);
            // Neither the unlock nor the reward count changes when the ad is left before its end.
            Assert.Equal(0, AppEventManager.m_TempBox.RewardAdCount);

            song3.OnPressButtonUnlockAd();
            // 186 frames outlast the 3-second countdown, so the close after it counts as a full
            // watch.
            TestGame.Seconds(3.1f);
            TestGame.Popup<UIPopupRewardAd>().OnEventClose();
            TestGame.Seconds(1.5f);
            Assert.False(MonoSingleton<SongData>.Inst.dicMusic[3].IsLocked);
            Assert.Equal(1, AppEventManager.m_TempBox.RewardAdCount);
            Assert.Equal(1, PlayerPrefs.GetInt(MonoSingleton<AppEventManager>.Inst.KEY_PLAYER_TOTAL_REWARD_AD_COUNT));
            Assert.True(PlayerPrefsX.GetBool(MonoSingleton<AppEventManager>.Inst.KEY_DID_PLAYER_EVER_WATCH_REWARD_AD));
            // Initiated is logged for both ads, the one left early included; completed only for
            // the second.
            Assert.Equal(2, TestGame.Logged("AppsFlyer event ca_ad_rv_initiated {ca_scene=Song_Unlock}"));
            Assert.Equal(1, TestGame.Logged("AppsFlyer event ca_ad_rv_completed {ca_scene=Song_Unlock}"));
            Assert.Equal(1, TestGame.Logged("Facebook event AD_REWARD_WATCHING_COMPLETED"));
        }

        [Fact]
        public void InterstitialsFollowEveryResultInCountriesOutsideTheList()
        {
            Lobby();
            // The country is set before the relaunch so the next launch reads it.
            PlayerPrefs.SetString("CountryCode", "BR");
            TestGame.Relaunch();
            Play.GiveUp(2);
            Assert.Contains(PopupType.PopupInterstitialAd, TestGame.OpenPopups());
            TestGame.Find<UIPopupInterstitialAd>().OnEventClose();
            TestGame.Seconds(1.5f);
            TestGame.Find<UIPopupGameResult>().OnPressButtonGoToLobby();
            TestGame.CloseAllPopups();
            Play.GiveUp(2);
            // Two results each start an interstitial, but only the first is closed through
            // OnEventClose, so completed is logged once.
            Assert.Equal(2, TestGame.Logged("AD_INTERSTITIAL_WATCHING_STARTED"));
            Assert.Equal(1, TestGame.Logged("AD_INTERSTITIAL_WATCHING_COMPLETED"));
        }
    }
}
