/*
 * Drives the game's lobby through the test host and checks what the player would see and keep.
 * Each test boots into the lobby with TestGame, presses UI controls or calls button handlers
 * directly, and lets frames or game seconds pass so coroutines and timed popups can run. It then
 * asserts on the game's singletons (song, tile, quest, jewel and player data) and on the popup
 * that is open. Dates saved through ObscuredPrefs are moved back by hand to stand in for a later
 * day, and TestGame.Relaunch checks that progress survives a restart. EngineHost.Offline is
 * switched on to simulate having no network and must be switched off again before the test goes
 * on.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class LobbyTests
    {
        /// <summary>
        /// Finds the list item for a song index in one lobby tab, or null when that tab does not
        /// list it; SingleOrDefault throws if two items share the index. In these tests tab 0 lists
        /// every song and tab 1 only the liked ones.
        /// </summary>
        static ItemListMusic Song(int index, int tab = 0)
        {
            return TestGame.Find<UILobby>().ObjListMenus[tab].GetComponentsInChildren<ItemListMusic>().SingleOrDefault(i => i.Index == index);
        }

        /// <summary>
        /// Lets 3.1 game seconds pass, closes the rewarded ad popup, which the tests count as a
        /// watched ad, and then runs two frames so the reward is paid before the caller asserts.
        /// </summary>
        static void WatchAd()
        {
            TestGame.Seconds(3.1f);
            TestGame.Popup<UIPopupRewardAd>().OnEventClose();
            TestGame.Frames(2);
        }

        [Fact]
        public void LikesFromTheListAndTheResultAreKeptAndTheLikeTabRebuilds()
        {
            TestGame.ToLobby();
            TestGame.CloseAllPopups();
            UILobby lobby = TestGame.Find<UILobby>();
            Song(3).ToggleLike.Press();
            Song(6).ToggleLike.Press();
            // Switching to the liked tab rebuilds its list; two frames pass before the items are
            // read.
            lobby.ToggleTabMenu[1].Press();
            TestGame.Frames(2);
            Assert.NotNull(Song(3, 1));
            // Unliking from the liked tab removes that item one frame later, while song 6 stays
            // listed.
            Song(3, 1).ToggleLike.Press();
            TestGame.Frames(1);
            Assert.Null(Song(3, 1));
            Assert.NotNull(Song(6, 1));
            lobby.ToggleTabMenu[0].Press();

            // The like toggle on the result screen adds a like for the song just given up; with
            // song 3 unliked, the saved set becomes 2 and 6.
            UIPopupGameResult result = Play.GiveUp(2);
            result.ToggleLikeSong.Press();
            result.OnPressButtonGoToLobby();
            TestGame.Relaunch();
            // Likes must survive the relaunch; Assert.Equal compares sequences in order, so songs
            // 2 and 6 must also come out of dicMusic in that order.
            Assert.Equal(new[] { 2, 6 }, MonoSingleton<SongData>.Inst.dicMusic.Values.Where(m => m.IsLike).Select(m => m.index));
            TestGame.CloseAllPopups();
            TestGame.Find<UILobby>().ToggleTabMenu[1].Press();
            TestGame.Frames(2);
            // The rebuilt liked tab after the relaunch lists the same two songs in the same order.
            Assert.Equal(new[] { 2, 6 }, TestGame.Find<UILobby>().ObjListMenus[1].GetComponentsInChildren<ItemListMusic>().Select(i => i.Index));
        }

        [Fact]
        public void SongsUnlockWithJewelsOrAnAdAndEverySecondUnlockOffersAMusicPack()
        {
            TestGame.ToLobby();
            TestGame.CloseAllPopups();
            // 25 jewels are too few for song 4 (30): the jewel pack is offered instead.
            Song(4).OnPressButtonUnlockJewel();
            Assert.Equal(PopupType.PopupSpecialPack_7, MonoSingleton<PopupManager>.Inst.CurrentPopupType);
            Assert.True(MonoSingleton<SongData>.Inst.dicMusic[4].IsLocked);
            TestGame.CloseAllPopups();

            // Offline, the ad unlock shows the network notice.
            EngineHost.Offline = true;
            Song(3).OnPressButtonUnlockAd();
            Assert.Equal(PopupType.PopupNetworkOffline, MonoSingleton<PopupManager>.Inst.CurrentPopupType);
            TestGame.CloseAllPopups();
            EngineHost.Offline = false;

            // The first unlock of the session plays the song at once.
            Song(3).OnPressButtonUnlockAd();
            WatchAd();
            // The extra 1.2 seconds let the unlock finish and the song open, so the song is
            // unlocked and curMusic names song 3.
            TestGame.Seconds(1.2f);
            Assert.False(MonoSingleton<SongData>.Inst.dicMusic[3].IsLocked);
            Assert.Equal(3, MonoSingleton<SongParser>.Inst.curMusic.index);
            TestGame.Frames(3);
            // Cancelling the start of song 3 leads back to the lobby for the next unlock.
            Play.Game.OnPressButtonStartCancel();
            TestGame.Frames(3);
            TestGame.CloseAllPopups();

            // The second offers a music pack, and the song plays when the offer closes.
            MonoSingleton<PlayerDataManager>.Inst.IncreaseJewel(5);
            Song(4).OnPressButtonUnlockJewel();
            TestGame.Seconds(1.2f);
            Assert.Equal(0, MonoSingleton<PlayerDataManager>.Inst.JewelCount);
            Assert.False(MonoSingleton<SongData>.Inst.dicMusic[4].IsLocked);
            // The offer is a UIPopupSpecialPackSong of type PopupSpecialPack_4, and song 4 only
            // becomes the current music once it has been closed.
            UIPopupSpecialPackSong pack = TestGame.Popup<UIPopupSpecialPackSong>();
            Assert.Equal(PopupType.PopupSpecialPack_4, pack.popupType);
            pack.OnEventClose();
            TestGame.Frames(3);
            Assert.Equal(4, MonoSingleton<SongParser>.Inst.curMusic.index);

            // The step-open song opens once the song before it has two stars.
            Play.Game.OnPressButtonStartCancel();
            TestGame.Frames(3);
            // While song 4 lacks the tier it needs, song 5 still shows its step-open badge.
            Assert.True(Song(5).LockStepOpenBadge.activeSelf);
            // After SetTier(4, 1), opening a song and cancelling returns to the lobby, where the
            // badge on song 5 is expected to be gone.
            MonoSingleton<SongData>.Inst.SetTier(4, 1);
            Play.OpenSong(1);
            Play.Game.OnPressButtonStartCancel();
            TestGame.Frames(3);
            Assert.False(Song(5).LockStepOpenBadge.activeSelf);
        }

        [Fact]
        public void TileCollectionSelectsOwnedTilesAndUnlocksThemByJewelsOrAds()
        {
            TestGame.ToLobby();
            TestGame.CloseAllPopups();
            TestGame.Find<UITopMenu>().uiTileSelector.OnPressTileSelect();
            UIPopupTileCollection collection = TestGame.Popup<UIPopupTileCollection>();
            TestGame.Frames(1);
            ItemListTile[] tiles = collection.GetComponentsInChildren<ItemListTile>().OrderBy(t => t.Index).ToArray();
            // Sorted by Index, tiles[i] holds tile i + 1: tile 2 is selected at start, tile 3
            // still needs both of its two ads, and tile 5 is sold for jewels.
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, tiles.Select(t => t.Index));
            Assert.True(tiles[1].ObjSelectedFrame.activeSelf);
            Assert.Equal("2/2", tiles[2].TextAdCount.text);
            Assert.True(tiles[4].ObjButtonJewel.activeSelf);

            // Selecting owned tile 1 updates the saved tile index, the preview sprite in the top
            // menu and the selection frames, and plays the start sound once.
            tiles[0].OnPressSelectTile();
            Assert.Equal(1, MonoSingleton<PlayerDataManager>.Inst.TileIndex);
            Assert.Equal("LobbyTile1", TestGame.Find<UITopMenu>().uiTileSelector.imgSelectedTile.sprite.name);
            Assert.True(tiles[0].ObjSelectedFrame.activeSelf && !tiles[1].ObjSelectedFrame.activeSelf);
            Assert.Equal(1, TestGame.Logged("SFX: mcpt_ingame_start_cat"));

            // A locked tile, or the one already chosen, shows its name for a moment.
            tiles[5].OnPressSelectTile();
            Assert.Equal(MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("CAT_NAME_6"), collection.TextCurrentTileName.text);
            // After 2.5 seconds the name label goes back to the name of the chosen tile 1.
            TestGame.Seconds(2.5f);
            Assert.Equal(MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("CAT_NAME_1"), collection.TextCurrentTileName.text);
            // Pressing the tile already chosen leaves the selection at 1.
            tiles[0].OnPressSelectTile();
            Assert.Equal(1, MonoSingleton<PlayerDataManager>.Inst.TileIndex);

            // Too few jewels for tile 5 (40) opens the jewel pack offer.
            tiles[4].OnPressBuyByJewel();
            Assert.Equal(PopupType.PopupSpecialPack_7, MonoSingleton<PopupManager>.Inst.CurrentPopupType);
            TestGame.Popup<UIPopupSpecialPack>().byOpenedJewelShop = false;
            TestGame.Popup<UIPopupSpecialPack>().OnEventClose();

            // Tile 3 needs two ads; the second unlocks and selects it.
            tiles[2].OnPressAD();
            WatchAd();
            TestGame.Seconds(1f);
            // After the first ad the counter reads 1/2 and tile 3 is still not owned.
            Assert.Equal("1/2", tiles[2].TextAdCount.text);
            Assert.False(MonoSingleton<TileData>.Inst.OwnedTile(3));
            tiles[2].OnPressAD();
            WatchAd();
            TestGame.Seconds(1f);
            Assert.True(MonoSingleton<TileData>.Inst.OwnedTile(3));
            // The second ad both unlocks tile 3 and makes it the selected tile.
            Assert.Equal(3, MonoSingleton<PlayerDataManager>.Inst.TileIndex);

            // Tile 5 for 40 jewels: the second unlock of the session offers a tile pack.
            MonoSingleton<PlayerDataManager>.Inst.IncreaseJewel(15);
            tiles[4].OnPressBuyByJewel();
            TestGame.Seconds(1f);
            Assert.True(MonoSingleton<TileData>.Inst.OwnedTile(5));
            Assert.Equal(0, MonoSingleton<PlayerDataManager>.Inst.JewelCount);
            // Tile 3 by ads was the first unlock of the session, so this second one opens
            // PopupSpecialPack_1.
            Assert.Equal(PopupType.PopupSpecialPack_1, MonoSingleton<PopupManager>.Inst.CurrentPopupType);

            // After the relaunch the last unlocked tile 5 stays selected and tile 3 stays owned,
            // while tile 4 was never bought.
            TestGame.Relaunch();
            Assert.Equal(5, MonoSingleton<PlayerDataManager>.Inst.TileIndex);
            Assert.True(MonoSingleton<TileData>.Inst.OwnedTile(3));
            Assert.False(MonoSingleton<TileData>.Inst.OwnedTile(4));
        }

        [Fact]
        public void DailyBonusIsFreeFirstThenByAdAndOnlyOnceADay()
        {
            // The current culture is saved and set to en-US so the run starts in a known culture;
            // the finally block below puts the saved one back.
            CultureInfo culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("en-US");
            TestGame.ToLobby();
            UIPopupDailyBonus bonus = TestGame.Find<UIPopupDailyBonus>();
            Assert.True(bonus.ObjButtonClaim.activeSelf && !bonus.ObjButtonViewAD.activeSelf);
            Assert.Equal("+5", bonus.TextRewardJewelCount.text);
            bonus.OnPressClaim();
            TestGame.Frames(1);
            UIPopupRewardJewel reward = TestGame.Find<UIPopupRewardJewel>();
            Assert.Equal("+5", reward.TextRecvedJewelCount.text);
            // 30 = the 25 starting jewels + 5 from the free claim.
            Assert.Equal(30, MonoSingleton<PlayerDataManager>.Inst.JewelCount);

            // The reward popup chains to the next claim, which needs an ad.
            reward.OnEventClose();
            TestGame.Seconds(0.6f);
            bonus = TestGame.Find<UIPopupDailyBonus>();
            Assert.True(bonus.ObjButtonViewAD.activeSelf && bonus.ObjCloseButton.activeSelf);
            Assert.Equal("+10", bonus.TextRewardJewelCount.text);
            // The second claim of the day needs an ad and pays 10, so 30 + 10 = 40.
            bonus.OnPressViewAD();
            WatchAd();
            Assert.Equal(40, MonoSingleton<PlayerDataManager>.Inst.JewelCount);
            TestGame.Find<UIPopupRewardJewel>().OnEventClose();
            TestGame.Seconds(0.6f);
            // After the second claim the daily bonus popup does not come back.
            Assert.Null(TestGame.Find<UIPopupDailyBonus>());

            // The same day there is nothing left to claim, also after the device's region changed;
            // the next day the free claim is back.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            // The culture is restored even if the relaunch throws, so later tests do not run in
            // de-DE.
            try { TestGame.Relaunch(); }
            finally { CultureInfo.CurrentCulture = culture; }
            // The host's exception count stays at zero, so reading the saved claim date under
            // de-DE raised nothing.
            Assert.Equal(0, EngineHost.ExceptionCount);
            Assert.DoesNotContain(PopupType.PopupDailyBonus, TestGame.OpenPopups());
            Assert.Equal(0, MonoSingleton<PlayerDataManager>.Inst.GetDailyBonusRemainCount());
            // Moves the last claim back by one day, written in the invariant culture, so the next
            // launch sees a new day.
            ObscuredPrefs.SetString("LastDailyBonus", System.DateTime.Now.AddDays(-1).ToString(CultureInfo.InvariantCulture));
            TestGame.Relaunch();
            TestGame.Frames(1);
            Assert.True(TestGame.Find<UIPopupDailyBonus>().ObjButtonClaim.activeSelf);
        }

        [Fact]
        public void DailyQuestsCountPlaysAndSharesShowTheBannerAndPayTheirRewards()
        {
            TestGame.ToLobby();
            TestGame.Relaunch();
            QuestManager quests = MonoSingleton<QuestManager>.Inst;
            // The drawn quests are of types 1, 2 and 3 in slot order; the three slots are then
            // pointed at quest sheet rows 2, 5 and 6.
            Assert.Equal(new[] { 1, 2, 3 }, quests.TodayQuestData.questDatas.Select(q => quests.GetQuestSheetCustomData(q.index).Type));
            // Today: Normal play (2), one Endless play (1), share (1).
            quests.TodayQuestData.questDatas[0].index = 2;
            quests.TodayQuestData.questDatas[1].index = 5;
            quests.TodayQuestData.questDatas[2].index = 6;
            TestGame.CloseAllPopups();
            GameObject alarm = quests.objDailyQuestClearAlarm;
            Assert.False(alarm.activeSelf);
            // Opening the popup shares nothing: the share button stays.
            TestGame.Find<UITopMenu>().OnPressButtonDailyQuest();
            TestGame.Frames(1);
            Assert.Equal(0, quests.TodayQuestData.questDatas[2].progress);
            Assert.True(TestGame.Popup<UIPopupDailyQuest>().ObjShareButton.activeSelf);
            TestGame.CloseAllPopups();

            // Sharing asks for confirmation; after OK the share sheet is logged once, the banner
            // shows 1 / 1, the clear alarm lights, and the banner is gone after 3.5 seconds.
            TestGame.Find<UITopMenu>().OnPressButtonShareWithFriends();
            TestGame.Popup<Popup>().OnEventOK();
            TestGame.Frames(1);
            Assert.Equal(1, TestGame.Logged("Share sheet"));
            BannerQuestProgress banner = TestGame.Find<BannerQuestProgress>();
            Assert.Equal("1 / 1", banner.TextProgress.text);
            Assert.True(alarm.activeSelf);
            TestGame.Seconds(3.5f);
            Assert.Null(TestGame.Find<BannerQuestProgress>());
            TestGame.CloseAllPopups();

            // One given-up normal play counts once toward the two-play quest, so progress is 1, 0,
            // 1 after the relaunch.
            Play.GiveUp(2).OnPressButtonGoToLobby();
            // A quest partway done keeps its progress on a relaunch the same day.
            TestGame.Relaunch();
            quests = MonoSingleton<QuestManager>.Inst;
            alarm = quests.objDailyQuestClearAlarm;
            Assert.Equal(new[] { 1, 0, 1 }, quests.TodayQuestData.questDatas.Select(q => q.progress));
            TestGame.CloseAllPopups();
            Play.OpenSong(2);
            // The endless play runs until the continue popup appears, waiting at most 10 seconds;
            // going to the lobby from there counts the endless quest.
            Play.StartRow().OnPressButtonGameStartEndlessMode();
            TestGame.WaitFor(() => TestGame.Popup<UIPopupContinueGame>() != null, 10f);
            TestGame.Popup<UIPopupContinueGame>().OnPressButtonGotoLobby();
            TestGame.Seconds(1f);
            Assert.Equal(new[] { 1, 1, 1 }, quests.TodayQuestData.questDatas.Select(q => q.progress));
            TestGame.Find<UIPopupGameResult>().OnPressButtonGoToLobby();
            TestGame.CloseAllPopups();
            // The second normal play completes the first quest, and its result leads on to the
            // quest popup.
            Play.GiveUp(1).OnPressButtonGoToLobby();
            TestGame.Frames(1);

            // The quest popup opens after a result with rewards to claim.
            UIPopupDailyQuest popup = TestGame.Find<UIPopupDailyQuest>();
            Assert.NotNull(popup);
            Assert.True(popup.ObjButtonsClaim.All(b => b.activeSelf));
            int jewels = MonoSingleton<PlayerDataManager>.Inst.JewelCount;
            // Each claim opens a reward popup that also offers an ad; closing it takes only the
            // base reward, and the next claim waits 0.6 seconds.
            for (int i = 0; i < 3; i++)
            {
                popup.OnPressRecvRewardQuest(i);
                UIPopupRewardJewel reward = TestGame.Popup<UIPopupRewardJewel>();
                Assert.True(reward.ObjButtonByAD.activeSelf);
                reward.OnEventClose();
                TestGame.Seconds(0.6f);
            }
            // The three quests pay 5, 10 and 20 jewels; the all-complete reward is shown next and
            // the alarm stays on.
            Assert.Equal(jewels + 5 + 10 + 20, MonoSingleton<PlayerDataManager>.Inst.JewelCount);
            Assert.True(popup.ObjsActiveByAllComplete[0].activeSelf);
            Assert.True(alarm.activeSelf);

            // The all-complete reward, doubled by an ad.
            popup.OnPressRecvRewardAllCompleteByAD();
            WatchAd();
            // jewels + 35 from the quests + 20 from the all-complete reward taken through the ad;
            // once it is claimed the alarm goes off.
            Assert.Equal(jewels + 35 + 20, MonoSingleton<PlayerDataManager>.Inst.JewelCount);
            Assert.False(alarm.activeSelf);
            Assert.True(quests.TodayQuestData.isAllCompleteRecvReward);

            // Back on another day, a new set is drawn.
            ObscuredPrefs.SetString("LastDailyQuestDate", System.DateTime.Now.AddDays(-1).ToString(CultureInfo.InvariantCulture));
            EngineHost.SendToAll("OnApplicationPause", false);
            Assert.False(quests.TodayQuestData.isAllCompleteRecvReward);
            Assert.All(quests.TodayQuestData.questDatas, q => Assert.Equal(0, q.progress));
        }

        [Fact]
        public void EachLaunchDrawsItsOwnDailyQuestsAndEveryQuestCanCome()
        {
            var seen = new HashSet<int>();
            // Boots unseeded until every row of the quest sheet has been drawn at least once;
            // after 40 launches the assert fails and lists the quests seen so far.
            for (int launch = 0; seen.Count < Resources.Load<QuestSheet>("QuestSheet").dataArray.Length; launch++)
            {
                Assert.True(launch < 40, "quests drawn: " + string.Join(", ", seen));
                TestGame.Boot(seed: null);
                TestGame.Frames(1);
                seen.UnionWith(MonoSingleton<QuestManager>.Inst.TodayQuestData.questDatas.Select(q => q.index));
            }
        }

        [Fact]
        public void FreeJewelsByAdThenAFiveMinuteWait()
        {
            TestGame.ToLobby();
            TestGame.CloseAllPopups();
            UITopMenu menu = TestGame.Find<UITopMenu>();
            // Before the widget is up the jewel button opens the shop.
            menu.OnPressButtonJewelShop();
            Assert.Equal(PopupType.PopupJewelShopDiscount, MonoSingleton<PopupManager>.Inst.CurrentPopupType);
            TestGame.CloseAllPopups();

            // After one play the free-jewel widget is up with its free button, and the rewarded-ad
            // prompt for scene Free_Jewel_Lobby is logged once.
            Play.GiveUp(1).OnPressButtonGoToLobby();
            TestGame.CloseAllPopups();
            UIFreeJewelByTime widget = menu.objJewelTimeBonus.GetComponent<UIFreeJewelByTime>();
            Assert.True(widget.ObjButtonFree.activeSelf);
            Assert.Equal(1, TestGame.Logged("ca_ad_rv_prompt {ca_scene=Free_Jewel_Lobby}"));
            int jewels = MonoSingleton<PlayerDataManager>.Inst.JewelCount;

            // The jewel button plays the ad while the widget is up.
            menu.OnPressButtonJewelShop();
            WatchAd();
            // The ad pays 5 jewels, shown in the reward popup, and the widget switches to its
            // countdown.
            Assert.Equal(jewels + 5, MonoSingleton<PlayerDataManager>.Inst.JewelCount);
            Assert.Equal("+5", TestGame.Find<UIPopupRewardJewel>().TextRecvedJewelCount.text);
            Assert.True(widget.ObjButtonRemainTime.activeSelf && !widget.ObjButtonFree.activeSelf);
            // The remaining time is matched as mm:ss beginning with 04 or 05, so a moment passing
            // after the claim still matches.
            Assert.Matches("^0[45]:[0-5][0-9]$", widget.TextRemainTime.text);

            // Five minutes later it is free again.
            ObscuredPrefs.SetString("LastRecvFreeJewel", System.DateTime.Now.AddMinutes(-5).ToString(CultureInfo.InvariantCulture));
            TestGame.Relaunch();
            // As before the relaunch, a play is given up first so the widget is up when its free
            // button is checked.
            Play.GiveUp(1).OnPressButtonGoToLobby();
            TestGame.Frames(1);
            Assert.True(TestGame.Find<UITopMenu>().objJewelTimeBonus.GetComponent<UIFreeJewelByTime>().ObjButtonFree.activeSelf);
        }

        [Fact]
        public void TopMenuSoundCreditsLeaderboardAndVipMail()
        {
            TestGame.ToLobby();
            TestGame.CloseAllPopups();
            UITopMenu menu = TestGame.Find<UITopMenu>();
            // With sound off, opening the credits adds no SFX line to the log.
            menu.toggleSound.Press();
            Assert.True(SoundManager.Instance.offTheSFX);
            int sounds = TestGame.Logged("SFX:");
            menu.OnPressButtonCredits();
            Assert.Equal(sounds, TestGame.Logged("SFX:"));
            Assert.Equal(PopupType.PopupCredit, MonoSingleton<PopupManager>.Inst.CurrentPopupType);
            TestGame.CloseAllPopups();
            Assert.False(menu.objVIPMail.activeSelf);

            // Thirty rewarded ads bring the VIP mail button.
            PlayerPrefs.SetInt(MonoSingleton<AppEventManager>.Inst.KEY_PLAYER_TOTAL_REWARD_AD_COUNT, 30);
            TestGame.Relaunch();
            menu = TestGame.Find<UITopMenu>();
            Assert.False(MonoSingleton<PlayerDataManager>.Inst.IsOnSoundEffect);
            Assert.True(SoundManager.Instance.offTheSFX);
            Assert.False(menu.toggleSound.isOn);
            Assert.Equal(0, TestGame.Logged("SFX:"));
            Assert.True(menu.objVIPMail.activeSelf);
            menu.OnPressVIPMail();
            // The VIP mail button opens a mailto link with a subject through Application.OpenURL,
            // checked by its logged line.
            Assert.Equal(1, TestGame.Logged("Application.OpenURL: mailto:support@studio.example?subject="));

            // The leaderboard signs in first when needed, then opens.
            MonoSingleton<GPGSManager>.Inst.LogOut();
            menu.OnPressButtonRank();
            Assert.True(MonoSingleton<GPGSManager>.Inst.IsLogin);
            Assert.Equal(1, TestGame.Logged("Play Games leaderboard screen opened"));
        }
    }
}
