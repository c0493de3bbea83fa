/*
 * Animates an energy icon from a start position to an end position while its spend number rises
 * and fades, then destroys the object. Flying sets the pose and timing and starts Appear. Each
 * stage chains to the next through LeanTween completion callbacks: Appear's scale-up calls Move,
 * Move's path tween calls Disappear, and Disappear's shrink calls DestroyFlying. The path time is
 * whatever is left of flyTime after the appear and disappear phases.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIFlyingEnergy : MonoBehaviour
{
	[SerializeField]
	private GameObject _imgEnergy;

	[SerializeField]
	private Text _spendNum;

    private CanvasGroup numCanvasGroup;

	//shake & fly
	private const float appearTime = 0.3f;
	private const float disappearTime = 0.3f;
	private const float text_fade_time = 0.3f;

	private readonly Vector3 scale_big = new Vector3(1.5f, 1.5f, 1.5f);
	private readonly Vector3 scale_middle = new Vector3(1.2f, 1.2f, 1.2f);
	private readonly Vector3 scale_small = new Vector3(0.8f, 0.8f, 0.8f);

	private readonly Vector3 text_move = new Vector3(0, 70, 0);

	private readonly Vector3 left_offset_point = new Vector3(-1f, 0.5f, 0);
	private const float move_ease_control_offset = 1f;

	private RectTransform imgRT;
	private Vector3 _startPosition;
	private Vector3 _endPosition;
	private int _energySpend;

	private float moveTime;

	public void Flying(Vector3 startPosition, Vector3 endPosition, int energySpend, float flyTime)
	{
		_startPosition = startPosition;
		_endPosition = endPosition;
		_energySpend = energySpend;

		//init
		transform.localScale = Vector3.one;
		transform.position = _startPosition;

		// Example: a flyTime of 2 gives 2 - 0.3 - 0.3 - 0.05 = 1.35 s for Move. flyTime must
		// exceed 0.65 s for this value to stay positive.
		moveTime = flyTime - appearTime - disappearTime - 0.05f;
		_spendNum.text = energySpend.ToString();
        numCanvasGroup = _spendNum.GetComponent<CanvasGroup>();
		imgRT = _imgEnergy.GetComponent<RectTransform>();

		Appear();
	}

	private void Appear()
	{
		Vector3 startPosition = _imgEnergy.transform.position;
		Vector3 endPosition = startPosition + left_offset_point;
		Vector3 controlPos1 = new Vector3(startPosition.x, startPosition.y + 0.2f, 0);
		Vector3 controlPos2 = new Vector3(endPosition.x + 0.5f, endPosition.y, 0);
		// LeanTween bezier points are ordered start, end control, start control, end. Here
		// controlPos2 shapes the arrival and controlPos1 the departure of a short hop of (-1, 0.5)
		// world units.
		LTBezierPath ltPath = new LTBezierPath(new Vector3[] { _imgEnergy.transform.position, controlPos2, controlPos1, endPosition});

		LeanTween.move(_imgEnergy, ltPath, appearTime)
				 .setEase(LeanTweenType.easeInCirc);

		LeanTween.scale(imgRT, scale_big, appearTime).setOnComplete(Move);

		// The number drifts up 70 local units over moveTime + 0.6 s, which is 1.95 s for a flyTime
		// of 2. It fades in over 0.3 s, starts fading out after moveTime (1.35 s) and is gone at
		// 1.65 s.
		LeanTween.moveLocal(_spendNum.gameObject, _spendNum.transform.localPosition + text_move, moveTime + disappearTime * 2);

        LeanTween.alphaCanvas(numCanvasGroup, 1, appearTime);

        LeanTween.alphaCanvas(numCanvasGroup, 0, appearTime).setDelay(moveTime);
	}

	private void Move()
	{
		//after shake
		Vector3 startPosition = _imgEnergy.transform.position;
		Vector3 controlPos = new Vector3(startPosition.x - 2.5f, startPosition.y - 0.2f, 0);
		Vector3 endPosition = new Vector3(_endPosition.x - move_ease_control_offset, _endPosition.y + move_ease_control_offset, 0);
		// The curve leaves toward a point 2.5 units left of and 0.2 below the icon, and arrives
		// through a point one unit left of and one unit above the target.
		LTBezierPath ltPath = new LTBezierPath(new Vector3[] { _imgEnergy.transform.position, endPosition, controlPos, _endPosition});

		LeanTween.move(_imgEnergy, ltPath, moveTime).setOnComplete(Disappear).setEase(LeanTweenType.easeOutCirc);
		LeanTween.scale(imgRT, scale_middle, moveTime);
	}

	private void Disappear()
	{
		LeanTween.scale(imgRT, scale_small, disappearTime).setOnComplete(DestroyFlying).setEase(LeanTweenType.easeOutBounce);
	}

	/// <summary>
	/// The object is removed one second after the bounce shrink ends.
	/// </summary>
	private void DestroyFlying()
	{
		Destroy(gameObject, 1f);
	}
}
