/*
 * Checks the jewel balance: a spend larger than the balance is refused, an exact spend reaches
 * zero, and the balance survives a relaunch.
 */
using Xunit;

namespace Game.Tests
{
    public class PlayerDataTests
    {
        [Fact]
        public void JewelsAreSpentAndEarnedAndKeptButNeverBelowZero()
        {
            TestGame.ToLobby();
            PlayerDataManager player = MonoSingleton<PlayerDataManager>.Inst;
            Assert.Equal(25, player.JewelCount);

            // 30 is more than the 25 held, so the spend returns false and nothing is taken.
            Assert.False(player.DecreaseJewel(30, AppEventManager.Category.Unlock_Song));
            Assert.Equal(25, player.JewelCount);
            player.IncreaseJewel(10, AppEventManager.EarnedBy.Reward_AD);
            // 25 + 10 = 35, so spending 35 succeeds and leaves exactly 0.
            Assert.True(player.DecreaseJewel(35, AppEventManager.Category.Unlock_Song));
            Assert.Equal(0, player.JewelCount);
            Assert.Equal(1, TestGame.Logged("Facebook event JEWEL_CONSUMED value=35"));
            player.IncreaseJewel(7);

            TestGame.Relaunch();
            // The 7 earned after that must still be there after the relaunch.
            Assert.Equal(7, MonoSingleton<PlayerDataManager>.Inst.JewelCount);
        }
    }
}
