/*
 * Marks the buff of the active helper power; it adds no behaviour of its own.
 */
using UnityEngine;

public class LorvelinSkillActiveHelperBuff : LorvelinSkillBuff
{
}
