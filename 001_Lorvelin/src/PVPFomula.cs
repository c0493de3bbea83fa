/*
 * Computes post-duel rewards. The duel point change comes from both players' duel points through
 * an Elo-style expected score, and gold comes from the level table loaded by PVPDataManager. Both
 * results are scaled by a battle type factor, under which friend battles earn nothing.
 */
using UnityEngine;

public static class PVPFomula
{
    /// <summary>
    /// A 400-point gap shifts the expected odds tenfold, and 25 bounds how many points one duel can
    /// move.
    /// </summary>
    public const int PVP_REWARD_DUELPOINT_FACTOR = 400;
    public const int PVP_REWARD_DUELPOINT_CONST = 25;

    public const int PVP_REWARD_GOLD_FACTOR = 20;
    public const int PVP_REWARD_GOLD_CONST = 500;

    //reward duelpoint fomular
    public static int GetPVPDuelPointReward(int attackerDP, int defenderDP, bool win, PVPBattleType battleType = PVPBattleType.NormalBattle)
    {
        // Friend battles use factor 0. Rematches and expired rewards read their factor from
        // GameConfig, falling back to 0.5 and 0.25. Any other type keeps 1.
        int factor = PVP_REWARD_DUELPOINT_FACTOR;
        int constant = PVP_REWARD_DUELPOINT_CONST;
        float battleTypeFactor = 1;
        switch (battleType)
        {
            case PVPBattleType.NormalBattle:
                {
                    break;
                }
            case PVPBattleType.FriendBattle:
                {
                    battleTypeFactor = 0;
                    break;
                }
            case PVPBattleType.RepeatBattle:
                {
                    if (!GameConfig.TryGetValue("pvp_rematch_reward_factor", ref battleTypeFactor))
                    {
                        battleTypeFactor = 0.5f;
                    }
                    break;
                }
            case PVPBattleType.ExpireReward:
                {
                    if (!GameConfig.TryGetValue("pvp_expired_reward_factor", ref battleTypeFactor))
                    {
                        battleTypeFactor = 0.25f;
                    }
                    break;
                }
        }

        // The win branches share one formula and the loss branches another. The attacker's
        // expected score is E = 1/(1+10^((defenderDP-attackerDP)/400)). A win pays ceil(25*(1-E))
        // and a loss ceil(-25*E), each times the factor and then truncated toward zero. At 1000 vs
        // 1000, E is 0.5: a win gives 13 and a loss -12, and a rematch turns these into 6 and -6.
        // At 1400 vs 1000, a win gives 3.
        if (attackerDP >= defenderDP && win)
        {
            return (int)(Mathf.Ceil(constant*(1-(1.0f/(1+Mathf.Pow(10, ((defenderDP - attackerDP)/(float)factor)))))) * battleTypeFactor);
        }
        else if (attackerDP >= defenderDP && !win)
        {
            return (int)(Mathf.Ceil(constant*(0-(1.0f/(1+Mathf.Pow(10, ((defenderDP - attackerDP)/(float)factor)))))) * battleTypeFactor);
        }
        else if (attackerDP <= defenderDP && win)
        {
            return (int)(Mathf.Ceil(constant*(1-(1.0f/(1+Mathf.Pow(10, ((defenderDP - attackerDP)/(float)factor)))))) * battleTypeFactor);
        }
        else if (attackerDP <= defenderDP && !win)
        {
            return (int)(Mathf.Ceil(constant*(0-(1.0f/(1+Mathf.Pow(10, ((defenderDP - attackerDP)/(float)factor)))))) * battleTypeFactor);
        }
        else
        {
            return 0;
        }
    }

    //reward gold fomular
    public static int GetPVPGoldReward(int level, PVPBattleType battleType = PVPBattleType.NormalBattle, bool isWin = true)
    {
        // A level missing from the table gives 0. The product is truncated, so a winGet of 75 on
        // an expired reward at factor 0.25 gives 18.
        float reward = 0f;
        PVPDataManager.DuelGoldReward goldReward;
        float battleTypeFactor = 1;
        switch (battleType)
        {
            case PVPBattleType.NormalBattle:
                {
                    break;
                }
            case PVPBattleType.FriendBattle:
                {
                    battleTypeFactor = 0;
                    break;
                }
            case PVPBattleType.RepeatBattle:
                {
                    if (!GameConfig.TryGetValue("pvp_rematch_reward_factor", ref battleTypeFactor))
                    {
                        battleTypeFactor = 0.5f;
                    }
                    break;
                }
            case PVPBattleType.ExpireReward:
                {
                    if (!GameConfig.TryGetValue("pvp_expired_reward_factor", ref battleTypeFactor))
                    {
                        battleTypeFactor = 0.25f;
                    }
                    break;
                }
        }

        if (PVPDataManager.instance.PvpGoldRewards.TryGetValue(level, out goldReward))
        {
            if (isWin)
            {
                reward = goldReward.winGet * battleTypeFactor;
            }
            else
            {
                reward = goldReward.loseGet * battleTypeFactor;
            }
        }
        return (int)reward;
    }
}
