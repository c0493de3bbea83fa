/*
 * Destroys this item's whole GameObject when Destory is called.
 */
using UnityEngine;

public class ScrollViewItem : MonoBehaviour {

    public void Destory()
    {
        GameObject.Destroy(this.gameObject);
    }
}
