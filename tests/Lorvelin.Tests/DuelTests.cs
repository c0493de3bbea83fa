/*
 * Tests that duel rewards and duel records come out as expected. Points depend on the rating gap,
 * the win or loss, and the battle type. Gold is looked up in a matrix by level. A finished record
 * shows WIN, LOSE or DRAW, judged against the current account's id. Each test resets the engine
 * and loads its data first, so the expected numbers come from the loaded configuration.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Lorvelin.Tests
{
    // Duels: the points and gold a duel gives (PVPFomula) and the outcome a finished duel shows; the jobs are in DuelTests.Job.cs.
    public partial class DuelTests
    {
        [Theory]
        [InlineData(1400, 1000, true, PVPBattleType.NormalBattle, 3)]     // the stronger side wins little
        [InlineData(1400, 1000, false, PVPBattleType.NormalBattle, -22)]  // and loses much
        [InlineData(1000, 1000, true, PVPBattleType.FriendBattle, 0)]
        [InlineData(1000, 1000, true, PVPBattleType.RepeatBattle, 6)]     // pvp_rematch_reward_factor 0.5
        [InlineData(1000, 1000, true, PVPBattleType.ExpireReward, 3)]     // pvp_expired_reward_factor 0.25
        public void DuelPointsFollowTheRatingGapAndTheBattleType(int attacker, int defender, bool win, PVPBattleType type, int points)
        {
            TestEngine.Reset();
            GameConfig.LoadXml();
            // With attacker 1400 and defender 1000, a win gives 3 and a loss costs 22. A friend
            // battle gives 0 even for a win.
            Assert.Equal(points, PVPFomula.GetPVPDuelPointReward(attacker, defender, win, type));
        }

        [Theory]
        [InlineData(2, true, PVPBattleType.NormalBattle, 100)]
        [InlineData(2, false, PVPBattleType.NormalBattle, 20)]
        [InlineData(3, true, PVPBattleType.RepeatBattle, 75)]
        [InlineData(2, true, PVPBattleType.FriendBattle, 0)]
        [InlineData(99, true, PVPBattleType.NormalBattle, 0)]             // no row in DuelGoldMatrix
        public void DuelGoldComesFromTheMatrixByLevel(int level, bool win, PVPBattleType type, int gold)
        {
            TestEngine.Reset();
            GameConfig.LoadXml();
            // Gold needs the PVP data as well as the game config, because the matrix rows come
            // from it. A level with no row, such as 99, gives 0.
            PVPDataManager.instance.LoadXml();
            Assert.Equal(gold, PVPFomula.GetPVPGoldReward(level, type, win));
        }

        [Theory]
        [InlineData("me", "WIN")]
        [InlineData("rival", "LOSE")]
        [InlineData("", "DRAW")]
        public void ARecordShowsWinLoseOrDrawByItsWinner(string winner, string shown)
        {
            TestEngine.Reset();
            UserProfile.current = new UserProfile();
            // The record compares winnerId with this id. An empty winner matches neither side and
            // shows DRAW.
            UserProfile.current.account.id = "me";
            var item = new GameObject("record").AddComponent<UIControlDuelRecordItem>();
            item.Init(new PVPBattleInfo { id = "b1", attackerId = "me", defenderId = "rival", rivalId = "rival", winnerId = winner });
            Assert.Equal(shown, item.transform.Find("_txtResult").GetComponent<Text>().text);
        }
    }
}
