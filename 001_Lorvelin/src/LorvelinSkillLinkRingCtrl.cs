/*
 * Places a ring effect at a given world position with its scale reset to one.
 */
using UnityEngine;

public class LorvelinSkillLinkRingCtrl : MonoBehaviour {

    public void GenerateRing(Vector3 position) {
        this.gameObject.transform.position = position;
        this.gameObject.transform.localScale = Vector3.one;
    }

}
