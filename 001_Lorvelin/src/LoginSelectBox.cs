/*
 * Shows a choice between linking the local profile or the cloud profile, with a close button. The
 * handlers are static UnityActions assigned from outside; each choice button invokes its handler
 * and then destroys the box. Find reuses an open box or creates one from a Resources prefab.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class LoginSelectBox : MonoBehaviour
{
    /// <summary>
    /// Chooses which button ShowSimpliedProfileInfo fills: Local uses BtnLocal, Cloud uses BtnAir.
    /// </summary>
    public enum LinkProfileType
    {
        Local,
        Cloud
    }

    /// <summary>
    /// Static, so they are shared by every instance and stay assigned after a box is destroyed.
    /// </summary>
    public static UnityAction RunLinkToWelviNorAccountToCurrentDevice;
    public static UnityAction RunLinkToWelviNorAccountWithProgress;
    public static UnityAction CloseButtonCall;
    public GameObject BtnLocal;
    public GameObject BtnAir;
    public Button ButtonClose;

    public void Awake()
    {
        BtnLocal.GetComponent<Button>().onClick.AddListener(() =>
        {
            // With no handler assigned the click does nothing and the box stays open.
            if (RunLinkToWelviNorAccountToCurrentDevice != null)
            {
                RunLinkToWelviNorAccountToCurrentDevice();
                Destroy(gameObject);
            }
        });

        BtnAir.GetComponent<Button>().onClick.AddListener(() =>
        {
            if (RunLinkToWelviNorAccountWithProgress != null)
            {
                RunLinkToWelviNorAccountWithProgress();
                Destroy(gameObject);
            }
        });

        ButtonClose.GetComponent<Button>().onClick.AddListener(CloseLoginSelectBox);
    }

    /// <summary>
    /// Returns the first box found in the scene, otherwise instantiates Prefabs/LoginSelectBox; it
    /// returns null and logs an error if the prefab is missing or lacks this component.
    /// </summary>
    public static LoginSelectBox Find()
    {
        LoginSelectBox loginSelectBox = null;
        LoginSelectBox[] loginSelectBoxs = FindObjectsOfType<LoginSelectBox>();
        if (loginSelectBoxs == null || loginSelectBoxs.Length == 0)
        {
            loginSelectBox = null;
        }
        else
        {
            loginSelectBox = loginSelectBoxs[0];
        }

        if (loginSelectBox != null)
        {
            return loginSelectBox;
        }
        else
        {
            GameObject loginSmallBoxPrefab = Resources.Load<GameObject>("Prefabs/LoginSelectBox");
            if (loginSmallBoxPrefab != null)
            {
                GameObject loginSmallBoxGameObject = Instantiate(loginSmallBoxPrefab);
                loginSelectBox = loginSmallBoxGameObject.GetComponent<LoginSelectBox>();
            }

            if (loginSelectBox == null)
            {
                Debug.LogError("can not found login select box ui!");
            }

            return loginSelectBox;
        }
    }

    public void ShowSimpliedProfileInfo(List<string> playerInfo, LinkProfileType profileType, string iconId, string iconUrl)
    {
        switch (profileType)
        {
            case LinkProfileType.Local:
                BtnLocal.GetComponent<ShowSimplifiedLinkProfileInfo>().ShowSimplifiedProfileInfo(playerInfo);
                // The icon is looked up by iconId and falls back to the default portrait when the
                // lookup returns null.
                BtnLocal.GetComponent<ShowSimplifiedLinkProfileInfo>().icon.sprite = MonoSingleton<ResourceManager>.instance.GetAsset<Sprite>(iconId, true, true) ?? MonoSingleton<UserPortraitManager>.instance.defaultPortrait;
                break;
            case LinkProfileType.Cloud:
                BtnAir.GetComponent<ShowSimplifiedLinkProfileInfo>().ShowSimplifiedProfileInfo(playerInfo);
                BtnAir.GetComponent<ShowSimplifiedLinkProfileInfo>().icon.sprite = MonoSingleton<ResourceManager>.instance.GetAsset<Sprite>(iconId, true, true) ?? MonoSingleton<UserPortraitManager>.instance.defaultPortrait;
                break;
            default:
                break;
        }
    }

    public void CloseLoginSelectBox()
    {
        // The close handler is optional, but the box is destroyed either way.
        if (CloseButtonCall != null)
        {
            CloseButtonCall();
        }
        Destroy(gameObject);
    }
}
