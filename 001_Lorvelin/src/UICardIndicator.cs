/*
 * Fades an indicator in, slides it to the spot matching a card index, then fades it out after a
 * short hold; Init must set the card count first.
 */
using UnityEngine;

public class UICardIndicator : MonoBehaviour
{
    [SerializeField] CanvasGroup _canvasGroup;
    [SerializeField] RectTransform _rtfIndicator;
    [SerializeField] RectTransform _rtfBg;
    [SerializeField] float _sidePadding;

    float _cardNum;
    float _maxLength = 700;
    float _alphaTime = 0.2f;
    float _moveTime = 0.5f;
    float _showTime = 0.2f;

    void Start()
    {
        _canvasGroup.alpha = 0;
    }

    public void Init(int num = 10)
    {
        // Stores the count minus one so that index 1 maps to the left end and index num maps to
        // the right end. With 10 cards, index 4 gives 3/9.
        _cardNum = num - 1;
    }

    public void EaseInAndMoveIndicator(int cardIndex)
    {
        float _allowLength = _rtfBg.sizeDelta.x - _sidePadding * 2;
        // The range keeps the indicator inside the padded background, centred on zero.
        float minX = (_allowLength - _rtfIndicator.sizeDelta.x) * (-0.5f);
        float maxX = (_allowLength - _rtfIndicator.sizeDelta.x) * (0.5f);

        float targetX = Mathf.Lerp(minX, maxX, ((float)cardIndex - 1) / _cardNum);

        LeanTween.alphaCanvas(_canvasGroup, 1, _alphaTime)
            .setOnComplete(() =>
            {
                LeanTween.moveLocalX(_rtfIndicator.gameObject, targetX, _moveTime)
                    .setOnComplete(EaseOut);
            });
    }

    void EaseOut()
    {
        LeanTween.alphaCanvas(_canvasGroup, 0, _alphaTime)
            .setDelay(_showTime);
    }
}
