/*
 * Holds one character's property data and its list of equipped skills, and passes battle setup,
 * update calls and the active-skill-running check on to each skill in list order.
 */
using UnityEngine;
using System.Collections.Generic;

public class LorvelinCharacter 
{
	public LorvelinCharacter()
	{       
        equipedSkill = new List<LorvelinSkill>();
	}
 
    
    //skill equiped.
	public List<LorvelinSkill> equipedSkill { get; set; }
    public LorvelinCharacterProperty property = new LorvelinCharacterProperty();

    // Set the Character's status here.
    public void SetPropertyData(LorvelinCharacterProperty property)
    {

        // A null argument is ignored, so the current property stays in place.
        if(property == null)
        {
            return;
        }
        
        if(this.property != null)
        {
            this.property = null;
        }
        this.property = property;
    }

    // add the skill that equiped in lorvelin.
    public void AddSkill(LorvelinSkill skill)
    {
        equipedSkill.Add(skill);
    }

    public void UpdateSkills()
    {
        int skillCount = equipedSkill.Count;
        // The count is read once before the loop, so skills added during it wait for the next
        // call.
        for (var i = 0; i<skillCount; i++)
        {
            equipedSkill[i].UpdateSkill();
        }
    }


    public void InitSkill(LorvelinInBattle lorvelinInBattle)
    {
        int skillCount = equipedSkill.Count;
        for (var i = 0; i < skillCount; i++)
        {
            equipedSkill[i].InitSkill(lorvelinInBattle);
        }
    }

    public bool IsSkillEffectProcess()
    {
        for (var i = 0; i < equipedSkill.Count; i++)
        {
            // Passive skills never count; the first active skill that reports its effect in
            // progress makes this return true.
            if (equipedSkill[i].CurrSkillType == LorvelinSkill.ESkillType.ACTIVE && equipedSkill[i].IsSkillEffectProcess)
            {
                return true;
            }
        }
        return false;
    }
    

    public override string ToString()
    {
        return property.ToString();
    }
}
