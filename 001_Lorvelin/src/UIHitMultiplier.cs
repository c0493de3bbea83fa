using UnityEngine;
using UnityEngine.UI;

public class UIHitMultiplier : MonoBehaviour {
	// hit bar level choice
	private float x2Value = 53f;

	private float x3Value = 106f;

	private float x4Value = 159f;
		
	//current value : reduce with time
	private float currentValue = 0;

	//reduce value with time
	private float currentReduceSpeed = 0;

	//used to notice if we reach x2 or x3, or x4.
	[HideInInspector]
	public int currentLevel;

	// used to change color in X2 , X3 , X4 image
	[HideInInspector]
	public int realTimeLevel;

	// gauge updates only run while this is set
	private bool isAvailable = false;

	public Text X2;
	public Text X3;
	public Text X4;

	public RectTransform hitFillBar;


	// Use this for initialization
	void Start () {
		currentLevel = 1;
		currentValue = 0.0f;
		hitFillBar.sizeDelta = new Vector2(36,currentValue);
	}
	
	// Update is called once per frame
	void Update () {
		if(!isAvailable) return;

		if (currentValue < x2Value) {
			realTimeLevel = 1;
		} 
		else if (currentValue < x3Value) {
			realTimeLevel = 2;
		}
		else if (currentValue < x4Value) {
			realTimeLevel = 3;
		}
		else {
			realTimeLevel = 4;
		}
		
		ResetTxtColor ();

		//reduce value
		if(currentValue > 0) {
			ReduceValueByTime();
		}
	}

	// reset Color when down and up levels
	void ResetTxtColor() {
		// Clear all three first so only the current tier stays red; level 1 leaves all of them
		// black.
		X2.color = X3.color = X4.color = Color.black;
		
		switch (realTimeLevel) {
		case 2:
			X2.color = Color.red;
			break;
		case 3:
			X3.color = Color.red;
			break;
		case 4:
			X4.color = Color.red;
			break;
		}
	}

	public void AddValueByMatch() {
	}

	// reduce value by time
	public void ReduceValueByTime() {
		currentValue -= currentReduceSpeed * Time.deltaTime;
		// Bar height follows the value; width stays fixed at 36.
		hitFillBar.sizeDelta = new Vector2(36,currentValue);
	}

}
