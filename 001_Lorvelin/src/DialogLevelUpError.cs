/*
 * Shows a level-up failure dialog whose title and detail text depend on which resource is short,
 * and destroys itself from either button. Start wires the buttons, and InitUI fills the texts once
 * the dialog exists. Closing asks the lorvelin panel to show its card again. The shop button opens
 * a new shop screen on the UI context stack, or calls Pop when a shop screen is already stacked.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogLevelUpError : MonoBehaviour
{
    [SerializeField] Text _txtTitle;
    [SerializeField] Text _txtDesc;

    [SerializeField] Button _btnClose;
    [SerializeField] Button _btnGoToShop;

    public enum BuyErrorType
    {
        LorvelinNotEnough,
        PowerNotEnough,
        GoldNotEnough
    }

    void Start()
    {
        _btnClose.onClick.AddListener(OnClickClose);
        _btnGoToShop.onClick.AddListener(OnClickGoToShop);
    }

    /// <summary>
    /// Lorvelin and power shortages share the first detail format, filled with needNum and then
    /// nameStr. Gold uses the second format with needNum alone, so nameStr is ignored for it. Any
    /// other value leaves both texts unchanged.
    /// </summary>
    public void InitUI(BuyErrorType type, int needNum, string nameStr = "")
    {
        switch (type)
        {
            case BuyErrorType.LorvelinNotEnough:

                _txtTitle.text = LocalizationManager.Get("LOC_COLLECTION_NODOBBLE_TITLE");
                _txtDesc.text = string.Format(LocalizationManager.Get("LOC_COLLECTION_NO_DETAIL_1"), needNum, nameStr);
                break;
            case BuyErrorType.PowerNotEnough:
                _txtTitle.text = LocalizationManager.Get("LOC_COLLECTION_NOPOWER_TITLE");
                _txtDesc.text = string.Format(LocalizationManager.Get("LOC_COLLECTION_NO_DETAIL_1"), needNum, nameStr);
                break;
            case BuyErrorType.GoldNotEnough:
                _txtTitle.text = LocalizationManager.Get("LOC_COLLECTION_NOGOLD_TITLE");
                _txtDesc.text = string.Format(LocalizationManager.Get("LOC_COLLECTION_NO_DETAIL_2"), needNum);
                break;
            default:
                break;
        }
    }

    void OnClickClose()
    {
        AudioManager.Instance.PlaySFX("SFX_Back");
        // Asks the lorvelin panel to show its card again before the dialog goes away.
        EventDispatcher.Instance.DispatchEvent("DisplayLorvelinInLorvelinPanel", true);
        GameObject.Destroy(gameObject);
    }

    void OnClickGoToShop()
    {
        // Destroy takes effect at the end of the frame, so the rest of this method still runs
        // after the call.
        GameObject.Destroy(gameObject);
        AudioManager.Instance.PlaySFX("SFX_Button");

        if (!MonoSingleton<UIContextManager>.instance.HasScreenInStack(AnalyticsLogger.EScreenType.SHOP))
        {
            GameObject uiSceneShopCanvasGo = GameObject.Instantiate(GameManager.instance.uisceneShop.gameObject);
            uiSceneShopCanvasGo.transform.SetParent(MonoSingleton<UIContextManager>.instance.transform, false);
            uiSceneShopCanvasGo.transform.SetSiblingIndex(6);
            uiSceneShopCanvasGo.transform.localPosition = Vector3.zero;
            uiSceneShopCanvasGo.transform.localScale = Vector3.one;
            MonoSingleton<UIContextManager>.instance.Push(uiSceneShopCanvasGo, AnalyticsLogger.EScreenType.SHOP);
        }
        else
        {
            MonoSingleton<UIContextManager>.instance.Pop();
            AnalyticsLogger.instance.LogScreen(AnalyticsLogger.ENavActionType.CLOSE_DIALOG);
        }
    }
}
