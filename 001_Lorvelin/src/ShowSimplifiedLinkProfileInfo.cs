/*
 * Fills its Text labels in order from a list of strings; a list shorter than the label array
 * leaves every label unchanged, and extra entries are ignored.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ShowSimplifiedLinkProfileInfo : MonoBehaviour
{
    public Text[] simplifiedProfileInfo;
    public Image icon;
    public void ShowSimplifiedProfileInfo(List<string> information)
    {
        if (information.Count >= simplifiedProfileInfo.Length)
        {
            for (int i = 0; i < simplifiedProfileInfo.Length; i++)
            {
                simplifiedProfileInfo[i].text = information[i];
            }
        }
    }
}
