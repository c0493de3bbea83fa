/*
 * Marks the current chapter in a row of index images by moving one highlight image under the
 * selected image.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIControlChapterIndex : MonoBehaviour {

    [SerializeField]
    private Image _imgIndexsHighlight;
    [SerializeField]
    private Image[] _imgIndexs;

    private int _index;

    public int index
    {
        get { return _index; }
        set
        {
            // Out-of-range values and a missing array are ignored, which leaves both index and
            // highlight unchanged.
            if (_imgIndexs == null || value < 0 || value >= _imgIndexs.Length)
                return;
            _index = value;

            Vector3 localPos;
            for (int i = 0; i < _imgIndexs.Length; i++)
            {
                // The highlight keeps its local position through reparenting, so it sits at the
                // same offset inside each image.
                localPos = _imgIndexsHighlight.rectTransform.localPosition;
                _imgIndexsHighlight.transform.SetParent(_imgIndexs[_index].transform);
                _imgIndexsHighlight.rectTransform.localPosition = localPos;
            }
        }
    }

    public readonly static Color COLOR_NORMAL = new Color(255, 255, 255, 255);
    public readonly static Color COLOR_SELECTED = new Color(0, 0, 0, 255);

}
