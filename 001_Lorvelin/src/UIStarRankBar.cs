using UnityEngine;

/// <summary>
/// The star bar of a round; it follows the game mode's StarRank.
/// </summary>
public class UIStarRankBar : MonoBehaviour
{
	public StarRank starRank;

	public void SetStarRank(StarRank rank)
	{
		starRank = rank;
	}
}
