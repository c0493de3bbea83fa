/*
 * Builds a bare profile that owns Lorvelin_1 at level 2 and Power_1, then checks it through
 * LorvelinDataManager. The character should be equipped with power 1001, its skill at that level
 * should be active, and Power_1 should map to equipped skill 2001. An unowned character should
 * stay inactive.
 */
using Xunit;

namespace Lorvelin.Tests
{
    // Characters and powers as LorvelinDataManager reads them.
    public partial class DataTests
    {
        [Fact]
        public void A_character_comes_with_its_power_and_the_owned_ones_are_equipped()
        {
            TestEngine.Reset();
            UserProfile.current = new UserProfile();
            UserProfile.current.gameInfo.lorvelinInfos["Lorvelin_1"] = new LorvelinInfo("Lorvelin_1", 2);
            UserProfile.current.gameInfo.powerInfos["Power_1"] = new PowerInfo("Power_1", 1);
            var lorvelins = MonoSingleton<LorvelinDataManager>.instance;
            Assert.Equal(LorvelinDataManager.ELorvelinDataState.READY_TO_SHOW, lorvelins.DataState);
            var character = lorvelins.GetCharacterProperty("Lorvelin_1");
            Assert.Equal(1001, character.powerUpID);
            Assert.True(character.isEquiped);
            // The skill is looked up at the character's level, which is 2 here.
            var skill = lorvelins.GetSkillProperty(character.powerUpID, character.level);
            Assert.True(skill.isActivated);
            // powerParameters holds strings, so the first parameter is compared as text.
            Assert.Equal("3", skill.powerParameters[0]);
            Assert.Equal(2001, lorvelins.lorvelinPowerDictionary["Power_1"]);
            Assert.True(lorvelins.GetSkillProperty(2001, 1).isEquiped);
            Assert.False(lorvelins.GetCharacterProperty("Lorvelin_2").isActivated);
        }
    }
}
