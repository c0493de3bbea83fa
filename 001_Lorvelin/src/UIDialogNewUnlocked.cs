/*
 * Shows one newly unlocked character or power per dialog instance, taking the next name from two
 * static queues shared by all instances, characters first. The OK button becomes usable at the end
 * of the first frame. Pressing it spawns a fresh copy of the prefab in the same place to show the
 * following name or, when both queues are empty, invokes onAllUnlockedShown. The callback is
 * passed from each dialog to the next, so only the last dialog in the chain fires it.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Collections;
using System;

public class UIDialogNewUnlocked : MonoBehaviour
{
    [SerializeField] GameObject prefab;
    [SerializeField] Text dialogTitle;
    [SerializeField] RectTransform unlockedContainer;
    [SerializeField] Text unlockedTitle;

    [SerializeField] RectTransform tfLorvelinSkillInfo;
    [SerializeField] Text unlockedLorvelinSkillTitle;
    [SerializeField] Text unlockedLorvelinSkillDesc;

    [SerializeField] RectTransform tfPowerSkillInfo;
    [SerializeField] Text unlockedPowerSkillDesc;

    [SerializeField] Button btnOk;

    private string powerIconPath = "PowerIcon";

    private SpriteSet powerIconSet;

    /// <summary>
    /// These lists are static, so their entries outlive any single dialog. Start removes from the
    /// front, so names appear in the order they were added.
    /// </summary>
    public static List<string> newDobbles = new List<string>();
    public static List<string> newPowers = new List<string>();

    public System.Action onAllUnlockedShown;

    /// <summary>
    /// Guards OnClickButtonOK: it stays false until the end of the first frame and goes back to
    /// false on the first accepted click.
    /// </summary>
    private bool isAvailableClick = false;

    /// <summary>
    /// Children are destroyed from the last index down. Destroy takes effect later in the frame, so
    /// the new content is added one frame later in DelaySetupUI.
    /// </summary>
    private void SetupUI(string itemName)
    {
        var count = unlockedContainer.childCount;
        for (int idx = count - 1; idx >= 0; idx--)
        {
            Destroy(unlockedContainer.GetChild(idx).gameObject);
        }

        StartCoroutine(DelaySetupUI(itemName));

    }

    /// <summary>
    /// Resolves the name to a level-1 skill: a character name uses its first own skill id, and a
    /// power name maps directly to a skill id. A name found in neither dictionary leaves dsp null,
    /// and the dialog shows no content. An ACTIVE skill shows the character model and skill text;
    /// any other type shows the power icon and description.
    /// </summary>
    private IEnumerator DelaySetupUI(string itemName)
    {
        yield return new WaitForEndOfFrame();

        LorvelinSkillProperty dsp = null;

        if (MonoSingleton<LorvelinDataManager>.instance.lorvelinCharacterDictionary.ContainsKey(itemName))
        {
            int skillId = MonoSingleton<LorvelinDataManager>.instance.lorvelinCharacterDictionary[itemName].ownSkillID[0];
            Skill_ID_Level sil = new Skill_ID_Level(skillId, 1);
            dsp = MonoSingleton<LorvelinDataManager>.instance.lorvelinPowerUpDictionary[sil];
        }
        else if (MonoSingleton<LorvelinDataManager>.instance.lorvelinPowerDictionary.ContainsKey(itemName))
        {
            int skillId = MonoSingleton<LorvelinDataManager>.instance.lorvelinPowerDictionary[itemName];
            Skill_ID_Level sil = new Skill_ID_Level(skillId, 1);
            dsp = MonoSingleton<LorvelinDataManager>.instance.lorvelinPowerUpDictionary[sil];
        }

        if (dsp != null)
        {
            if (dsp.skillType == LorvelinSkill.ESkillType.ACTIVE)
            {
                tfLorvelinSkillInfo.gameObject.SetActive(true);
                tfPowerSkillInfo.gameObject.SetActive(false);

                dialogTitle.text = LocalizationManager.Get("LOC_NEWDOBBLE");
                unlockedTitle.text = LocalizationManager.Get(MonoSingleton<LorvelinDataManager>.instance.lorvelinCharacterDictionary[itemName].name);
                unlockedLorvelinSkillTitle.text = LocalizationManager.Get(dsp.name);
                unlockedLorvelinSkillDesc.text = LocalizationManager.Get(dsp.description);

                GameObject lorvelinAsset = MonoSingleton<ResourceManager>.instance.GetAsset<GameObject>(MonoSingleton<LorvelinDataManager>.instance.lorvelinCharacterDictionary[itemName].artAsset);
                GameObject instance = Instantiate<GameObject>(lorvelinAsset);
                instance.transform.parent = unlockedContainer;
                instance.transform.localPosition = Vector3.zero;
                // x and y are fixed at 150 to size the model for the UI. z keeps only the sign of
                // the prefab's z scale, so -2 becomes -1 and 3 becomes 1.
                instance.transform.localScale = new Vector3(150, 150, Mathf.Sign(instance.transform.localScale.z));

                instance.GetComponent<Animator>().SetBool("WinGame", true);
            }
            else
            {
                tfLorvelinSkillInfo.gameObject.SetActive(false);
                tfPowerSkillInfo.gameObject.SetActive(true);

                dialogTitle.text = LocalizationManager.Get("LOC_NEWPOWER");
                unlockedTitle.text = LocalizationManager.Get(dsp.name);
                unlockedPowerSkillDesc.text = LocalizationManager.Get(dsp.description);

                // The icon is built at runtime as a 400 by 400 UI Image under the container.
                // powerIconSet is loaded in Start before SetupUI, so it is set by the time this
                // delayed code runs.
                GameObject powerIcon = new GameObject("PowerIcon");
                RectTransform rtf = powerIcon.AddComponent<RectTransform>();
                rtf.SetParent(unlockedContainer, false);
                rtf.localPosition = Vector3.zero;
                rtf.localScale = Vector3.one;

                rtf.sizeDelta = new Vector2(400, 400);
                Image img = powerIcon.AddComponent<Image>();
                powerIcon.AddComponent<CanvasRenderer>();
                img.sprite = powerIconSet[dsp.icon];
            }
        }
    }

    /// <summary>
    /// Clearing isAvailableClick first means any further click is ignored before Destroy takes
    /// effect. If names remain, a new dialog from prefab takes this one's parent and pose and
    /// receives the callback, which is then cleared here. Otherwise the callback runs once and is
    /// cleared. This dialog is destroyed in both cases.
    /// </summary>
    private void OnClickButtonOK()
    {
        if (!isAvailableClick)
            return;

        isAvailableClick = false;

        AudioManager.Instance.PlaySFX("SFX_Button");

        if (newDobbles.Count > 0 || newPowers.Count > 0)
        {
            GameObject go = Instantiate(prefab);
            go.transform.SetParent(transform.parent);
            go.transform.position = transform.position;
            go.transform.rotation = transform.rotation;
            go.transform.localScale = Vector3.one;

            UIDialogNewUnlocked newUnlocked = go.GetComponent<UIDialogNewUnlocked>();
            newUnlocked.onAllUnlockedShown = onAllUnlockedShown;

            this.onAllUnlockedShown = null;

        }
        else
        {
            if(this.onAllUnlockedShown != null)
            {
                this.onAllUnlockedShown();
                this.onAllUnlockedShown = null;
            }
        }

        Destroy(gameObject);
    }

    // Use this for initialization
    void Start()
    {
        // Clicks are ignored until the coroutine runs at the end of this frame. One name is taken
        // per dialog: a character if any remain, otherwise a power. With both queues empty, only a
        // warning is logged and the dialog shows nothing.
        StartCoroutine(DelayEnableOKBtn());

        powerIconSet = MonoSingleton<ResourceManager>.instance.GetAsset<SpriteSet>(powerIconPath);

        if (newDobbles.Count > 0)
        {
            string itemName = newDobbles[0];
            newDobbles.RemoveAt(0);

            SetupUI(itemName);
        }
        else if (newPowers.Count > 0)
        {
            string itemName = newPowers[0];
            newPowers.RemoveAt(0);

            SetupUI(itemName);
        }
        else
        {
            Debug.LogWarning("Cannot get any unlocked from the lists!");
        }
    }

    /// <summary>
    /// RemoveAllListeners clears listeners added from script, so exactly one OK handler is
    /// attached.
    /// </summary>
    private IEnumerator DelayEnableOKBtn()
    {
        yield return new WaitForEndOfFrame();

        isAvailableClick = true;

        btnOk.onClick.RemoveAllListeners();
        btnOk.onClick.AddListener(OnClickButtonOK);
    }


}
