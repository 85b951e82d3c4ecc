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

            Assert.Equal(new[] { 5, 9, 15, 20, 30, 45 }, parser.listScoreByEachTier);
            Assert.Equal(3, parser.listUpgradePointOfTier.Count);
            Assert.Equal(120, parser.bpm);
            Assert.Equal(150, parser.rushBPM);
            Assert.Equal(5.5, parser.durationOfSong);
            Assert.Single(parser.GetChords(0));
            Assert.Equal(3, parser.GetChords(14).Single().SizeOfTile);
            Assert.Null(parser.GetChords(15));
            TestGame.Seconds(0.5f);
            Assert.Equal(SceneType.Game, MonoSingleton<SceneControlManager>.Inst.CurrentSceneType);
            Assert.NotNull(TestGame.Find<GameManager>());
        }
    }
}
