/*
 * Builds a two-choice dialog from a prefab under the game's dialog container and reports the
 * pressed button through onResult. Show calls Create and then fills the four labels. A caller
 * assigns onResult on the returned dialog before the player clicks. Each click destroys the dialog
 * and then invokes the callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDialogRateMe : MonoBehaviour
{
    [SerializeField] private Text txtTitle;
    [SerializeField] private Text txtContent;
    [SerializeField] private Text txtOption1;
    [SerializeField] private Text txtOption2;
    [SerializeField] private Button btnOption1;
    [SerializeField] private Button btnOption2;

    public Callback<MBButton> onResult;

    private void Awake()
    {
        btnOption1.onClick.AddListener(OnClickOption1);
        btnOption2.onClick.AddListener(OnClickOption2);
    }

    static UIDialogRateMe Create()
    {
        // The prefab must sit in a Resources folder at Prefabs/UIDialogRateMe for this load to
        // find it.
        GameObject prefabView = Resources.Load<GameObject>($"Prefabs/UIDialogRateMe");
        GameObject go = GameObject.Instantiate(prefabView);
        RectTransform rect = go.GetComponent<RectTransform>();
        // Passing false keeps the prefab's local layout instead of preserving its world position.
        rect.SetParent(GameManager.instance.dialogContainer.transform, false);
        // As the last sibling, the dialog draws above the container's other children.
        rect.SetAsLastSibling();
        return go.GetComponent<UIDialogRateMe>();
    }

    public static UIDialogRateMe Show(string title,
                                        string content,
                                        string option1,
                                        string option2)
    {
        UIDialogRateMe dialog = Create();
        dialog.txtTitle.text = title;
        dialog.txtContent.text = content;
        dialog.txtOption1.text = option1;
        dialog.txtOption2.text = option2;
        return dialog;
    }

    void OnClickOption1()
    {
        // Destroy takes effect at the end of the frame, so the callback below still runs on this
        // object.
        Destroy(this.gameObject);
        if (onResult != null)
            onResult(MBButton.Option1);
    }

    void OnClickOption2()
    {
        Destroy(this.gameObject);
        if (onResult != null)
            onResult(MBButton.Option2);
    }
}
