/*
 * Base for a fury mode type: keeps the FuryModeController it is given and offers empty virtual
 * hooks for start, teardown, enter and quit animations, and a per-symbol operation.
 */
using UnityEngine;
using UnityEngine.UI;
using DarkTonic.MasterAudio;

public class FuryMode : MonoBehaviour {
	protected FuryModeController furyModeController;
	public void SetFuryModeController(FuryModeController controller){
		furyModeController=controller;
	}
	public virtual void StartFuryModeType(){
	}
	public virtual void DestroyFuryModeType(){
	}
	public virtual void ShowEnterAnimation(){
	}
	public virtual void ShowQuitAnimation(){
	}
	public virtual void FuryModeOperation(int symbolID){
	}
}
