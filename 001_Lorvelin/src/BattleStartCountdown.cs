/*
 * Shows the start countdown by enabling its object and firing the animator's "Start" trigger, and
 * Stop hides it. isPlaying mirrors those calls, and two methods play the countdown sounds.
 */
using UnityEngine;

public class BattleStartCountdown : MonoBehaviour
{
    [SerializeField]
    private Animator animator;

    public bool isPlaying = false;

    public void Play()
    {
        isPlaying = true;
        gameObject.SetActive(true);
        animator.SetTrigger("Start");
    }

    public void Stop()
    {
        gameObject.SetActive(false);
        isPlaying = false;
    }

    public void PlayAudio321()
    {
        AudioManager.Instance.PlaySFX("SFX_Start_Time_321");
    }

    public void PlayAudioGo()
    {
        AudioManager.Instance.PlaySFX("SFX_Start_Time_Go");
    }
}
