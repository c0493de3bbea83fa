using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the weekly duel reward table: the rank threshold, its reward and the duel points held at that rank.
/// </summary>
public class UIControlRewardCell : MonoBehaviour
{
    [SerializeField] private Text _txtRank;
    [SerializeField] private Text _txtReward;
    [SerializeField] private Text _txtDuelPoint;
    [SerializeField] private GameObject _goHighLight;

    public void Init(int rank, ItemInfo reward, int duelPoint)
    {
        _txtRank.text = rank.ToString();
        _txtReward.text = string.Format("{0} x{1}", reward.id, reward.count);
        SetDuelPoint(duelPoint);
        SetIsHightLigt(false);
    }

    public void SetDuelPoint(int duelPoint)
    {
        _txtDuelPoint.text = duelPoint.ToString();
    }

    public void SetIsHightLigt(bool highLight)
    {
        _goHighLight.SetActive(highLight);
    }
}
