/*
 * Checks a launch from splash to lobby: setup, sign-in, the popups the lobby opens on first and
 * later launches, the song list tabs, the back key, localization and the typed command interface.
 * Each test boots a fresh save, and TestGame.Relaunch reuses that save, so checks after a relaunch
 * see what the earlier launch stored. Expectations that depend on the current period event go
 * through the Christmas property.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class StartTests
    {
        /// <summary>
        /// Evaluated at each read, so the expected popups, sound and background follow the period
        /// event current when the test runs.
        /// </summary>
        static bool Christmas { get { return UIManager.GetCurrentPeriodEvent() == PeriodEvent.Christmas; } }

        [Fact]
        public void SplashSetsUpThenOpensTheLobbyAndSignsInOnlyOnTheFirstLaunch()
        {
            TestGame.Boot();
            // One frame is enough for the frame rate, the config and the saved "WDate" value to be
            // set.
            TestGame.Frames(1);
            Assert.Equal(GlobalSetting.FPS, Application.targetFrameRate);
            Assert.Equal("1.0.0", GlobalSetting.ConfigData.AppVersion);
            Assert.NotEqual(0, PlayerPrefs.GetInt("WDate"));
            // 174 frames without a lobby and then 12 more (about 3.1 s) with it: the splash hands
            // over between 2.9 and 3.1 seconds.
            TestGame.Seconds(2.9f);
            Assert.Null(TestGame.Find<SceneLobby>());
            TestGame.Seconds(0.2f);
            Assert.NotNull(TestGame.Find<SceneLobby>());
            Assert.Equal(SceneType.Lobby, MonoSingleton<SceneControlManager>.Inst.CurrentSceneType);
            Assert.True(MonoSingleton<GPGSManager>.Inst.IsLogin);
            // The cross-promotion answer comes from the web, so this waits in real time and not
            // only in frames.
            TestGame.Until(() => MonoSingleton<FFCrossPromotion>.Inst.IsCompleted);
            Assert.False(MonoSingleton<FFCrossPromotion>.Inst.IsEnable);

            TestGame.Relaunch();
            // Relaunching the same save shows that sign-in happens only on the first launch.
            Assert.False(MonoSingleton<GPGSManager>.Inst.IsLogin);

            // Off Android there is no automatic sign-in and no cross-promotion icon.
            TestGame.Boot(platform: RuntimePlatform.IPhonePlayer);
            TestGame.Seconds(3.5f);
            Assert.False(MonoSingleton<GPGSManager>.Inst.IsLogin);
            Assert.False(TestGame.Find<UILobby>().ObjCrossPromotionIcon.activeSelf);
        }

        [Fact]
        public void LobbyShowOpensTheFirstLaunchNoticesThenTheDailyQuestOnLaterLaunches()
        {
            TestGame.ToLobby();
            var expected = new List<PopupType> { PopupType.PopupGDPR, PopupType.PopupNewSong, PopupType.PopupDailyBonus };
            if (Christmas) expected.Add(PopupType.PopupBuyPeriodEventPackChristmas);
            // Equal compares in order, so the popups must come back in this order from OpenPopups.
            Assert.Equal(expected, TestGame.OpenPopups());
            Assert.Equal(1, TestGame.Logged("STEP=02. First Game Screen is Displayed"));
            // The lobby signal sound plays once, in its Christmas form during that event.
            Assert.Equal(1, EngineHost.LogLines.Count(l => l == (Christmas ? "Log: SFX: mcpt_lobby_signal_xmas" : "Log: SFX: mcpt_lobby_signal")));
            Assert.Equal(Christmas ? "LobbyBackgroundChristmas" : "LobbyBackground", TestGame.Find<UIReplaceSpriteByPeriodEvent>().GetComponent<Image>().sprite.name);
            Assert.True(MonoSingleton<AdNetworkManager>.Inst.IsBannerShown);
            TestGame.Find<UIPopupGDPR>().OnEventClose();

            // The notice is shown once; the same version and songs bring the daily quest instead.
            TestGame.Relaunch();
            // On the later launch GDPR gives way to the daily quest and the new-song notice (index
            // 1) is dropped; the daily bonus and any Christmas popup stay.
            expected[0] = PopupType.PopupDailyQuest;
            expected.RemoveAt(1);
            Assert.Equal(expected, TestGame.OpenPopups());
            Assert.Equal(0, TestGame.Logged("STEP=02."));

            // A new version with more songs shows the new songs again.
            PlayerPrefs.SetString("PrevAppVersion", "0.9.0");
            PlayerPrefs.SetInt("PrevSongCount", 5);
            TestGame.Relaunch();
            Assert.Equal(PopupType.PopupNewSong, TestGame.OpenPopups()[0]);
            Assert.Equal("Für Elise", TestGame.Find<UIPopupNewSong>().TextNewSongTitles[0].text);
        }

        [Fact]
        public void MusicTabListsEverySongAndTheLikeTabTheLikedOnes()
        {
            TestGame.ToLobby();
            MonoSingleton<SongData>.Inst.dicMusic[2].IsLike = true;
            // The like is saved and the game relaunched, so the list is built from the saved
            // likes.
            MonoSingleton<SongData>.Inst.SaveSongLike();
            TestGame.Relaunch();
            TestGame.CloseAllPopups();

            UILobby lobby = TestGame.Find<UILobby>();
            ItemListMusic[] songs = lobby.ObjListMenus[0].GetComponentsInChildren<ItemListMusic>();
            // All six songs are listed in index order.
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, songs.Select(s => s.Index));
            Assert.Equal(new[] { "Ode to Joy", "L. v. Beethoven" }, new[] { songs[0].musicTitle.text, songs[0].musicComposer.text });
            Assert.Equal(3, songs[0].iconTier.GetComponentsInChildren<LayoutElement>().Length);
            // Songs 2 to 5 each show different badges: hot and liked; new, locked and unlockable
            // by ad; unlockable for 30 jewels; locked by step.
            Assert.True(songs[1].HotBadge.activeSelf && songs[1].ToggleLike.isOn);
            Assert.True(songs[2].NewBadge.activeSelf && songs[2].LockBadge.activeSelf && songs[2].BtnUnlockAd.activeSelf);
            Assert.True(songs[3].BtnUnlockJewel.activeSelf && !songs[3].BtnUnlockAd.activeSelf);
            Assert.Equal("30", songs[3].textPrice.text);
            Assert.True(songs[4].LockStepOpenBadge.activeSelf);
            Assert.False(songs[0].LockBadge.activeSelf);

            lobby.ToggleTabMenu[1].Press();
            TestGame.Frames(2);
            Assert.False(lobby.ObjListMenus[0].activeSelf);
            // The like tab lists only song 2, the one liked above.
            Assert.Equal(new[] { 2 }, lobby.ObjListMenus[1].GetComponentsInChildren<ItemListMusic>().Select(s => s.Index));
            // Pressing the selected tab again keeps it on and does not toggle it off.
            lobby.ToggleTabMenu[1].Press();
            Assert.True(lobby.ToggleTabMenu[1].isOn);
            lobby.ToggleTabMenu[0].Press();
            Assert.True(lobby.ObjListMenus[0].activeSelf && !lobby.ObjListMenus[1].activeSelf);
        }

        [Fact]
        public void BackKeyClosesTheTopPopupThenQuitsFromTheLobby()
        {
            TestGame.ToLobby();
            PopupType[] popups = TestGame.OpenPopups();
            TestGame.Back();
            // Back closes only the last popup OpenPopups returns.
            Assert.Equal(popups.Take(popups.Length - 1), TestGame.OpenPopups());
            while (TestGame.OpenPopups().Length > 0) TestGame.Back();
            Assert.False(EngineHost.QuitRequested);
            // A quit is requested only by a back press once no popup is open.
            TestGame.Back();
            Assert.True(EngineHost.QuitRequested);
        }

        [Fact]
        public void TextsFontsAndImagesFollowTheDeviceLanguage()
        {
            TestGame.ToLobby(language: SystemLanguage.Korean);
            UILobby lobby = TestGame.Find<UILobby>();
            Assert.Equal("음악", lobby.ToggleTabMenu[0].GetComponentInChildren<Text>().text);
            Assert.Equal("환희의 송가", MonoSingleton<SongData>.Inst.dicMusic[1].musicTitle);
            Assert.Equal("LogoKorean", lobby.GetComponentsInChildren<LocalizingImageSelector>()[0].GetComponent<Image>().sprite.name);

            TestGame.ToLobby(language: SystemLanguage.Japanese);
            Assert.Equal("LogoJapanese", TestGame.Find<LocalizingImageSelector>().GetComponent<Image>().sprite.name);
            // Japanese swaps in its own font on the song titles, not only its texts.
            Assert.Same(MonoSingleton<LocalizingStringManager>.Inst.FontJapanese, TestGame.Find<ItemListMusic>().musicTitle.font);

            // Each language with a column has every text, and the sentences of the lobby and its popups read their keys.
            foreach (SystemLanguage language in new[] { SystemLanguage.Korean, SystemLanguage.Japanese, SystemLanguage.Spanish })
            {
                TestGame.ToLobby(language: language);
                LocalizingStringManager strings = MonoSingleton<LocalizingStringManager>.Inst;
                // Every key of the sheet must give a non-empty text in each listed language.
                Assert.All(Resources.Load<LangSheet>("LangSheet").dataArray, row => Assert.NotEmpty(strings.GetLangValue(row.Key)));
                Assert.NotEqual("Ode to Joy", MonoSingleton<SongData>.Inst.dicMusic[1].musicTitle);
                LocalizingText[] texts = Object.FindObjectsOfType<LocalizingText>();
                Assert.All(texts, t => Assert.Equal(strings.GetLangValue(t.StringKey), t.GetComponent<Text>().text));
                Assert.Subset(texts.Select(t => t.StringKey).ToHashSet(), new HashSet<string> { "LOBBY_NOTICE", "POPUP_GDPR_MESSAGE", "TOUCH_THIS", "LIST_MUSIC_NEW" });
            }

            // A language without its own column reads English.
            TestGame.ToLobby(language: SystemLanguage.French);
            Assert.Equal("Music", TestGame.Find<UILobby>().ToggleTabMenu[0].GetComponentInChildren<Text>().text);
            Assert.Equal("Ode to Joy", MonoSingleton<SongData>.Inst.dicMusic[1].musicTitle);
            Assert.Equal("Logo", TestGame.Find<LocalizingImageSelector>().GetComponent<Image>().sprite.name);
        }

        [Fact]
        public void TypedCommandsShowAndPressAndRefuseAClosedPopup()
        {
            // Each command's answer is written to output, which later lines search.
            var output = new StringWriter();
            var commands = new Player.Commands(output);
            TestGame.ToLobby();
            UIPopupGDPR gdpr = TestGame.Find<UIPopupGDPR>();
            int id = gdpr.gameObject.GetInstanceID();
            int ok = gdpr.GetComponentsInChildren<Button>().Single(b => b.name == "OK").gameObject.GetInstanceID();

            // "show" prints the instance id, the object name, the component and its fields in
            // braces.
            Assert.True(commands.Execute("show GDPR"));
            Assert.Contains("[" + id + "] PopupGDPR(Clone) UIPopupGDPR{}", output.ToString());
            Assert.True(commands.Execute("press " + ok));
            Assert.True(commands.Execute("wait 0.5"));
            Assert.Null(TestGame.Find<UIPopupGDPR>());
            // Pressing OK closed the popup and saved 1 under "GDPRNotice".
            Assert.Equal(1, PlayerPrefs.GetInt("GDPRNotice"));
            // A press on a closed object still returns true; it only answers "no active object"
            // with the id.
            Assert.True(commands.Execute("press " + id + " OnEventClose"));
            Assert.Contains("no active object " + id, output.ToString());

            // Only what a touch reaches: a wired button's method with its own arguments; no purchase check is passed.
            Assert.True(commands.Execute("press UITopMenu OnPressButtonJewelShop"));
            // With no PayNextPurchase this purchase goes unpaid, which makes the single "Purchase
            // failed: " line on 442.
            Assert.True(commands.Execute("press UIPopupJewelShopDiscount OnPressPurchaseButton 1"));
            foreach (string refused in new[] { "PlayerDataManager VIP true", "PlayerDataManager IncreaseJewel 1000 ETC", "AdNetworkManager SetAdFree",
                "UIPopupJewelShopDiscount OnPressPurchaseButton 9", "UIPopupJewelShopDiscount OnPressPurchaseButton two", "IAPManager ProcessPurchase x", "PopupManager text x" })
                Assert.True(commands.Execute("press " + refused));
            // Splitting on "refused: " yields one more part than there are matches, so minus one
            // gives the seven refusals.
            Assert.Equal(7, output.ToString().Split("refused: ").Length - 1);
            Assert.Equal(1, TestGame.Logged("Purchase failed: "));
            PlayerDataManager player = MonoSingleton<PlayerDataManager>.Inst;
            // The refused commands changed nothing: 25 jewels, no VIP, no ad-free.
            Assert.True(player.JewelCount == 25 && !player.VIP && !MonoSingleton<AdNetworkManager>.Inst.AdFree);
            // "quit" returns false and ends the output with the count of uncaught exceptions.
            Assert.False(commands.Execute("quit"));
            Assert.EndsWith("uncaught exceptions: 0" + System.Environment.NewLine, output.ToString());
        }
    }
}
