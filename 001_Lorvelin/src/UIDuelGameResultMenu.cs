/*
 * Shows the end-of-duel result as a dialog prefab loaded from Resources and placed under this
 * object. ShowGameResultMenu picks the prefab from the battle's winner id and scores, passes it
 * the battle info, wires its Ok and Rematch buttons to this class, and sets the analytics top
 * screen. Ok destroys the dialog and then raises onClickOk. Rematch only forwards to
 * onClickRematch and leaves the dialog in place, and DestryDialog removes the dialog without
 * raising either callback.
 */
using UnityEngine;
using UnityEngine.UI;
using Lorvelin;

public class UIDuelGameResultMenu : MonoBehaviour
{
    /// <summary>
    /// Raised after the Ok button has destroyed the dialog.
    /// </summary>
    public event Callback onClickOk = null;
    /// <summary>
    /// Plain delegate field that callers assign directly; it runs on Rematch and does not clean up
    /// the dialog.
    /// </summary>
    public Callback onClickRematch = null;

    private const string dialogDraw = "UIDialogDuelResult_Draw";
    private const string dialogWin = "UIDialogDuelResult";
    private const string dialogLose = "UIDialogDuelResult_Lose";
    private const string dialogUnKnown = "UIDialogDuelResult_Unknown";
    /// <summary>
    /// Most recently created dialog; the Ok handler and DestryDialog destroy whichever one this
    /// holds.
    /// </summary>
    private GameObject dialogObj = null;

    private bool isWin = false;

    public void ShowGameResultMenu(PVPBattleInfo battleData)
    {
        this.gameObject.SetActive(true);
        string playerId = UserProfile.current.account.id;
        // The opponent is whichever side is not the current account: with attacker A and defender
        // B, player A gets B, and any other player gets A.
        string opponentId = battleData.attackerId == playerId ? battleData.defenderId : battleData.attackerId;
        bool isBotBattle = false;
        // Rematch is disabled when the battle id equals this literal, or when the loop below finds
        // a stored battle with this player attacking the same opponent.
        if(battleData.id == "BOT001")
        {
            isBotBattle = true;
        }

        foreach (var data in UserProfile.current.gameInfo.pvpBattleInfos)
        {
            if (data.Value.attackerId == playerId && data.Value.defenderId == opponentId)
            {
                isBotBattle = true;
                break;
            }
        }
        // Branch order picks the dialog: a set winner id gives win or lose; with no winner, a
        // negative score on either side gives unknown, otherwise draw. Example: empty winner with
        // scores -1 and 2 gives unknown; empty winner with 2 and 2 gives draw.
        if (!string.IsNullOrEmpty(battleData.winnerId))
        {
            
            if (battleData.winnerId == UserProfile.current.account.id)
            {
                MonoSingleton<UIContextManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.DIALOG_DUEL_WIN;
                // SetParent with false keeps local values, so position and scale are reset to put
                // the dialog at this object's origin at unit scale.
                dialogObj = (GameObject)Instantiate(Resources.Load(dialogWin));
                dialogObj.transform.SetParent(this.transform, false);
                dialogObj.transform.localPosition = Vector3.zero;
                dialogObj.transform.localScale = Vector3.one;
                dialogObj.SetActive(true);
                UIDialogDuelResult dialogResultWin = dialogObj.GetComponent<UIDialogDuelResult>();
                dialogResultWin.info = battleData;
                dialogResultWin._btnOk.onClick.AddListener(OnClickOkDuelResult);
                dialogResultWin._btnRematch.onClick.AddListener(OnClickRematchDuelResult);
                dialogResultWin._btnRematch.interactable = !isBotBattle;
            }
            else
            {
                MonoSingleton<UIContextManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.DIALOG_DUEL_LOSE;
                dialogObj = (GameObject)Instantiate(Resources.Load(dialogLose));
                dialogObj.transform.SetParent(this.transform, false);
                dialogObj.transform.localPosition = Vector3.zero;
                dialogObj.transform.localScale = Vector3.one;
                dialogObj.SetActive(true);
                UIDialogDuelResultLose dialogResultLose = dialogObj.GetComponent<UIDialogDuelResultLose>();
                dialogResultLose.info = battleData;
                dialogResultLose._btnOk.onClick.AddListener(OnClickOkDuelResult);
                dialogResultLose._btnRematch.onClick.AddListener(OnClickRematchDuelResult);
                dialogResultLose._btnRematch.interactable = !isBotBattle;
            }
        }
        else if(battleData.defenderScore < 0 || battleData.attackerScore < 0)
        {
            MonoSingleton<UIContextManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.DIALOG_DUEL_UNKNOWN;
            dialogObj = (GameObject)Instantiate(Resources.Load(dialogUnKnown));
            dialogObj.transform.SetParent(this.transform, false);
            dialogObj.transform.localPosition = Vector3.zero;
            dialogObj.transform.localScale = Vector3.one;
            dialogObj.SetActive(true);
            UIDialogDuelResultUnknown dialogResultDraw = dialogObj.GetComponent<UIDialogDuelResultUnknown>();
            dialogResultDraw.info = battleData;
            dialogResultDraw._btnOk.onClick.AddListener(OnClickOkDuelResult);
            dialogResultDraw._btnRematch.onClick.AddListener(OnClickRematchDuelResult);
            dialogResultDraw._btnRematch.interactable = !isBotBattle;
        }
		else if (string.IsNullOrEmpty(battleData.winnerId))
        {
            MonoSingleton<UIContextManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.DIALOG_DUEL_DRAW;
            dialogObj = (GameObject)Instantiate(Resources.Load(dialogDraw));
            dialogObj.transform.SetParent(this.transform, false);
            dialogObj.transform.localPosition = Vector3.zero;
            dialogObj.transform.localScale = Vector3.one;
            dialogObj.SetActive(true);
            // The draw prefab uses the same component type as the win prefab.
            UIDialogDuelResult dialogResultDraw = dialogObj.GetComponent<UIDialogDuelResult>();
            dialogResultDraw.info = battleData;
            dialogResultDraw._btnOk.onClick.AddListener(OnClickOkDuelResult);
            dialogResultDraw._btnRematch.onClick.AddListener(OnClickRematchDuelResult);
            dialogResultDraw._btnRematch.interactable = !isBotBattle;
        }
    }

    /// <summary>
    /// Unity defers Destroy to the end of the frame, so the dialog object still exists while
    /// onClickOk subscribers run.
    /// </summary>
    private void OnClickOkDuelResult()
    {
        if (dialogObj != null)
        {
            Destroy(dialogObj);
        }
        
        if (this.onClickOk != null)
            this.onClickOk();
    }

    private void OnClickRematchDuelResult()
    {
        if(onClickRematch != null)
        {
            onClickRematch();
        }
    }

    /// <summary>
    /// Removes the dialog without raising onClickOk; dialogObj keeps the destroyed reference, which
    /// Unity then compares equal to null.
    /// </summary>
    public void DestryDialog()
    {
        if(dialogObj != null)
        {
            Destroy(dialogObj);
        }
    }
}
