/*
 * Parses the first shipped song with the SongParser singleton and checks its six tier score
 * thresholds, tempos, duration and chord lookups by index. GetChords gives one chord at 0, a
 * 3-size tile at 30 and null at 31, past the last. Within 30 frames the test expects the Game
 * scene to be current with a GameManager in it.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class SongParserTests
    {
        [Fact]
        public void ShippedSongParsesIntoChordsAndSixTierThresholds()
        {
            TestGame.ToLobby();
            SongParser parser = MonoSingleton<SongParser>.Inst;
            Music music = MonoSingleton<SongData>.Inst.dicMusic[1];

            parser.ParseTheSong(music.musicFile, music);

            Assert.Equal(new[] { 3, 14, 26, 29, 52, 78 }, parser.listScoreByEachTier);
            Assert.Equal(3, parser.listUpgradePointOfTier.Count);
            Assert.Equal(120, parser.bpm);
            Assert.Equal(150, parser.rushBPM);
            Assert.Equal(13.0, parser.durationOfSong);
            Assert.Single(parser.GetChords(0));
            Assert.Equal(3, parser.GetChords(30).Single().SizeOfTile);
            Assert.Null(parser.GetChords(31));
            TestGame.Seconds(0.5f);
            Assert.Equal(SceneType.Game, MonoSingleton<SceneControlManager>.Inst.CurrentSceneType);
            Assert.NotNull(TestGame.Find<GameManager>());
        }
    }
}
