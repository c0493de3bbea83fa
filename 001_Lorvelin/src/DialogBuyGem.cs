using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds no logic; it only marks the gem purchase dialog.
/// </summary>
public class DialogBuyGem : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
