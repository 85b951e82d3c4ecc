/*
 * Plays whole rounds through the Play helper and checks the score, tempo, tiers, bonus time,
 * revive popups and pause handling that follow. Each test goes to the lobby, opens a song, presses
 * a start button on the start row and lets Play.Until tap rows until a chosen game state is
 * reached. Once the condition holds Until stops tapping, so the next row goes by untapped and the
 * game fails; several tests rely on that to reach the continue popup. Checks read GameManager
 * fields and popups directly, and most tests end by asserting that EngineHost counted no
 * exceptions.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PlayTests
    {
        [Fact]
        public void NormalPlayScoresTilesRaisesTiersRunsTheBonusAndShowsTheResult()
        {
            TestGame.ToLobby();
            Play.OpenSong(1);
            // OpenSong has to have loaded the game scene before any of the Play helpers can find
            // GameManager or the rows.
            Assert.Equal(SceneType.Game, MonoSingleton<SceneControlManager>.Inst.CurrentSceneType);
            // Song 1 has no endless start button here, while song 2 after a relaunch does in the
            // endless test.
            Assert.False(Play.StartRow().buttonStartEndless.activeSelf);
            // Kept in a local so later checks do not search the scene again through Play.Game.
            GameManager Game = Play.Game;
            Play.StartRow().OnPressButtonGameStart();
            Assert.True(Game.isPlaying);

            // One row height scrolls by per note interval.
            TestGame.Frames(1);
            float y = Game.tileRowContainer.localPosition.y;
            TestGame.Frames(15);
            // Fifteen frames at the 60 frames a second that Until also counts with are 0.25 s, so
            // with a note interval of 0.5 s the container would move down 285 * 0.25 / 0.5 = 142.5
            // units; the check allows a difference in the first decimal place.
            Assert.Equal(-285f * 15f / 60f / Game.IntervalOfCreatingTime, Game.tileRowContainer.localPosition.y - y, 1);

            // A target further up is not the row to play: the tap is ignored.
            Tile later = Play.Rows().Where(r => r.currentRow > Game.clearRow).SelectMany(r => r.tiles).First(t => t.isTargetTile);
            // Tap sends only a pointer-down to the tile's own handler, so the game alone decides
            // how to treat a tile above clearRow.
            Play.Tap(later);
            // The tile staying a target while play goes on shows the tap neither cleared it nor
            // failed the game.
            Assert.True(later.isTargetTile && Game.isPlaying);

            // Until taps each row as it reaches clearRow and takes any bonus tile on the way,
            // stopping at the first tier, where the score is 3 and the first star shows.
            Play.Until(() => Game.tier == 0);
            Assert.Equal(3, Game.curScore);
            Assert.Equal(3, Game.savedJewel);
            Assert.Equal(130f, Game.curBPM);
            Assert.True(Game.ObjTierStar[0].activeSelf);

            // Taps go on until bonus time begins, which here is at tier 2 with the tempo raised
            // from 130 to 150.
            Play.Until(() => Game.isBonusPlaying);
            Assert.Equal(2, Game.tier);
            Assert.Equal(150f, Game.curBPM);
            Assert.Equal(MonoSingleton<LocalizingStringManager>.Inst.GetLangValue("GAME_TEXT_BONUS_TIME"), Game.textDesc.text);
            int jewels = Game.savedJewel;
            // Bonus tiles taken during bonus time add to savedJewel, so the count must grow by the
            // time the result popup opens.
            Play.Until(() => TestGame.Popup<UIPopupGameResult>() != null);
            Assert.True(Game.savedJewel > jewels);

            // A held 2-row tile scores 3 and a 3-row tile 5: 21 + 3 + 5.
            Assert.Equal(29, Game.curScore);
            // The player starts with 25 jewels; the round's savedJewel must be added to that once
            // the result has led back to the lobby.
            int paid = 25 + Game.savedJewel;
            TestGame.Seconds(1f);
            Assert.NotNull(TestGame.Find<SceneLobby>());
            Assert.Equal(paid, MonoSingleton<PlayerDataManager>.Inst.JewelCount);
            Assert.Equal("29", TestGame.Find<UIPopupGameResult>().textScore.text);
            // Any exception thrown during the whole round fails the test here, even if every state
            // above looked right.
            Assert.Equal(0, EngineHost.ExceptionCount);
        }

        [Fact]
        public void EndlessPlayStartsAtTheRushTempoAndGoesOnPastTheBonusToCrowns()
        {
            TestGame.ToLobby();
            TestGame.Relaunch();
            // Song 2 after a relaunch shows the endless start button checked next.
            Play.OpenSong(2);
            GameManager Game = Play.Game;
            Assert.True(Play.StartRow().buttonStartEndless.activeSelf);
            Play.StartRow().OnPressButtonGameStartEndlessMode();
            // Endless mode skips the slower opening tempo and starts at 155.
            Assert.Equal(155f, Game.curBPM);

            Play.Until(() => Game.isBonusPlaying);
            // Three raises of 5 from 155 give 170 at the start of bonus time.
            Assert.Equal(155f + 3 * 5f, Game.curBPM);
            // Unlike normal mode, play continues after bonus time instead of opening the result.
            Play.Until(() => !Game.isBonusPlaying);
            Play.Until(() => Game.tier == 3);
            Assert.Null(TestGame.Popup<UIPopupGameResult>());
            // At tier 3 the first crown replaces the first star.
            Assert.True(Game.ObjTierCrown[0].activeSelf && !Game.ObjTierStar[0].activeSelf);

            // No bonus row is left over to clear the rows of the second pass before they are tapped.
            Play.Until(() => Game.tier == 5);
            // Reaching tier 5 must not have ended the game; after it, Until no longer taps, so the
            // next row is missed and play has to stop within 6 s.
            Assert.True(Game.isPlaying);
            TestGame.WaitFor(() => !Game.isPlaying, 6f);
            Assert.Equal(0, EngineHost.ExceptionCount);
        }

        [Fact]
        public void FailingOffersFreeThenAdThenJewelRevivesAndRunningOutEndsTheGame()
        {
            TestGame.ToLobby();
            Play.OpenSong(1);
            GameManager Game = Play.Game;
            Play.StartRow().OnPressButtonGameStart();

            // A wrong tap fails; the continue popup opens two seconds later and counts down 8 s.
            Play.TapNextRow();
            // The first row was cleared just before, so this taps a non-target tile of the new row
            // to clear and fails at once.
            Play.Tap(Play.Rows().First(r => r.currentRow == Game.clearRow).tiles.First(t => !t.isTargetTile));
            Assert.False(Game.isPlaying);
            // 1.9 s shows no popup and 0.2 s more passes the 2 s delay.
            TestGame.Seconds(1.9f);
            Assert.Null(TestGame.Popup<UIPopupContinueGame>());
            TestGame.Seconds(0.2f);
            UIPopupContinueGame popup = TestGame.Popup<UIPopupContinueGame>();
            // The first failure offers only the free revive, not the jewel one.
            Assert.True(popup.objReviveForFree.activeSelf && !popup.objReviveForJewel.activeSelf);
            Assert.Equal("8", popup.textRemainTime.text);
            popup.OnPressOneTimeFree();
            TestGame.Frames(2);
            // Each revive raises retryCount: 1 after the free one, 2 after the ad.
            Assert.Equal(1, Game.retryCount);
            // A revive puts the start button back on a row, and play waits until it is pressed.
            TileRow resume = Play.Rows().Single(r => r.buttonStartNormal.activeSelf);
            resume.OnPressButtonGameStart();
            Assert.True(Game.isPlaying);

            // Past a tier, a missed row fails: the ad revive plays the ad, then resumes.
            Play.Until(() => Game.tier == 0);
            // After tier 0, Until stops tapping, so this waits for the missed row that fails the
            // game.
            TestGame.WaitFor(() => !Game.isPlaying, 6f);
            TestGame.Seconds(2.1f);
            popup = TestGame.Popup<UIPopupContinueGame>();
            Assert.False(popup.objReviveForFree.activeSelf);
            // The second revive's jewel price is 10; it becomes 20 and then 40 on the later
            // failures.
            Assert.Equal("x10", popup.textPriceOfRevive.text);
            popup.OnPressButtonReviveForAD();
            UIPopupRewardAd ad = TestGame.Popup<UIPopupRewardAd>();
            // The ad's close button is only checked after 3.1 s of waiting.
            TestGame.Seconds(3.1f);
            Assert.True(ad.btnClose.activeSelf);
            ad.OnEventClose();
            TestGame.Frames(2);
            Assert.Equal(2, Game.retryCount);
            Assert.True(MonoSingleton<UIManager>.Inst.WatchedADInGamePlay);
            Play.Rows().Single(r => r.buttonStartNormal.activeSelf).OnPressButtonGameStart();

            // The jewel revive costs 20 now; with 25 jewels it is paid once.
            TestGame.WaitFor(() => !Game.isPlaying, 6f);
            TestGame.Seconds(2.1f);
            TestGame.Popup<UIPopupContinueGame>().OnPressButtonReviveForJewel();
            TestGame.Frames(2);
            // 25 jewels minus the 20 paid leaves 5.
            Assert.Equal(5, MonoSingleton<PlayerDataManager>.Inst.JewelCount);
            Play.Rows().Single(r => r.buttonStartNormal.activeSelf).OnPressButtonGameStart();

            // Too few jewels for 40: the jewel pack offer opens and the countdown stops.
            TestGame.WaitFor(() => !Game.isPlaying, 6f);
            TestGame.Seconds(2.1f);
            popup = TestGame.Popup<UIPopupContinueGame>();
            popup.OnPressButtonReviveForJewel();
            // With 5 jewels the price of 40 cannot be paid, so the balance stays and the pack
            // offer becomes the current popup.
            Assert.Equal(5, MonoSingleton<PlayerDataManager>.Inst.JewelCount);
            Assert.Equal(PopupType.PopupSpecialPack_7, MonoSingleton<PopupManager>.Inst.CurrentPopupType);
            // Nine seconds is longer than the 8 s countdown, so a running countdown would have
            // ended the game by now.
            TestGame.Seconds(9f);
            Assert.NotNull(popup);
            // The back presses close the pack offer and then the continue popup.
            TestGame.Back();
            TestGame.Back();
            TestGame.Back();

            // The back key on the continue popup goes to the result and the lobby.
            Assert.Null(TestGame.Find<UIPopupContinueGame>());
            Assert.NotNull(TestGame.Popup<UIPopupGameResult>());
            TestGame.Seconds(1f);
            Assert.NotNull(TestGame.Find<SceneLobby>());
            Assert.Equal(0, EngineHost.ExceptionCount);
        }

        [Fact]
        public void AMissedRowFailsAndTheCountdownEndsTheGame()
        {
            TestGame.ToLobby();
            Play.OpenSong(2);
            GameManager Game = Play.Game;
            Play.StartRow().OnPressButtonGameStart();
            // No row is tapped, so the first row goes by and play stops.
            TestGame.WaitFor(() => !Game.isPlaying, 6f);
            // The revive sound is logged exactly once when the continue popup opens.
            Assert.Equal(1, TestGame.Logged("SFX: mcpt_ingame_popup_revive"));
            // 2 s delay plus the 8 s countdown is 10 s; 10.5 s lets the countdown run out with no
            // choice made.
            TestGame.Seconds(10.5f);
            // Only one result popup may be open after the countdown ends the game.
            Assert.Single(TestGame.OpenPopups(), PopupType.PopupGameResult);
            Assert.NotNull(TestGame.Find<SceneLobby>());
        }

        [Fact]
        public void LeavingTheAppPausesOnTheCurrentRowAndTheResumeButtonGoesOn()
        {
            TestGame.ToLobby();
            // Cancelling at the start row goes back to the lobby.
            Play.OpenSong(2);
            // Cancel on the start row leaves the game scene entirely, so GameManager is gone
            // afterwards.
            Play.Game.OnPressButtonStartCancel();
            TestGame.Frames(3);
            Assert.NotNull(TestGame.Find<SceneLobby>());
            Assert.Null(TestGame.Find<GameManager>());

            Play.OpenSong(1);
            GameManager Game = Play.Game;
            Play.StartRow().OnPressButtonGameStart();
            Play.TapNextRow();
            // Ten frames let the rows scroll after the first row is cleared, so clearRow is read
            // while play is underway.
            TestGame.Frames(10);
            int row = Game.clearRow;
            // Pausing the app stops play and puts a resume button on the row that was to be
            // cleared next.
            EngineHost.SendToAll("OnApplicationPause", true);
            Assert.False(Game.isPlaying);
            TileRow resume = Play.Rows().Single(r => r.buttonStartNormal.activeSelf);
            Assert.Equal(row, resume.currentRow);
            // A resumed game offers only the normal start, never the endless one.
            Assert.False(resume.buttonStartEndless.activeSelf);
            EngineHost.SendToAll("OnApplicationPause", false);
            // Returning to the app does not resume by itself, even after 2 s.
            TestGame.Seconds(2f);
            Assert.False(Game.isPlaying);
            resume.OnPressButtonGameStart();
            Assert.True(Game.isPlaying);
            // More than four further rows must clear after the resume for the test to pass.
            Play.Until(() => Game.clearRow > row + 4);
            Assert.Equal(0, EngineHost.ExceptionCount);
        }
    }
}
