/*
 * Shows the end-of-game hint that DynamicEndGameHint produces and wires a Go button to the
 * collection or the shop. Judge runs the judgement first, and both setters read its result, so
 * they must come after it.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDynamicHint : MonoBehaviour
{
    [SerializeField]
    private Text _txtDynamicTip1;

    [SerializeField]
    private Text _txtDynamicTip2;

    [SerializeField]
    private Button _btnGo;

    private DynamicEndGameHint dynamicEndGameHint = new DynamicEndGameHint();
    public void Judge()
    {
        dynamicEndGameHint.Judge();
        SetTxt();
        SetBtn();
    }

    private void SetTxt()
    {
        // With every preference met, the first text is shown and the button is hidden; otherwise
        // the second text and the button appear.
        if (dynamicEndGameHint.judgementResult.isPreferEquip && dynamicEndGameHint.judgementResult.isPreferLevel)
        {
            _btnGo.gameObject.SetActive(false);
            _txtDynamicTip1.gameObject.SetActive(true);
            _txtDynamicTip1.text = dynamicEndGameHint.GetDynamicHintText();
        }
        else
        {
            _btnGo.gameObject.SetActive(true);
            _txtDynamicTip2.gameObject.SetActive(true);
            _txtDynamicTip2.text = dynamicEndGameHint.GetDynamicHintText();
        }
    }

    private void SetBtn()
    {
        // Goes to the collection when an unmet equip or level check can be fixed with owned cards
        // and gold, and to the shop in any other case.
        if ((!dynamicEndGameHint.judgementResult.isPreferEquip && dynamicEndGameHint.judgementResult.isPreferEquipHas) ||
            (!dynamicEndGameHint.judgementResult.isPreferLevel && dynamicEndGameHint.judgementResult.isPreferLevelHas))
        {//进集换式
            _btnGo.onClick.AddListener(OnOpenCollection);
        }
        else
        {//进商店
            _btnGo.onClick.AddListener(OnOpenShop);
        }
    }

    private void OnOpenCollection()
    {
        AudioManager.Instance.PlaySFX("SFX_Button");

        UIContextManager.instance.Push(GameManager.instance.uiSceneBagVC.gameObject, AnalyticsLogger.EScreenType.COLLECTION_LORVELIN);
        AnalyticsLogger.instance.LogScreen(AnalyticsLogger.EScreenType.MAIN_MENU
            , AnalyticsLogger.EScreenType.COLLECTION_LORVELIN, AnalyticsLogger.ENavActionType.CLICK_BUTTON);
        // Opens the bag on the lorvelin tab with its tab buttons reset.
        GameManager.instance.uiSceneBagVC.isCollections = false;
        GameManager.instance.uiSceneBagVC._tabControl.ChangeTab(TabControlEntry.ETab.LORVELIN, true);
        GameManager.instance.uiSceneBagVC._tabControl.ResetTabBtnPos();

        // With a lorvelin equipped in battle, the bag scrolls to that card. Otherwise the gallery
        // moves to index 1.
        if (LorvelinInBattle.instance.lorvelinInBattleEquiped.Count > 0)
        {
            var lorvelinInBattleSet = LorvelinInBattle.instance.lorvelinInBattleEquiped[0];
            Debug.Log("============lorvelinInBattleSet.lorvelinID=" + lorvelinInBattleSet.lorvelinID);

            LorvelinCharacterProperty property;
            MonoSingleton<LorvelinDataManager>.instance.lorvelinCharacterDictionary.TryGetValue(lorvelinInBattleSet.lorvelinID, out property);
            GameManager.instance.uiSceneBagVC._panelLorvelin.InitPanel();
            GameManager.instance.uiSceneBagVC.MoveToLorvelinCard(property);
        }
        else
        {
            GameManager.instance.uiSceneBagVC._panelLorvelin.InitPanel();
            GameManager.instance.uiSceneBagVC._panelLorvelin._uiControlCardGallery.MoveToCardByIndex(1, true);
        }
    }

    private void OnOpenShop()
    {
        // When offline the button is disabled and no shop opens.
        if (MonoSingleton<Lorvelin.Net.NetworkManager>.instance.offline)
        {
            _btnGo.interactable = false;
            return;
        }

        _btnGo.interactable = true;
        AudioManager.Instance.PlaySFX("SFX_Button");

        // A new copy of the shop scene is parented under the UI context manager without keeping
        // its world position, placed at sibling index 6 and reset to zero position and unit scale
        // before it is pushed.
        var _uISceneShop = Instantiate(GameManager.instance.uisceneShop.gameObject);
        _uISceneShop.name = "UISceneShop";
        _uISceneShop.transform.SetParent(UIContextManager.instance.transform, false);
        _uISceneShop.transform.SetSiblingIndex(6);
        _uISceneShop.transform.localPosition = Vector3.zero;
        _uISceneShop.transform.localScale = Vector3.one;

        UIContextManager.instance.Push(_uISceneShop, AnalyticsLogger.EScreenType.SHOP);
        AnalyticsLogger.instance.LogShopStartEvent(AnalyticsLogger.instance.GetSessionId("ShopStart"), "click_get_more", "sc");
    }
}
