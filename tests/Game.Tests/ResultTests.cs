/*
 * Plays rounds up to the result popup and checks what the result does: the counting score, jewel
 * pay, ad doubling, quest progress, best score and tier, interstitial and rate-prompt pacing, and
 * the recommended song. The quest tests set today's quest sheet rows directly and read progress
 * back through QuestManager. The last test boots a separate song test scene against a song file it
 * writes for the test and deletes again.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ResultTests
    {
        /// <summary>
        /// Finds today's quest whose sheet row has the given clear type; Single throws if none or
        /// more than one matches.
        /// </summary>
        static QuestData Quest(QuestClearType type)
        {
            return MonoSingleton<QuestManager>.Inst.TodayQuestData.questDatas.Single(q => MonoSingleton<QuestManager>.Inst.GetQuestSheetCustomData(q.index).questClearType == type);
        }

        [Fact]
        public void ResultCountsUpPaysJewelsCreditsQuestsAndKeepsOnlyBetterScores()
        {
            TestGame.ToLobby();
            // Today's quests: play songs, the star count, play in Normal mode (sheet rows 7, 3, 2).
            var quests = MonoSingleton<QuestManager>.Inst.TodayQuestData.questDatas;
            // Setting the sheet row indexes by hand fixes which quests are active, whatever the
            // day's draw was.
            quests[0].index = 7;
            quests[1].index = 3;
            quests[2].index = 2;
            Play.OpenSong(1);
            Play.StartRow().OnPressButtonGameStart();
            Play.Until(() => TestGame.Find<UIPopupGameResult>() != null);
            UIPopupGameResult result = TestGame.Find<UIPopupGameResult>();
            // The score starts at 0 and counts up to 29 within half a second.
            Assert.Equal("0", result.textScore.text);
            TestGame.Seconds(0.5f);
            Assert.Equal("29", result.textScore.text);
            // The reward is whatever the player holds above the 25 jewels they started with.
            int reward = MonoSingleton<PlayerDataManager>.Inst.JewelCount - 25;
            Assert.Equal("+" + reward, result.textRewardJewel.text);
            Assert.Equal(29, MonoSingleton<SongData>.Inst.dicMusic[1].HighestScore);
            Assert.Equal(2, MonoSingleton<SongData>.Inst.dicMusic[1].Tier);
            // One song played, three stars from reaching tier 2, and one Normal play.
            Assert.Equal(new[] { 1, 3, 1 }, quests.Select(q => q.progress));

            // Double by ad: the ad's close pays up to 10 more.
            result.OnPressDoubleJewelByAD();
            TestGame.Seconds(3.1f);
            TestGame.Popup<UIPopupRewardAd>().OnEventClose();
            TestGame.Frames(2);
            // The ad pays the reward again but at most 10: a reward of 6 gives 25 + 6 + 6 = 37, a
            // reward of 14 gives 25 + 14 + 10 = 49.
            Assert.Equal(25 + reward + System.Math.Min(10, reward), MonoSingleton<PlayerDataManager>.Inst.JewelCount);

            result.ToggleLikeSong.Press();
            // The like toggle on the result sets the song's like flag.
            Assert.True(MonoSingleton<SongData>.Inst.dicMusic[1].IsLike);
            result.OnPressButtonGoToLobby();
            TestGame.CloseAllPopups();

            // A worse play keeps the best score and tier; a hard play counts for no Normal quest.
            result = Play.GiveUp(1);
            Assert.Equal(29, MonoSingleton<SongData>.Inst.dicMusic[1].HighestScore);
            // Best score and tier stay at 29 and 2 after the weaker round.
            Assert.Equal(2, MonoSingleton<SongData>.Inst.dicMusic[1].Tier);
            // The like toggle is hidden on this result.
            Assert.False(result.ToggleLikeSong.gameObject.activeSelf);
            // The play count rises to 2 and the star quest stays at 3.
            Assert.Equal(new[] { 2, 3, 2 }, quests.Select(q => q.progress));
            Assert.Equal(0, EngineHost.ExceptionCount);
        }

        [Fact]
        public void ACrownCountsForTheCrownQuest()
        {
            TestGame.ToLobby();
            TestGame.Relaunch();
            // Quest slot 1 gets sheet row 4; Quest then finds it by its crown clear type.
            MonoSingleton<QuestManager>.Inst.TodayQuestData.questDatas[1].index = 4;
            Play.OpenSong(2);
            GameManager game = Play.Game;
            Play.StartRow().OnPressButtonGameStartEndlessMode();
            Play.Until(() => game.tier == 3);
            // After tier 3, Until stops tapping, so the next missed row opens the continue popup.
            TestGame.WaitFor(() => TestGame.Popup<UIPopupContinueGame>() != null, 12f);
            TestGame.Popup<UIPopupContinueGame>().OnPressButtonGotoLobby();
            TestGame.Frames(2);
            Assert.Equal(1, Quest(QuestClearType.GET_SONG_CROWN_COUNT).progress);
            // Crediting the quest shows the quest progress banner.
            Assert.NotNull(TestGame.Find<BannerQuestProgress>());
        }

        [Fact]
        public void RetryRecommendationInterstitialPacingAndTheRatePrompt()
        {
            TestGame.ToLobby();
            TestGame.Relaunch();
            PlayerDataManager player = MonoSingleton<PlayerDataManager>.Inst;

            // Plays 1 and 2 (retry): the second result shows the interstitial, pacing 2 then 3.
            UIPopupGameResult result = Play.GiveUp(2);
            result.OnPressButtonRetry();
            TestGame.Frames(3);
            Assert.NotNull(Play.Game);
            Assert.Equal(0, TestGame.Logged("AD_INTERSTITIAL_WATCHING_STARTED"));
            Play.StartRow().OnPressButtonGameStart();
            TestGame.WaitFor(() => TestGame.Popup<UIPopupContinueGame>() != null, 10f);
            TestGame.Popup<UIPopupContinueGame>().OnPressButtonGotoLobby();
            TestGame.Frames(2);
            // Only after the second result is the interstitial watching event logged, once.
            Assert.Equal(1, TestGame.Logged("AD_INTERSTITIAL_WATCHING_STARTED"));
            Assert.Equal(PopupType.PopupInterstitialAd, MonoSingleton<PopupManager>.Inst.CurrentPopupType);
            TestGame.Popup<UIPopupInterstitialAd>().OnEventClose();

            // An interstitial that could not load (offline) is tried again at the next result.
            EngineHost.Offline = true;
            TestGame.Seconds(1.5f);
            TestGame.Find<UIPopupGameResult>().OnPressButtonGoToLobby();
            TestGame.CloseAllPopups();
            Play.GiveUp(2).OnPressButtonGoToLobby();
            TestGame.CloseAllPopups();
            // The third result still brings no rate prompt.
            Assert.Equal(0, TestGame.Logged("Rate dialog"));
            Play.GiveUp(2).OnPressButtonGoToLobby();
            TestGame.CloseAllPopups();
            // The fourth play of the session asked for a rating.
            Assert.Equal(1, TestGame.Logged("Rate dialog"));
            Play.OpenSong(2);
            Play.StartRow().OnPressButtonGameStart();
            TestGame.WaitFor(() => TestGame.Popup<UIPopupContinueGame>() != null, 10f);
            // Back online before the fifth result.
            EngineHost.Offline = false;
            TestGame.Popup<UIPopupContinueGame>().OnPressButtonGotoLobby();
            TestGame.Seconds(1.5f);
            // The interstitial event count stays at 1 at this point.
            Assert.Equal(1, TestGame.Logged("AD_INTERSTITIAL_WATCHING_STARTED"));
            result = TestGame.Find<UIPopupGameResult>();

            // The recommended song is another one; a locked one is unlocked, then played.
            Music recommended = MonoSingleton<SongData>.Inst.dicMusic.Values.Single(m => m.musicTitle == result.textRecommendSongTitle.text);
            Assert.NotEqual(2, recommended.index);
            // A locked free song is unlocked by a reward ad, a priced one by jewels given just
            // beforehand, and an unlocked one is simply played.
            if (recommended.IsLocked && recommended.price == 0)
            {
                result.OnPressButtonRecommendUnlockAd();
                TestGame.Seconds(3.1f);
                TestGame.Popup<UIPopupRewardAd>().OnEventClose();
            }
            else if (recommended.IsLocked)
            {
                player.IncreaseJewel(recommended.price);
                result.OnPressButtonRecommendSongUnlockJewel();
            }
            else result.OnPressButtonRecommendSongPlay();
            // Taking the recommended song brings the interstitial event count to 2.
            Assert.Equal(2, TestGame.Logged("AD_INTERSTITIAL_WATCHING_STARTED"));
            TestGame.Frames(3);
            Assert.False(recommended.IsLocked);
            // The recommended song is the one now loaded for play.
            Assert.Same(recommended, MonoSingleton<SongParser>.Inst.curMusic);
            Assert.NotNull(Play.Game);
            Assert.Equal(0, EngineHost.ExceptionCount);
        }

        [Fact]
        public void SongTestToolReportsAFoundAMissingAndAWrongTierCountFile()
        {
            // Writes a copy of music_1 with an extra tier marker note after the first C0 note.
            string wrong = Path.Combine(Application.dataPath, "Resources", "four_tiers.txt");
            File.WriteAllText(wrong, File.ReadAllText(Path.Combine(Application.dataPath, "Resources", "music_1.txt"))
                .Replace("{\"name\": \"C0\", \"time\": 2, \"duration\": 0.25},", "{\"name\": \"C0\", \"time\": 2, \"duration\": 0.25}, {\"name\": \"T-1\", \"time\": 2, \"duration\": 0},"));
            try
            {
                // Boots the test tool scene instead of the game.
                TestGame.Boot("TestTool");
                TestGame.Frames(2);
                SongParser parser = TestGame.Find<SongParser>();
                // With the input still empty, the tool shows its missing-file message.
                Assert.Equal("파일이 없어요.", parser.feedback.text);
                // Setting the input field's text makes the tool read the file and update the
                // feedback.
                parser.inputField.text = "music_2";
                Assert.Equal("굿!", parser.feedback.text);
                // A valid song file gives six tier score entries.
                Assert.Equal(6, parser.listScoreByEachTier.Count);
                parser.inputField.text = "music_9";
                Assert.Equal("파일이 없어요.", parser.feedback.text);
                parser.inputField.text = "four_tiers";
                // The extra tier marker makes the tool report a tier count problem.
                Assert.Equal("티어를 확인해주세요.", parser.feedback.text);
                TestGame.Frames(3);
                Assert.NotNull(TestGame.Find<SceneTestTool>());
                Assert.Equal(0, EngineHost.ExceptionCount);
            }
            finally { File.Delete(wrong); }
        }
    }
}
