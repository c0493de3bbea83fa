/*
 * Shows the level-lost dialog. SetGameResult prepares the character model, or hides it when
 * nothing is equipped, and starts ShowDialog. ShowDialog disables the buttons, writes the chapter
 * and goal texts, and hides stars, ticks, crosses and unused goal slots. It then animates: the
 * main page grows to 995 while the slider moves to the origin, a tick or cross is revealed per
 * goal, and the page grows to 1400. Finally the tip and buttons appear and the buttons are
 * re-enabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Text;

public class UIDialogPVELose : MonoBehaviour
{
    [SerializeField] private RectTransform layoutMainPage;
    [SerializeField] private Text txtChapter;                   //  章节
    [SerializeField] private Text txtLevel;
    [SerializeField] private RectTransform layoutGoals;         //  计数板
    [SerializeField] private Text txtGoals;                     //  各项计数
    [SerializeField] private Image[] imgGoalSlots;             //  计数槽
    [SerializeField] private Image[] imgGoalTicks;             //  勾选符号
    [SerializeField] private Image[] imgGoalCrosses;           //  叉叉
    [SerializeField] private RectTransform layoutTip;           //  Tip
    [SerializeField] private UIDynamicHint dynamicHint;         //  tips
    [SerializeField] private RectTransform layoutButton;        //  界面按钮组
    [SerializeField] private Image[] rankStars;                //  评级星
    [SerializeField] private RectTransform slider;               //  主界面滑竿
    public Button btnNext;
    public Button btnRetry;
    [SerializeField] private Text txtEnergy;
    [SerializeField] public UIControlCharacterPVEResult characterModel;

    /// <summary>
    /// Plays the lose animation on every enable when something is equipped; ShowDialog plays it
    /// again.
    /// </summary>
    private void OnEnable()
    {
        if(!MonoSingleton<LorvelinInBattle>.instance.isNoEquiped)
        {
            characterModel.PlayLose();
        }
    }

    /// <summary>
    /// 初始化Dialog数据
    /// </summary>
    public void SetGameResult(GameResult result, BattleData battleData, Dictionary<string, int> rewards)
    {
        if(!MonoSingleton<LorvelinInBattle>.instance.isNoEquiped)
        {
            characterModel.InitPlay(false);
        }
        else
        {
            (characterModel).gameObject.SetActive(false);
        }
        StartCoroutine(ShowDialog(result, battleData, rewards));
    }

    /// <summary>
    /// 更新额外目标文本
    /// 返回目标的完成状态列表
    /// </summary>
    private List<bool> UpdateGoals(GameResult result, Dictionary<EExtraGoal, UnityEngine.Object> extraGoalDic)
    {
        // The first entry compares the total score with the one-star score, for example 12,000
        // against 15,000 gives false. Extra goals follow in dictionary order, and list positions
        // match the tick, cross and slot arrays.
        txtGoals.text = string.Empty;
        // The energy cost from the game config is shown as plain text.
        txtEnergy.text = GameConfig.GetValue<int>("EnergyCostPerMatch").ToString();
        List<bool> goalsAchieved = new List<bool>();
        StringBuilder sb = new StringBuilder();

        // n0 formats with group separators and no decimals, so 12345 prints as "12,345" where the
        // culture uses commas.
        sb.AppendLine(string.Format(LocalizationManager.Get("LOC_RESULT_1"),
        (string.Format("{0:n0}", result.gameScoreResult.totalScore)), (string.Format("{0:n0}", BattleManager.Instance.battleData.oneStarScore))));
        goalsAchieved.Add(result.gameScoreResult.totalScore >= BattleManager.Instance.battleData.oneStarScore);
        foreach (var item in extraGoalDic)
        {
            GoalData goalData;
            goalData = (object)item.Value as GoalData;
            switch (item.Key)
            {
                case EExtraGoal.ITEM:
                    sb.AppendLine(string.Format(LocalizationManager.Get("LOC_RESULT_2"),
                        goalData.currentCount, goalData.goalCount, goalData.name));
                    goalsAchieved.Add(goalData.currentCount >= goalData.goalCount);
                    break;
                case EExtraGoal.COMBO:
                    sb.AppendLine(string.Format(LocalizationManager.Get("LOC_RESULT_3"),
                        goalData.currentCount, goalData.goalCount, goalData.combType));
                    goalsAchieved.Add(goalData.currentCount >= goalData.goalCount);
                    break;
                default:
                    // Unknown goal kinds add no line and no entry, so later goals shift down one
                    // position.
                    Debug.Log("No this kind of extra goal!!!");
                    break;
            }
        }

        txtGoals.text = sb.ToString();

        return goalsAchieved;
    }

    //  作Dialog显示过程
    private IEnumerator ShowDialog(GameResult result, BattleData battleData, Dictionary<string, int> rewards)
    {
        if(!MonoSingleton<LorvelinInBattle>.instance.isNoEquiped)
        {
            characterModel.PlayLose();
		}

		btnNext.interactable = false;
        btnRetry.interactable = false;

        txtChapter.text = LocalizationManager.Get("LOC_CHAPTER_2") + " " + battleData.chapter + " " + LocalizationManager.Get("LOC_PVE_LEVEL") + " " + battleData.level;

        //  关卡星级
        for (int i = 0; i < rankStars.Length; i++)
        {
            // A zero scale hides the rank stars, and nothing in this dialog scales them back up.
            rankStars[i].transform.localScale = new Vector3(0, 0, 1);
        }

        //  计数框标记
        for (int i = 0; i < imgGoalTicks.Length; i++)
        {
            // Crosses are indexed by the tick count, so there must be at least as many crosses as
            // ticks.
            imgGoalTicks[i].transform.localScale = new Vector3(0, 0, 1);
            imgGoalCrosses[i].transform.localScale = new Vector3(0, 0, 1);
        }

        //  更新目标文本
        List<bool> goalsAchieved = UpdateGoals(result, battleData.extraGoalDic);

        //  临时隐藏多余计数框
        for (int i = goalsAchieved.Count; i < imgGoalSlots.Length; i++)
        {
            // Slots from the goal count onward are hidden. For example, 2 goals and 4 slots hide
            // slots 2 and 3.
            imgGoalSlots[i].transform.localScale = new Vector3(0, 0, 1);
        }

        //  延迟1秒
        yield return new WaitForSeconds(1);

        //  伸展界面主板
        while (!Mathf.Approximately(layoutMainPage.sizeDelta.y, 995))
        {
            // Grows the page by 1000 units per second. MoveTowards lands exactly on 995, so the
            // Approximately check ends the loop, for example after about 0.6 s when starting from
            // 400.
            layoutMainPage.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical
                , Mathf.MoveTowards(layoutMainPage.sizeDelta.y, 995, 1000 * Time.deltaTime));
            slider.anchoredPosition = Vector2.MoveTowards(slider.anchoredPosition, Vector2.zero, 1000 * Time.deltaTime);
            yield return null;
        }
        // The slider is snapped to the origin in case the page finished first.
        slider.anchoredPosition = Vector2.zero;
        yield return new WaitForSeconds(1);
        // Each goal needs a matching tick and cross; each pops in over 0.4 s, with 0.8 s between
        // goals.
        for (int i = 0; i < goalsAchieved.Count; i++)
        {
            if (goalsAchieved[i])
            {
                LeanTween.scale(imgGoalTicks[i].gameObject, new Vector3(1, 1, 1), 0.4f).setEase(LeanTweenType.easeInOutBack);
            }
            else
            {
                LeanTween.scale(imgGoalCrosses[i].gameObject, new Vector3(1, 1, 1), 0.4f).setEase(LeanTweenType.easeInOutBack);
            }
            yield return new WaitForSeconds(0.8f);
        }
        yield return new WaitForSeconds(0.6f);
        // A second growth to 1400 at the same speed makes room for the tip and buttons.
        while (!Mathf.Approximately(layoutMainPage.sizeDelta.y, 1400))
        {
            layoutMainPage.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical
                , Mathf.MoveTowards(layoutMainPage.sizeDelta.y, 1400, 1000 * Time.deltaTime));
            yield return null;
        }
        // The hint is evaluated before the tip panel becomes visible.
        dynamicHint.Judge();
        layoutTip.gameObject.SetActive(true);
        layoutButton.gameObject.SetActive(true);
		// The buttons become clickable only after every animation step has finished.
		btnNext.interactable = true;
        btnRetry.interactable = true;
	}

    /// <summary>
    /// Releases the character display only when one was set up, mirroring the equipped check in
    /// SetGameResult.
    /// </summary>
    public void DestroyCharacterDisplay()
    {
        if (!MonoSingleton<LorvelinInBattle>.instance.isNoEquiped)
        {
            characterModel.DestroyPlay();
        }
    }
}
