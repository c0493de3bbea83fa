using UnityEngine;
using UnityEngine.UI;

public class SpriteRotator : MonoBehaviour
{
    [SerializeField]
    private float rotateSpeed;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Spins around the Z axis at rotateSpeed degrees per second, independent of frame rate.
        transform.localEulerAngles += Vector3.forward * rotateSpeed * Time.deltaTime;
    }
}
