/*
 * Fills the three lobby lists from battle lists, using the shared Refresh to rebuild the cells
 * under each parent. Each list then hides any empty section through RefreshLayout. Clicks on a
 * battle cell go to onClickBattleCell, and record view clicks go to onClickRecordView, so the
 * owner must set these before cells are clicked.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The lobby's three lists: challenges to answer (your turn), challenges sent (their turn) and past duels.
/// </summary>
public class UIControlDuelInfoContainer : MonoBehaviour
{
    private const string PREFAB_BATTLE_CELL = "UIControlDuelBattleCell";
    private const string PREFAB_RECORD_ITEM = "UIControlDuelRecordItem";

    [SerializeField] private RectTransform _rtfYourTurn;
    [SerializeField] private RectTransform _rtfTheirTurn;
    [SerializeField] private RectTransform _rtfRecord;

    public Callback<UIControlDuelBattleCell> onClickBattleCell;
    public Callback<UIControlDuelInfoContainer, UIControlDuelRecordItem> onClickRecordView;
    /// <summary>
    /// Set only when the your-turn list holds the bot battle, which is then typed as Tutorial.
    /// Otherwise it is null after each refresh of that list.
    /// </summary>
    public UIControlDuelBattleCell uiTutorialBattleCell { get; private set; }

    public void RefreshLayout()
    {
        _rtfYourTurn.gameObject.SetActive(_rtfYourTurn.childCount > 0);
        _rtfTheirTurn.gameObject.SetActive(_rtfTheirTurn.childCount > 0);
        _rtfRecord.gameObject.SetActive(_rtfRecord.childCount > 0);
    }

    public void RefreshDeffenderList(List<PVPBattleInfo> list)
    {
        uiTutorialBattleCell = null;
        // Refresh has already set each cell's info, so Init here only redraws the cell with its
        // type.
        foreach (var cell in Refresh(_rtfYourTurn, PREFAB_BATTLE_CELL, list))
        {
            bool tutorial = cell.info.id == PVPManager.BOT_BATTLE_ID;
            cell.Init(cell.info, tutorial ? UIControlDuelBattleCell.EDuelType.Tutorial : UIControlDuelBattleCell.EDuelType.YourTurn);
            if (tutorial) uiTutorialBattleCell = cell;
        }
        RefreshLayout();
    }

    public void RefreshAttackerList(List<PVPBattleInfo> list)
    {
        foreach (var cell in Refresh(_rtfTheirTurn, PREFAB_BATTLE_CELL, list))
            cell.Init(cell.info, UIControlDuelBattleCell.EDuelType.TheirTurn);
        RefreshLayout();
    }

    public void RefreshRecordList(List<PVPBattleInfo> list)
    {
        foreach (var cell in Refresh(_rtfRecord, PREFAB_RECORD_ITEM, list))
        {
            cell.Init(cell.info, UIControlDuelBattleCell.EDuelType.Record);
            var item = cell.GetComponent<UIControlDuelRecordItem>();
            item.Init(cell.info);
            // Passes this container along with the item, so one handler can serve any container.
            item.onClickView = i => onClickRecordView(this, i);
        }
        RefreshLayout();
    }

    /// <summary>
    /// Replaces the cells under parent with one cell a battle, named after the battle id.
    /// </summary>
    private List<UIControlDuelBattleCell> Refresh(RectTransform parent, string prefab, List<PVPBattleInfo> list)
    {
        // Destroy takes effect only at frame end. Detaching each child at once lets childCount
        // drop to zero immediately, which RefreshLayout relies on to hide the emptied sections in
        // the same frame.
        for (int i = parent.childCount - 1; i >= 0; i--)
        {
            Destroy(parent.GetChild(i).gameObject);
            parent.GetChild(i).SetParent(null);
        }
        var cells = new List<UIControlDuelBattleCell>();
        foreach (var info in list)
        {
            var go = Instantiate(Resources.Load<GameObject>(prefab));
            // Names each cell after its battle id, so a battle's cell can be found under its
            // parent.
            go.name = info.id;
            go.transform.SetParent(parent, false);
            var cell = go.GetComponent<UIControlDuelBattleCell>();
            cell.info = info;
            // The lambda reads onClickBattleCell at click time, so the handler may be assigned
            // after the cells are built.
            cell.onClick = c => onClickBattleCell(c);
            cells.Add(cell);
        }
        return cells;
    }
}
