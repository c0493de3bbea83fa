using UnityEngine;

/// <summary>
/// The big character on the main menu: a tap wakes it, it falls asleep again after a quiet spell
/// unless it is kept awake.
/// </summary>
public class UIBigLorvelinController : MonoBehaviour
{
	[SerializeField]
	private float _awakeSeconds = 10f;

	private bool _alwaysAwake;
	private float _sleepTime;

	public bool IsAwake { get; private set; }

	public void AlwaysAwake(bool value)
	{
		_alwaysAwake = value;
		if (value)
			AwakeSuddenly();
	}

	public void AwakeSuddenly()
	{
		IsAwake = true;
		RefreshTime();
	}

	public void RefreshTime()
	{
		_sleepTime = Time.time + _awakeSeconds;
	}

	void Update()
	{
		if (IsAwake && !_alwaysAwake && Time.time > _sleepTime)
			IsAwake = false;
	}
}
