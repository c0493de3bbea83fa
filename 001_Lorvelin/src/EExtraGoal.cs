/// <summary>
/// The extra goals of a mission (BattleData.extraGoalDic): a combo count or items to collect.
/// </summary>
public enum EExtraGoal
{
	ITEM,
	COMBO,
}
