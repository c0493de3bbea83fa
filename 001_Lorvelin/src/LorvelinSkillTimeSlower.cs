/*
 * Casting this power runs the base cast, then starts its buff.
 */
using UnityEngine;

public class LorvelinSkillTimeSlower : LorvelinSkill {

	protected override void CastSkill ()
	{
		base.CastSkill ();
		lorvelinSkillBuff.CastBuff();
	}
}
