/*
 * Selectable list cell that swaps its background and time sprites and its time text color when
 * isSelect is set, and reports clicks through onClick.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIControlEventCell : MonoBehaviour, IPointerClickHandler
{
	public Callback<UIControlEventCell> onClick;

	[SerializeField]
	private Image _imgBg;

	[SerializeField]
	private Image _imgTimeBg;

	[SerializeField]
	private Text _txtTime;

	[SerializeField]
	private Sprite _spBgNormal;

	[SerializeField]
	private Sprite _spBgSelect;

	[SerializeField]
	private Sprite _spTimeBgNormal;

	[SerializeField]
	private Sprite _spTimeBgSelect;

	private bool _isSelect;

	public bool isSelect
	{
		get
		{
			return _isSelect;
		}
		set
		{
			_isSelect = value;
			if (_isSelect)
			{
				_imgBg.sprite = _spBgSelect;
				_imgTimeBg.sprite = _spTimeBgSelect;
				_txtTime.color = Color.yellow;
			}
			else
			{
				_imgBg.sprite = _spBgNormal;
				_imgTimeBg.sprite = _spTimeBgNormal;
				_txtTime.color = new Color(0f, 0f, 0f);
			}
		}
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		// A click on a cell that is already selected, or one with no listener, does nothing, so
		// reselecting a cell never fires onClick.
		if (onClick != null && !isSelect)
		{
			onClick(this);
		}
	}
}
