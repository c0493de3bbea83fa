/*
 * Carries a rival's name and whether this side attacks or defends in a battle.
 */
using UnityEngine;

public class BattleArgs
{
    public enum BattleType
    {
        Attacker,
        Defender
    };

    public BattleType _BattleType { get; set; }

    public string Rival { get; set; }

    public BattleArgs(string rival, BattleType battleType)
    {
        _BattleType = battleType;
        this.Rival = rival;
    }
}
