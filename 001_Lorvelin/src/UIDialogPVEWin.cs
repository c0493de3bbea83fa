/*
 * Plays the end-of-level win sequence for a PVE match as one timed coroutine and hands out its
 * rewards. SetGameResult starts ShowDialog. ShowDialog fills the title and goal lines and pops the
 * rank stars, then grows layoutMainPage in three steps (800, 1330, then 1620 high), opens the
 * treasure box, throws reward cards from boxCenter onto dropZones and enables the buttons. A click
 * anywhere sets userSkipFlag, which cuts InterruptableWaitForSeconds short and can make the next
 * expansion four times faster; ShowDialog clears the flag between phases. RegroupRewardItems
 * splits gold across spare drop zones, and UpdateExtraRewards can later scale the landed coin
 * counts.
 */
using Lorvelin.Net;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIDialogPVEWin : MonoBehaviour, IPointerClickHandler
{
    /* Serialize Field */
    [SerializeField] private RectTransform layoutMainPage = null;
    [SerializeField] private Text txtChapter = null;
    [SerializeField] private Text txtLevel = null;
    [SerializeField] private RectTransform layoutGoals = null;
    [SerializeField] private Text txtGoals = null;
    [SerializeField] private Image[] imgGoalSlots = null;
    [SerializeField] private Image[] imgGoalTicks = null;
    [SerializeField] private RectTransform layoutReward = null;
    [SerializeField] private GameObject treasureBoxObj = null;
    [SerializeField] private CanvasGroup boxAnimationCanvasGroup = null;
    [SerializeField] private Animator boxAnimator = null;
    [SerializeField] private GameObject boxOpenVFXObj = null;
    [SerializeField] private CanvasGroup layoutRewardResultCanvasGroup = null;
    [SerializeField] private Transform[] tfIconContainers = null;
    [SerializeField] private Text[] txtRewardCounts = null;
    [SerializeField] private RectTransform layoutButton = null;
    [SerializeField] private GameObject boxItemPrefab = null;
    [SerializeField] private Transform boxCenter = null;
    /// <summary>
    /// Landing spots for thrown rewards, indexed by throw order. Their count sets how many parts
    /// gold is split into. Each needs a child named Shadow with a CanvasGroup and a TrailRenderer
    /// on it or below it.
    /// </summary>
    [SerializeField] private Transform[] dropZones = null;
    [SerializeField] private CanvasGroup boxAnimMaskCanvasGroup = null;
    [SerializeField] private GameObject objYouWin = null;
    [SerializeField] private Image[] rankStars = null;
    [SerializeField] private GameObject[] rankStarVFXs = null;
    /// <summary>
    /// Moves toward anchored position zero during the first expansion and is snapped there after
    /// it.
    /// </summary>
    [SerializeField] private RectTransform slider = null;
    public Button btnContinue = null;
    public Button btnViewAds = null;
    public Button btnRetry = null;

    // Additional button(s)
    [SerializeField] private Text txtEnergy = null;

    // Reward sprite
    [SerializeField] private Sprite spriteCoin = null;
    [SerializeField] private Sprite spriteGem = null;
    [SerializeField] private Sprite spriteEnergy = null;
    [SerializeField] private Sprite spriteExp = null;
    [SerializeField] private Sprite spriteBox = null;
    //card resource v2
    private string characterIconPath = "CardIcon";
    /// <summary>
    /// Loaded in Start and indexed by icon name in GenerateRewardItems. ShowDialog reaches that
    /// step only after several seconds of waits.
    /// </summary>
    private SpriteSet characterIcon;
    private string powerIconPath = "PowerIcon";
    private SpriteSet powerIcon;

    /* Controls */
    [SerializeField] public UIControlCharacterPVEResult characterModel;

    // Simple bools.
    private bool userSkipFlag;
    /// <summary>
    /// Shared by every instance. canGetDoubleReward gates the ad button at the end of ShowDialog,
    /// and canRetryLevel sets whether Retry becomes interactable.
    /// </summary>
    public static bool canGetDoubleReward = true;
    public static bool canRetryLevel = true;

    /// <summary>
    /// Any click on the dialog sets the skip flag. It stays set until ShowDialog clears it, so one
    /// click ends every InterruptableWaitForSeconds still pending in the current phase.
    /// </summary>
    void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
    {
        userSkipFlag = true;
    }

    void Start ()
    {
        //card resource v2
        characterIcon = ResourceManager.instance.GetAsset<SpriteSet>(characterIconPath, true, true);
        powerIcon = ResourceManager.instance.GetAsset<SpriteSet>(powerIconPath, true, true);
    }

    /// <summary>
    /// Replays the win animation each time the object is enabled, unless no character is equipped;
    /// in that case SetGameResult has hidden the model.
    /// </summary>
    void OnEnable()
    {
        if (!LorvelinInBattle.instance.isNoEquiped)
        {
            characterModel.PlayWin();
        }
    }

    /* Public Methods */
    public void SetGameResult(GameResult result, BattleData battleData, Dictionary<string, int> rewards)
    {
        // With a character equipped, the model is prepared before the sequence; otherwise it stays
        // hidden for the whole dialog.
        if (!LorvelinInBattle.instance.isNoEquiped)
        {
            characterModel.InitPlay(true);
        }
        else
        {
            characterModel.gameObject.SetActive(false);
        }

        // The sequence runs as a coroutine on this component, so the object must be active when
        // this is called.
        StartCoroutine(ShowDialog(result, battleData, rewards));
    }

    /* Animation */

    // Update Goals UI.
    private int UpdateGoals(GameResult result, Dictionary<EExtraGoal, UnityEngine.Object> extraGoalDic)
    {
        txtGoals.text = string.Empty;

        txtEnergy.text = GameConfig.GetValue<int>("EnergyCostPerMatch").ToString();

        // Counts goal lines written, not goals met. The score line always counts, and each ITEM or
        // COMBO extra goal adds one. ShowDialog uses this count to hide spare goal slots and to
        // animate that many ticks.
        int goalsAchieved = 0;
        var stringBuilder = new StringBuilder();
        // {0:n0} formats with group separators and no decimals; for example, 12345 becomes 12,345
        // under a culture that groups with commas.
        stringBuilder.AppendLine(string.Format(LocalizationManager.Get("LOC_RESULT_1"), string.Format("{0:n0}", result.gameScoreResult.totalScore), string.Format("{0:n0}", BattleManager.Instance.battleData.oneStarScore)));
        goalsAchieved++;
        foreach (var extraGoal in extraGoalDic)
        {
            // The dictionary holds UnityEngine.Object values, so each one is read back as GoalData
            // here.
            var goalData = extraGoal.Value as GoalData;
            switch (extraGoal.Key)
            {
                case EExtraGoal.ITEM:
                    stringBuilder.AppendLine(string.Format(LocalizationManager.Get("LOC_RESULT_2"), goalData.currentCount, goalData.goalCount, goalData.name));
                    goalsAchieved++;
                    break;
                case EExtraGoal.COMBO:
                    stringBuilder.AppendLine(string.Format(LocalizationManager.Get("LOC_RESULT_3"), goalData.currentCount, goalData.goalCount, goalData.combType));
                    goalsAchieved++;
                    break;
                // Unknown goal kinds get no line and are not counted, so no slot or tick is shown
                // for them.
                default:
                    Debug.Log("No this kind of extra goal!!!");
                    break;
            }
        }

        txtGoals.text = stringBuilder.ToString();
        return goalsAchieved;
    }

    // Display dialog
    private IEnumerator InterruptableWaitForSeconds(float seconds)
    {
        // Time.time follows Time.timeScale, so the wait stretches or stops with it. If the flag is
        // already set on entry, the wait ends on the first check without yielding a frame.
        float timeOnStart = Time.time;
        while (Time.time - timeOnStart < seconds)
        {
            if (userSkipFlag)
            {
                yield break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Each phase waits on the one before it. The buttons stay non-interactable until the last
    /// expansion has finished.
    /// </summary>
    private IEnumerator ShowDialog(GameResult result, BattleData battleData, Dictionary<string, int> rewards)
    {
        if (!LorvelinInBattle.instance.isNoEquiped)
        {
            characterModel.PlayWin();
        }

        // Speed is in size units per second. At 2000 and a 0.016 s frame, the page grows 32 units
        // per frame.
        float expandSpeed = BattleConfigs.GetValue<float>("WinLoseWindowExpandSpeed");

        btnContinue.interactable = false;
        btnRetry.interactable = false;
        btnViewAds.interactable = false;
        btnViewAds.gameObject.SetActive(false); //hide btnDouble first

        /* Intro */
        txtChapter.text = LocalizationManager.Get("LOC_CHAPTER_2") + " " + battleData.chapter;
        txtLevel.text = LocalizationManager.Get("LOC_PVE_LEVEL") + " " + battleData.level;
        // Stars, ticks and unused goal slots start at zero scale so the tweens below can pop them
        // in.
        for (int i = 0; i < rankStars.Length; ++i)
        {
            rankStars[i].transform.localScale = new Vector3(0f, 0f, 1);
        }
        for (int i = 0; i < imgGoalTicks.Length; ++i)
        {
            imgGoalTicks[i].transform.localScale = new Vector3(0f, 0f, 1);
        }
        var goalsAchieved = UpdateGoals(result, battleData.extraGoalDic);
        // Hides slots from index goalsAchieved up. For example, one extra goal gives two lines, so
        // slots 0 and 1 stay visible.
        for (int i = goalsAchieved; i < imgGoalSlots.Length; ++i)
        {
            imgGoalSlots[i].transform.localScale = new Vector3(0f, 0f, 1);
        }

        LeanTween.scaleX(this.objYouWin, 1f, 1.2f).setEase(LeanTweenType.easeOutElastic);

        // A click during this wait leaves the flag set through the star loop, so every star wait
        // is skipped as well.
        yield return StartCoroutine(InterruptableWaitForSeconds(1.45f));

        // Star count is rankLevel plus one, with a minimum of one; a rank value of 2 shows three
        // stars. rankStars and rankStarVFXs need that many entries. Each star plays an SFX named
        // with its 1-based number, such as SFX_Goal_Progress_03.
        for (int i = 0; i < Mathf.Max(1,(int)result.rankLevel + 1); ++i)
        {
            LeanTween.scale(rankStars[i].gameObject, new Vector3(1f, 1f, 1), 0.4f).setEase(LeanTweenType.easeOutElastic);
            rankStarVFXs[i].SetActive(true);
            AudioManager.Instance.PlaySFX("SFX_Goal_Progress_0" + (i + 1));
            yield return StartCoroutine(InterruptableWaitForSeconds(0.8f));
        }

        // Clearing the flag here means only a click in the next half second speeds up the first
        // expansion.
        userSkipFlag = false;
        yield return StartCoroutine(InterruptableWaitForSeconds(0.5f));

        // A click during that wait quadruples the speed for this expansion only; the saved speed
        // is restored afterwards.
        float originalExpandSpeed = expandSpeed;
        if (userSkipFlag)
        {
            expandSpeed *= 4f;
        }
        // Grows the page until its height is approximately 800. MoveTowards never overshoots, so
        // the loop ends on the target.
        while (!Mathf.Approximately(layoutMainPage.sizeDelta.y, 800f))
        {
            layoutMainPage.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Mathf.MoveTowards(layoutMainPage.sizeDelta.y, 800f, expandSpeed * Time.deltaTime));
            slider.anchoredPosition = Vector2.MoveTowards(slider.anchoredPosition, Vector2.zero, expandSpeed * Time.deltaTime);
            yield return null;
        }
        BounceDialog();
        // The slider moves at the same speed as the height and may not have reached zero when the
        // height does, so it is snapped there.
        slider.anchoredPosition = Vector2.zero;

        expandSpeed = originalExpandSpeed;
        userSkipFlag = false;
        yield return StartCoroutine(InterruptableWaitForSeconds(0.5f));

        for (int i = 0; i < goalsAchieved; ++i)
        {
            LeanTween.scale(imgGoalTicks[i].gameObject, new Vector3(1f, 1f, 1), 0.4f).setEase(LeanTweenType.easeInOutBack);
            yield return StartCoroutine(InterruptableWaitForSeconds(0.5f));
        }
        userSkipFlag = false;
        yield return StartCoroutine(InterruptableWaitForSeconds(0.5f));

        // If results are still pending from the server, a loading overlay shows and the sequence
        // polls every 0.25 s until the flag clears, before opening the reward section.
        if (UIManagerForBattle.Instance.NeedsWaitingForServer)
        {
            LoadingManager.instance.ShowLoading();

            while (UIManagerForBattle.Instance.NeedsWaitingForServer)
            {
                yield return new WaitForSeconds(0.25f);
            }

            LoadingManager.instance.HideLoading();
        }

        // Clicks during the last tick wait or the server wait speed up the growth to 1330 in the
        // same way.
        originalExpandSpeed = expandSpeed;
        if (userSkipFlag)
        {
            expandSpeed *= 4f;
        }
        while (!Mathf.Approximately(layoutMainPage.sizeDelta.y, 1330f))
        {
            layoutMainPage.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Mathf.MoveTowards(layoutMainPage.sizeDelta.y, 1330f, expandSpeed * Time.deltaTime));
            yield return null;
        }
        BounceDialog();

        expandSpeed = originalExpandSpeed;
        userSkipFlag = false;

        layoutReward.gameObject.SetActive(true);
        yield return StartCoroutine(InterruptableWaitForSeconds(0.5f));

        // Box Movement
        AudioManager.Instance.PlaySFX("SFX_BOXAPPEAR");
        layoutReward.gameObject.SetActive(true);

        LeanTween.alphaCanvas(boxAnimationCanvasGroup, 1f, 1f);
        LeanTween.alphaCanvas(boxAnimMaskCanvasGroup, 1f, 1f);

        // The box steps use plain WaitForSeconds, so clicks do not shorten them.
        yield return new WaitForSeconds(1.0f);

        boxAnimator.SetTrigger("OpenBox");
        boxOpenVFXObj.SetActive(true);
        yield return new WaitForSeconds(1.6f);
        AudioManager.Instance.PlaySFX("SFX_BoxOpen");
        AudioManager.Instance.PlaySFX("SFX_REWARD");
        yield return new WaitForSeconds(0.4f);

        // Items are thrown as the box opens; each flight lasts 0.8 s plus 0.1 s per throw order.
        GenerateRewardItems(rewards);
        LeanTween.alphaCanvas(layoutRewardResultCanvasGroup, 1f, 0.4f);

        yield return new WaitForSeconds(0.9f);

        LeanTween.alphaCanvas(boxAnimationCanvasGroup, 0f, 0.2f);
        boxOpenVFXObj.GetComponentInChildren<ParticleSystem>().Stop(true);

        // Waits 0.1 s per reward key plus 0.9 s; three keys give 1.2 s. The count is of dictionary
        // keys, taken before gold is split.
        yield return new WaitForSeconds(rewards.Keys.Count * 0.1f + 0.9f);
        LeanTween.alphaCanvas(boxAnimMaskCanvasGroup, 0f, 1f);

        yield return StartCoroutine(InterruptableWaitForSeconds(0.5f));

        for (int dropZoneIndex = 0; dropZoneIndex < dropZones.Length; ++dropZoneIndex)
        {
            dropZones[dropZoneIndex].GetComponentInChildren<TrailRenderer>().enabled = false;
        }

        originalExpandSpeed = expandSpeed;
        if (userSkipFlag)
        {
            expandSpeed *= 4f;
        }


        while (!Mathf.Approximately(layoutMainPage.sizeDelta.y, 1620f))
        {
            layoutMainPage.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Mathf.MoveTowards(layoutMainPage.sizeDelta.y, 1620f, expandSpeed * Time.deltaTime));
            yield return null;
        }
        BounceDialog();

        expandSpeed = originalExpandSpeed;
        userSkipFlag = false;

        layoutButton.gameObject.SetActive(true);
        btnContinue.interactable = true;
        // Continue is always enabled here, while Retry follows the shared canRetryLevel flag.
        btnRetry.interactable = canRetryLevel;


        Debugger.Log("UIDialogPVEWin::ShowDialog");

        // Logs one analytics event per reward key, with the key lowercased and its amount, tagged
        // as chapter_<n>_level_<m>.
        foreach (var reward in rewards)
        {
            MonoSingleton<AnalyticsLogger>.instance.LogGetUseDrop("player", true, AnalyticsLogger.EContext.REWARD_ENDMATCH,
                "pve", "gold", "chapter_" + BattleManager.Instance.battleData.chapter + "_level_" + BattleManager.Instance.battleData.level,
                AnalyticsLogger.instance.lastMatchSessionId, "gold", "", reward.Key.ToLower(), reward.Value, "");
        }

        var isOnline = !MonoSingleton<NetworkManager>.instance.offline;
        var isAdAvailable = MonoSingleton<FyberManager>.instance.IsRewardedAdAvailable();

        Debugger.Log(String.Format("OnEnable online = {0} adAvailable {1}", isOnline, isAdAvailable));

        // The double-reward ad button appears only when canGetDoubleReward allows it, the game is
        // online and a rewarded ad is ready. It is shown and enabled together.
        btnViewAds.gameObject.SetActive(canGetDoubleReward && isOnline && isAdAvailable);
        btnViewAds.interactable = canGetDoubleReward && isOnline && isAdAvailable;
    }

    /// <summary>
    /// Turns the reward dictionary into a list of (key, amount) entries, one per drop zone to fill.
    /// Non-gold rewards pass through unchanged. A gold reward is cut into random parts that still
    /// add up to its amount, using the drop zones the other rewards leave free.
    /// </summary>
    private List<Tuple<string,int>> RegroupRewardItems(Dictionary<string,int> rewardDict)
    {
        List<Tuple<string, int>> regroupedRewardsItems = new List<Tuple<string, int>>();

        foreach (var reward in rewardDict)
        {
            ItemType rewardType = ItemTypeUtilty.GetType(reward.Key);
            if (rewardType == ItemType.Gold)
            {
                // Each other reward gets one zone and gold gets the rest; 5 zones and 3 reward
                // keys give 3 gold parts. With one zone or fewer to spare, gold stays whole.
                int splitCount = dropZones.Length - rewardDict.Count + 1;
                
                if(splitCount > 1) //must split coins to prevent reward overflowing
                {
                    int rewardCount = reward.Value;
                    // Minimum share per part, so that each part holds at least 11 coins; for 200
                    // gold it is 0.055.
                    float perCoinMinSize = 11.0f / rewardCount;

                    float[] splits = new float[splitCount];

                    for ( int splitIdx = 0; splitIdx < splitCount; splitIdx++ )
                    {
                        splits[splitIdx] = 1.0f / splitCount;
                    }

                    // Parts are paired as (0,1), (2,3) and so on. Each pair gets opposite random
                    // shifts of up to 80% of an equal share, so the total stays 1.
                    for (int splitIdx = 0; splitIdx < splitCount -1; splitIdx += 2)
                    {
                        float randRatio = UnityEngine.Random.Range(-(1.0f / splitCount) * 0.8f, (1.0f / splitCount) * 0.8f);
                        splits[splitIdx] += randRatio;
                        splits[splitIdx + 1] -= randRatio;
                    }

                    // With an odd count, the last part has no pair. It gets its own shift, and the
                    // others share the opposite amount equally, again keeping the total at 1.
                    if (splitCount % 2 == 1)
                    {
                        float randRatio = UnityEngine.Random.Range(-(1.0f / splitCount) * 0.8f, (1.0f / splitCount) * 0.8f);
                        splits[splitCount-1] += randRatio;

                        for (int splitIdx = 0; splitIdx < splitCount - 1; splitIdx++)
                        {
                            splits[splitIdx] -= randRatio/(splitCount-1);
                        }
                    }

                    //check if any split is already < perCoinSize to ensure every coin has enough space to stack
                    float deductedSize = 0;
                    // Any part below the minimum is raised to it, and the amount added is
                    // collected in deductedSize.
                    for (int splitIdx = 0; splitIdx < splitCount; splitIdx++)
                    {
                        if (splits[splitIdx] < perCoinMinSize)
                        {
                            deductedSize += perCoinMinSize - splits[splitIdx];
                            splits[splitIdx] = perCoinMinSize;
                        }

                    }

                    //deducted ratio from any split that is already smaller than perCoinMinSize
                    for (int splitIdx = 0; splitIdx < splitCount; splitIdx++)
                    {
                        // That amount is then taken back from parts above the minimum, each
                        // lowered no further than the minimum, until it is used up.
                        if (deductedSize == 0) break;

                        if (splits[splitIdx] > perCoinMinSize)
                        {
                            float availableSizeToDeduct = Mathf.Min(splits[splitIdx]-perCoinMinSize,deductedSize);

                            splits[splitIdx] = splits[splitIdx] - availableSizeToDeduct;
                            deductedSize -= availableSizeToDeduct;
                        }
                    }

                    //split into eachReward
                    int[] eachReward = new int[splitCount];
                    int remainRewardCount = rewardCount;

                    for (int splitIdx = 0; splitIdx < splitCount; splitIdx++)
                    {
                        eachReward[splitIdx] = Mathf.RoundToInt(splits[splitIdx] * rewardCount);
                        // Each part becomes a coin count rounded to the nearest coin, then down to
                        // a multiple of 10. For example, 0.37 of 125 is 46.25, which rounds to 46
                        // and becomes 40.
                        eachReward[splitIdx] = eachReward[splitIdx] - (eachReward[splitIdx] % 10);

                        remainRewardCount -= eachReward[splitIdx];
                    }

                    //put remainRewardCount on to the smallest split
                    int minReward = eachReward.Min();
                    // Coins lost to rounding go to the first smallest part, so the parts sum to
                    // the full amount. With 125 split into thirds, each part becomes 40 and the
                    // first gets the other 5, giving 45, 40, 40.
                    for(int splitIdx = 0; splitIdx < splitCount; splitIdx++)
                    {
                        if(eachReward[splitIdx] == minReward)
                        {
                            eachReward[splitIdx] += remainRewardCount;
                            break;
                        }
                    }
                    remainRewardCount = 0;

                    //add to regroupdeRewardItems
                    for (int splitIdx = 0; splitIdx < eachReward.Length; splitIdx++)
                    {
                        // Every part keeps the gold key, so the list can hold several gold
                        // entries.
                        regroupedRewardsItems.Add(new Tuple<string, int>(reward.Key, eachReward[splitIdx]));
                    }
                }
                else
                {
                    regroupedRewardsItems.Add(new Tuple<string, int>(reward.Key, reward.Value));
                }
            }
            else
            {
                regroupedRewardsItems.Add(new Tuple<string, int>(reward.Key, reward.Value));
            }
        }
        return regroupedRewardsItems;
    }
    // Box methods
    private void GenerateRewardItems(Dictionary<string, int> rewardDict)
    {
        // idx is both the throw order and the drop zone index; it advances only for items that are
        // thrown.
        int idx = 0;
        var regroupedRewardList = RegroupRewardItems(rewardDict);
        foreach (var i in regroupedRewardList)
        {
            // At most five items are thrown; the rest of the list is not displayed.
            if (idx >= 5)
                break;

            ItemType type = ItemTypeUtilty.GetType(i.Item1);

            // Box rewards are not shown and take no drop zone.
            if(type == ItemType.Box)
            {
                continue;
            }
            // Each item is built under boxCenter at zero offset so the throw starts from the box.
            GameObject reward = Instantiate(boxItemPrefab);
            RectTransform rt = reward.GetComponent<RectTransform>();
            rt.SetParent(boxCenter, false);
            rt.localPosition = Vector3.zero;
            rt.localEulerAngles = Vector3.zero;
            rt.localScale = Vector3.one;
            // The prefab must have Loft/UpperLayer children named ItemIcon, CardBG and Quantity,
            // plus Loft/item_trail.
            Image item = rt.FindChild("Loft/UpperLayer/ItemIcon").GetComponent<Image>();
            Image cardBG = rt.FindChild("Loft/UpperLayer/CardBG").GetComponent<Image>();
            item.raycastTarget = false;

            switch (type)
            {
                case ItemType.Gold:
                    item.sprite = spriteCoin;
                    break;
                case ItemType.Gem:
                    item.sprite = spriteGem;
                    break;
                case ItemType.Energy:
                    item.sprite = spriteEnergy;
                    break;
                case ItemType.Experience:
                    item.sprite = spriteExp;
                    item.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
                    break;
                // Card rewards look up the character through the reward key and show that
                // character's icon over the card background.
                case ItemType.Lorvelin:
                case ItemType.LorvelinCard:
                    //card resource v2
                    cardBG.gameObject.SetActive(true);
                    string characterId = GamePlayDataManager.instance.lorvelinCardInfos[i.Item1].lorvelinId;
                    item.sprite = characterIcon[MonoSingleton<LorvelinDataManager>.instance.lorvelinCharacterDictionary[characterId].icon];
                    item.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
                    item.transform.localPosition = new Vector3(0f, -18f, 0f);
                    break;
                case ItemType.Power:
                case ItemType.PowerCard:
                    //card resource v2
                    string powerId = GamePlayDataManager.instance.powerCardInfos[i.Item1].powerId;
                    // Power cards go from the reward key to a power id, then to an upgrade id. The
                    // icon shown is the one for level 1 of that upgrade.
                    int upgradeId = MonoSingleton<LorvelinDataManager>.instance.lorvelinPowerDictionary[powerId];

                    item.sprite = powerIcon[MonoSingleton<LorvelinDataManager>.instance.lorvelinPowerUpDictionary[new Skill_ID_Level(upgradeId, 1)].icon];
                    item.transform.localScale = new Vector3(1f, 1f, 1f);
                    break;
                case ItemType.Box:
                    //card resource v2
                    item.sprite = spriteBox;
                    item.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
                    break;
                default:
                    item.sprite = null;
                    break;
            }

            Text cardNumber = rt.FindChild("Loft/UpperLayer/Quantity").GetComponent<Text>();
            cardNumber.text = i.Item2.ToString();

            // A fresh copy per iteration, so each completion callback keeps its own index. idx is
            // shared by all iterations and would hold the final count by the time the callbacks
            // run.
            int throwOrder = idx;
            Transform loftTransform = rt.FindChild("Loft");

            // Flight to the zone takes 0.8 s plus 0.1 s per order. The Loft rise and fall each
            // take half of that (0.4 s plus 0.05 s per order), so the card touches down as it
            // arrives. At order 2, that is a 1.0 s flight, 0.5 s up and 0.5 s down.
            LeanTween.rotate(reward, dropZones[throwOrder].eulerAngles, 0.8f + throwOrder * 0.1f);
            LeanTween.move(reward, dropZones[throwOrder].position, 0.8f + throwOrder * 0.1f).setEase(LeanTweenType.linear);
            LeanTween.scale(reward, new Vector3(2f, 2f, 1f), 0.4f + throwOrder * 0.05f);
            LeanTween.moveLocalY(loftTransform.gameObject, 150f, 0.4f + throwOrder * 0.05f).setEase(LeanTweenType.easeOutCubic).setOnComplete(() =>
            {
                LeanTween.moveLocalY(loftTransform.gameObject, 0f, 0.4f + throwOrder * 0.05f).setEase(LeanTweenType.easeInCubic).setOnComplete(() =>
                {
                    // On landing, the item moves under its drop zone and is named Reward, which is
                    // the path UpdateExtraRewards searches.
                    reward.transform.SetParent(dropZones[throwOrder], true);
                    reward.name = "Reward";
                    reward.transform.localPosition = Vector3.zero;
                    reward.transform.localEulerAngles = Vector3.zero;

                    rt.FindChild("Loft/item_trail").GetComponentInChildren<ParticleSystem>().Stop(true);
                });

                // The zone's shadow fades in, and the item shrinks from 2 to 1.6 while it falls.
                LeanTween.alphaCanvas(dropZones[throwOrder].FindChild("Shadow").GetComponent<CanvasGroup>(), 1f, 0.25f + throwOrder * 0.05f).setEase(LeanTweenType.easeInCubic);
                LeanTween.scale(reward, new Vector3(1.6f, 1.6f, 1f), 0.4f + throwOrder * 0.05f);
            });

            idx++;
        }
    }

    // Bounce dialog
    private void BounceDialog()
    {
        // Squashes the page height to 1.06, 0.96 and 1.02, then back to 1, in chained tweens
        // lasting 0.22 s in all.
        LeanTween.scaleY(layoutMainPage.gameObject, 1.06f, 0.04f).setOnComplete(() =>
        {
            LeanTween.scaleY(layoutMainPage.gameObject, 0.96f, 0.08f).setOnComplete(() =>
            {
                LeanTween.scaleY(layoutMainPage.gameObject, 1.02f, 0.06f).setOnComplete(() =>
                {
                    LeanTween.scaleY(layoutMainPage.gameObject, 1f, 0.04f);
                });
            });
        });
    }

    /// <summary>
    /// Only an equipped character has a model to release.
    /// </summary>
    public void DestroyCharacterDisplay()
    {
        if (!LorvelinInBattle.instance.isNoEquiped)
        {
            characterModel.DestroyPlay();
        }
    }

    // update coins if user use energy coins
    public void UpdateExtraRewards( float multiplier )
    {
        // Drop zones without a child named "Reward" are skipped.
        foreach (Transform tf in dropZones)
        {
            // Only landed items are found, because they are renamed Reward and placed under the
            // zone when they land.
            var iconTf = tf.FindChild("Reward/Loft/UpperLayer/ItemIcon");
            if (iconTf == null)
            {
                continue;
            }
            var sprite = iconTf.GetComponent<Image>().sprite;
            // Coins are recognised by the icon sprite's name alone; other rewards are left as they
            // are.
            if (sprite.name == "common_icon_monery") //coin
            {
                var text = tf.FindChild("Reward/Loft/UpperLayer/Quantity").GetComponent<Text>();
                // The shown count is multiplied and truncated: 45 times 1.5 gives 67.5 and shows
                // 67. The text must hold a plain integer, as GenerateRewardItems writes it.
                text.text = ((int)(int.Parse(text.text) * multiplier)).ToString();
            }
        }
    }
}
