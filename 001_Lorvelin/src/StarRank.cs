/*
 * Tracks a growing value and raises a star rank as that value reaches each level's threshold. In
 * time mode, FixedUpdate adds the elapsed time on every step. InitStarRank must supply the
 * thresholds before any value is added.
 */
using UnityEngine;

public class StarRank : MonoBehaviour {
	public enum ERankType
	{
		TIME_INCRESE = 0,
		SCORE,
	};
	public enum ERankLevel
	{
		NOSTAR = -1,
		ONESTAR = 0,
		TWOSTAR,
		THREESTAR,
		COUNT,
	};

	private ERankType	rankType;
	private float[]		rankLevelValues = new float[(int)ERankLevel.COUNT];
	public float currentValue { get; private set; }
	public ERankLevel currentRankLevel { get; private set; }

	public void InitStarRank(float[] values, ERankType rankType)
	{
		// Keeps the caller's array itself, so later changes to that array change the thresholds.
		this.rankLevelValues	= values;
		this.rankType			= rankType;
		currentValue			= 0.0f;
		currentRankLevel		= ERankLevel.NOSTAR;
	}

	public void DestroyStarRank()
	{
		GameObject.Destroy(this.gameObject);
	}

	public void AddValues(float value)
	{
		currentValue += value;

		// The rank only climbs, one step per threshold passed; with thresholds {10,20,30}, a jump
		// from 0 to 25 ends on TWOSTAR.
		while(	currentRankLevel != ERankLevel.COUNT - 1 &&
				currentValue >= rankLevelValues[(int)(currentRankLevel)+1])
		{
			currentRankLevel = currentRankLevel + 1;
		}
	}
	
	public void SetValue(float value)
	{
		currentValue = value;
		
		// Setting a lower value never lowers the rank.
		while(	currentRankLevel != ERankLevel.COUNT - 1 &&
				currentValue >= rankLevelValues[(int)(currentRankLevel)+1])
		{
			currentRankLevel = currentRankLevel + 1;
		}
	}

	public float[] GetRankLevelValues()
	{
		return rankLevelValues;
	}

	void FixedUpdate () {
		if (rankType == ERankType.TIME_INCRESE)
		{
			AddValues(Time.deltaTime);
		}
	}
}
