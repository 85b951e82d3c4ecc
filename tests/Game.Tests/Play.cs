using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Plays the game scene as a player's fingers would: taps the target tiles of the row to clear,
    /// holds long tiles to their end, and taps the bonus tiles.
    /// </summary>
    static class Play
    {
        // Found, not made: MonoSingleton would make a new one once the game scene is gone.
        public static GameManager Game { get { return TestGame.Find<GameManager>(); } }

        /// <summary>From the lobby: closes its popups and plays a song from the list.</summary>
        public static void OpenSong(int index)
        {
            TestGame.CloseAllPopups();
            TestGame.Find<UILobby>().ObjListMenus[0].GetComponentsInChildren<ItemListMusic>().Single(i => i.Index == index).OnPressButtonPlay();
            TestGame.Frames(3);
            if (TestGame.Popup<UIPopupTutorial>() != null) TestGame.Popup<UIPopupTutorial>().OnEventClose();
            TestGame.Frames(1);
        }

        public static TileRow StartRow()
        {
            return Rows().Single(r => r.buttonStartNormal.activeSelf);
        }

        public static IEnumerable<TileRow> Rows()
        {
            return Game.tileRowContainer.GetComponentsInChildren<TileRow>();
        }

        public static void Tap(Tile tile)
        {
            tile.OnPointerDown(new PointerEventData(EventSystem.current));
        }

        /// <summary>Taps the targets of the row to clear; long tiles are held until they are full.</summary>
        public static void TapNextRow()
        {
            TileRow row = Rows().First(r => r.currentRow == Game.clearRow && r.tiles.Any(t => t.isTargetTile));
            List<Tile> targets = row.tiles.Where(t => t.isTargetTile).ToList();
            foreach (Tile tile in targets) Tap(tile);
            if (row.longestTileSize > 1)
            {
                TestGame.Seconds(Game.IntervalOfCreatingTime * row.longestTileSize + 0.1f);
                foreach (Tile tile in targets) tile.OnPointerUp(new PointerEventData(EventSystem.current));
            }
        }

        /// <summary>Plays until the condition holds: every row is tapped in time, every bonus tile taken.</summary>
        public static void Until(Func<bool> condition, float timeoutSeconds = 60f)
        {
            for (int frame = 0; !condition(); frame++)
            {
                Assert.True(frame < timeoutSeconds * 60f, "the game did not get there");
                if (Game && Game.isPlaying)
                {
                    foreach (Tile bonus in Rows().SelectMany(r => r.tiles).Where(t => t.isTargetTile && Bonus(t)).ToList()) Tap(bonus);
                    if (Rows().Any(r => r.currentRow == Game.clearRow && r.tiles.Any(t => t.isTargetTile && !Bonus(t)))) TapNextRow();
                }
                TestGame.Frames(1);
            }
        }

        /// <summary>Starts the song, lets a target pass and goes to the lobby from the continue popup.</summary>
        public static UIPopupGameResult GiveUp(int song)
        {
            OpenSong(song);
            StartRow().OnPressButtonGameStart();
            TestGame.WaitFor(() => TestGame.Popup<UIPopupContinueGame>() != null, 10f);
            TestGame.Popup<UIPopupContinueGame>().OnPressButtonGotoLobby();
            TestGame.Seconds(1f);
            return TestGame.Find<UIPopupGameResult>();
        }

        static bool Bonus(Tile tile)
        {
            return (bool)typeof(Tile).GetField("isBonusTile", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(tile);
        }
    }
}
