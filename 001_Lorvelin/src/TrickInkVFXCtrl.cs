/*
 * Runs one ink splash. It plays the effect, freezes the ink after 2.5 s and resumes it 4 s before
 * totalTime ends. The object destroys itself 5 s after that; with totalTime 10 this gives 2.5, 6
 * and 11 s.
 */
using UnityEngine;
using System.Collections;

public class TrickInkVFXCtrl : MonoBehaviour {
	private const float pause_time = 2.5f;
	private const float vanish_time = 4f;


	[SerializeField]private ParticleSystem effect;
	[SerializeField]private ParticleSystem ink;

	public void Play(float time){
		effect.Play (true);
		StartCoroutine (this.DelayDestroy (time));

	}

	IEnumerator DelayDestroy(float totalTime){
		yield return new WaitForSeconds(pause_time);
		// Passing false pauses only this particle system, not its children.
		ink.Pause (false);

		yield return new WaitForSeconds(totalTime-vanish_time-pause_time);
		ink.Play ();
		yield return new WaitForSeconds(5f);

		Destroy (this.gameObject);
	}
}
