using UnityEngine;

/// <summary>
/// The main menu's big character: awake for a while after a tap, then it dozes off, unless kept
/// always awake. Its animator's "Awake" flag shows the state.
/// </summary>
public class UIBigLorvelinController : MonoBehaviour
{
    [SerializeField] private Animator _animator;
    [SerializeField] private float _awakeDuration = 10f;

    private bool _alwaysAwake;
    private float _sleepTime;

    public bool IsAwake { get { return _animator.GetBool("Awake"); } }

    public void AlwaysAwake(bool value)
    {
        _alwaysAwake = value;
        if (value)
            AwakeSuddenly();
    }

    public void AwakeSuddenly()
    {
        _animator.SetBool("Awake", true);
        RefreshTime();
    }

    public void RefreshTime()
    {
        _sleepTime = Time.time + _awakeDuration;
    }

    void Update()
    {
        if (!_alwaysAwake && IsAwake && Time.time > _sleepTime)
            _animator.SetBool("Awake", false);
    }
}
