using UnityEngine;

/// <summary>
/// The icon sets of reward items: character cards, power cards and the common rewards (boxes).
/// </summary>
public class RewardItemUtil : MonoSingleton<RewardItemUtil>
{
	public SpriteSet CardIcon;
	public SpriteSet PowerIcon;
	public SpriteSet CommonRewardIcon;

	void Awake()
	{
		CardIcon = Resources.Load<SpriteSet>("CardIcon");
		PowerIcon = Resources.Load<SpriteSet>("PowerIcon");
		CommonRewardIcon = Resources.Load<SpriteSet>("CommonRewardIcon");
	}
}
