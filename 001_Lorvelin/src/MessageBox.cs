using UnityEngine;
using UnityEngine.UI;

public enum MBButton { Option1, Option2, Close }

public enum MBButtonStyle { OneButton, Ok_Cancel }

/// <summary>
/// A modal dialog object "MessageBox" with Title and Message texts and the buttons Option1,
/// Option2 (Ok_Cancel only) and Close, each labelled by a child Text. A click closes the dialog
/// and reports the button to onResult.
/// </summary>
public class MessageBox : MonoBehaviour
{
    public Callback<MessageBox, MBButton> onResult;

    public static MessageBox Show(string title, string message, MBButtonStyle style, string option1, string option2 = null)
    {
        GameObject go = new GameObject("MessageBox");
        MessageBox box = go.AddComponent<MessageBox>();
        AddText(go.transform, "Title", title);
        AddText(go.transform, "Message", message);
        box.AddButton(MBButton.Option1, option1);
        if (style == MBButtonStyle.Ok_Cancel)
            box.AddButton(MBButton.Option2, option2);
        box.AddButton(MBButton.Close, "X");
        return box;
    }

    private static GameObject AddText(Transform parent, string name, string text)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.AddComponent<Text>().text = text;
        return go;
    }

    private void AddButton(MBButton id, string label)
    {
        GameObject go = new GameObject(id.ToString());
        go.transform.SetParent(transform, false);
        go.AddComponent<Button>().onClick.AddListener(() => OnClick(id));
        AddText(go.transform, "Text", label);
    }

    private void OnClick(MBButton id)
    {
        Destroy(gameObject);
        if (onResult != null)
            onResult(this, id);
    }
}

/// <summary>
/// A coroutine waits on it until a button is assigned to clicked.
/// </summary>
public class AsyncDialogResult : AsyncHandle
{
    private MBButton _clicked;

    public MBButton clicked
    {
        get { return _clicked; }
        set { _clicked = value; finished = true; }
    }
}
