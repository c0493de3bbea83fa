using UnityEngine;

/*
 * a prefab for hand control hint appear in user's first time drag input
 */
public class UIControlHintHand : MonoBehaviour {

  [SerializeField] private GameObject _handGO;

  // Use this for initialization
  void Start() {
    // Bounces the hand between its start height and y 0 every half second, looping until the
    // object is destroyed.
    LeanTween.moveLocalY(_handGO, 0f, 0.5f).setEase(LeanTweenType.easeInCubic).setLoopPingPong();
  }

  // Update is called once per frame
  void Update() {

  }
}
