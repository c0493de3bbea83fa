/*
 * Sets the three lid images of a box to the sprite set of a chosen box tier. Each inspector list
 * holds one sprite per image, in image order.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIControlBox : MonoBehaviour 
{
    public enum EBoxType
    {
        Normal = 1,
        Silver = 2,
        Gold = 3,
    }

    [SerializeField]
    Image _imgBoxTop1;
    [SerializeField]
    Image _imgBoxTop2;
    [SerializeField]
    Image _imgBoxTop3;
    [SerializeField]
    List<Sprite> _spListGoldBox;
    [SerializeField]
    List<Sprite> _spListSilverBox;
    [SerializeField]
    List<Sprite> _spListNormalBox;

	// Use this for initialization
	void Start () 
    {
	}
	
	// Update is called once per frame
	void Update () 
    {
	}

    /// <summary>
    /// Every list needs at least three sprites, read at indexes 0 to 2. The enum starts at 1, so
    /// default(EBoxType), which is 0, falls to the default branch and leaves the current sprites in
    /// place.
    /// </summary>
    public void Init(EBoxType type)
    {
        switch (type)
        {
            case EBoxType.Normal:
                _imgBoxTop1.sprite = _spListNormalBox[0];
                _imgBoxTop2.sprite = _spListNormalBox[1];
                _imgBoxTop3.sprite = _spListNormalBox[2];
                break;
            case EBoxType.Silver:
                _imgBoxTop1.sprite = _spListSilverBox[0];
                _imgBoxTop2.sprite = _spListSilverBox[1];
                _imgBoxTop3.sprite = _spListSilverBox[2];
                break;
            case EBoxType.Gold:
                _imgBoxTop1.sprite = _spListGoldBox[0];
                _imgBoxTop2.sprite = _spListGoldBox[1];
                _imgBoxTop3.sprite = _spListGoldBox[2];
                break;
            default:
                break;
        }
    }
}
