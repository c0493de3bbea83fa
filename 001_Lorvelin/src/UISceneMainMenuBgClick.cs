/*
 * Forwards clicks on the main-menu background to the big lorvelin that UISceneMainMenu assigns on
 * enable. An awake one gets RefreshTime, a sleeping one AwakeSuddenly, and with none assigned
 * nothing happens.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UISceneMainMenuBgClick : MonoBehaviour,IPointerClickHandler
{
    public UIBigLorvelinController bigLorvelin;

    public void OnPointerClick(PointerEventData eventData)
    {
        if (bigLorvelin != null)
        {
            if (bigLorvelin.IsAwake)
            {
                bigLorvelin.RefreshTime();
            }
            else
            {
                bigLorvelin.AwakeSuddenly();
            }


        }
    }
}
