/*
 * Tracks a battle's score. CalculateScore prices each symbol of one elimination turn, keeps those
 * prices in comboScoreGroup, multiplies their sum by the hit multiplier and adds it to totalScore.
 * As Symbol raises an elimination event per chained symbol, SettleSingleSymbolScore displays the
 * stored price at that sequence index, so CalculateScore has to run for the turn before those
 * events. Classic mode adds score through an event and rebroadcasts the new total. The gamble,
 * fury and hurrah factors scale per-symbol prices.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class ScoreManager : MonoBehaviour
{
    [SerializeField]
    /// <summary>
    /// 结算界面分数
    /// </summary>
    private UIScoreSettleGroup uiScoreSettleGroup;

    [SerializeField]
    private UISymbolComboScoreGroup uiSymbolComboScoreGroup;

    [SerializeField]
    /// <summary>
    /// 消除倍数
    /// </summary>
    private UIHitMultiplier uiHitMultiplier;

    [SerializeField]
    /// <summary>
    /// lucky增幅
    /// </summary>
    private float multFactor = 10f;

    [SerializeField]
    /// <summary>
    /// Lucky符号指数增长因子
    /// </summary>
    private float powFactor = 2f;

    // 本次超级连击次数
    private int superComboNumber;
    // 本次超级连击奖励分数
    private int superComboBonusScore;
    // 当前得分
    private int totalScore;
    // 总基础分数
    private int totalBasicScore;
    // 本次消除得到的额外分数
    private int totalAddScore;
    private string levelInfo;
    // 是否超分
    private bool isOverHighScore = false;
    // 显示分数
    private int displayScore = 0;
    // 倍数记录
    private int hitMultiplierStore;
    // 本次消除总得分
    private int addScore;

    // combo分数组
    List<int> comboScoreGroup = new List<int>();
    //luck增幅因子
    private int luckFactor = 2;

    //是否为赌徒模式
    private bool isGamble;
    /// <summary>
    /// 1 leaves scores unchanged; EnableSkillGamble replaces it until DisableSkillGamble restores
    /// 1.
    /// </summary>
    private float gambleFactor = 1;

    /// <summary>
    /// Reset to 0 by InitScoreManager.
    /// </summary>
    public int lorvelinActivationCount = 0;

    //狂暴状态分数
    private bool isNowFurying = false;
    /// <summary>
    /// Overwritten by every CalculateScore: the fury controller's factor while furying, otherwise
    /// 1.
    /// </summary>
    [SerializeField]
    private float furyScoreFactor = 1f;

    /// <summary>
    /// Remembered from the last CalculateScore so the per-symbol display can mark golden-finger
    /// scores.
    /// </summary>
    private bool isGoldenFinger = false;

    #region 获取脚本

    public UISymbolComboScoreGroup GetSymbolComboScoreGroup()
    {
        return uiSymbolComboScoreGroup;
    }

    #endregion

    #region Life Cycle
    /// <summary>
    /// The three subscriptions made here are removed in OnDestroy.
    /// </summary>
    private void Awake()
    {
        UIScoreBoard.onScoreChangedInBoard += UpdateDisplayScoreValue;
        Symbol.onSymbolEliminate += SettleSingleSymbolScore;
        //侦听classic玩法相关事件
        EventDispatcher.Instance.RegistEventListener("AddClassicScoreEvent", AddClassicScoreListener);
    }
    private void OnDestroy()
    {
        Symbol.onSymbolEliminate -= SettleSingleSymbolScore;
        UIScoreBoard.onScoreChangedInBoard -= UpdateDisplayScoreValue;
        EventDispatcher.Instance.RemoveEventListener("AddClassicScoreEvent", AddClassicScoreListener);
    }
    #endregion

    #region MainFunc
    /// <summary>
    /// Clears the running totals for a new battle; the gamble factor is not reset here.
    /// </summary>
    public void InitScoreManager()
    {
        totalScore = 0;
        totalBasicScore = 0;
        totalAddScore = 0;
        displayScore = 0;
        isOverHighScore = false;
        lorvelinActivationCount = 0;

        levelInfo = BattleManager.Instance.battleData.chapter.ToString() + "_" + BattleManager.Instance.battleData.level.ToString();
    }

    /// <summary>
    /// 游戏中得分计算
    /// </summary>
    public void CalculateScore(List<GameObject> eliminateSymbolList, bool isFurying = false, int needEliminatedNum = 0, bool isGoldenFinger = false)
    {
        // Example with base 10, increase 5, three plain symbols, all factors 1 and multiplier 2:
        // prices 10, 15 and 20 sum to 45, and the turn adds 90.
        addScore = 0;
        int basicScore = 0;
        int baseScore = 0;
        comboScoreGroup.Clear();
        this.isNowFurying = isFurying;
        furyScoreFactor = isNowFurying? BattleManager.Instance.furyModeController.ScoreFactor : 1;
        this.isGoldenFinger = isGoldenFinger;

        float scoreFactor = 1;
        // scoreFactor starts at 1 before the lookup and is applied only during hurrah.
        BattleConfigs.TryGetValue("LastHurrahScoreFactor", ref scoreFactor);
        for (int i = 0; i < eliminateSymbolList.Count; i++)
        {
            baseScore = BattleManager.Instance.battleData.scoreParaBase;
            if (eliminateSymbolList[i].GetComponent<Symbol>().isLucky)
            {
                // Lucky and golden-finger bonuses are added to the base before any factor, and
                // they stack.
                baseScore = baseScore + LorvelinSkillLuckSymbolBuff.luckFactor;
            }
            if (eliminateSymbolList[i].GetComponent<Symbol>().IsPlayerClicked && isGoldenFinger)
            {
                baseScore = baseScore + LorvelinSkillGoldFingerBuff.bonusScore;
            }
            // While furying, the last needEliminatedNum symbols get no index-based increase. For
            // example, with 5 symbols and 2 needed, indexes 3 and 4 use the flat base.
            if (isNowFurying && i >= eliminateSymbolList.Count - needEliminatedNum)
            {
                // Each int cast truncates, so gamble and fury factors round down at every step.
                basicScore = (int)(baseScore * gambleFactor);
                baseScore = (int)(basicScore * furyScoreFactor);
            }
            else
            {
                basicScore = (int)(((BattleManager.Instance.battleData.scoreParaIncrease * i) + baseScore) * gambleFactor);
                baseScore = (int)(basicScore * furyScoreFactor);
            }
            // Fury score is recorded before the hurrah factor is applied.
            StoreGameplayData(baseScore, isNowFurying);
            if (BattleManager.Instance.IsInHurrah)
            {
                baseScore = (int)(baseScore * scoreFactor);
            }
            addScore = addScore + baseScore;
            comboScoreGroup.Add(baseScore);
        }

        // 默认倍数为 1
        addScore = addScore * uiHitMultiplier.currentLevel;
        hitMultiplierStore = uiHitMultiplier.currentLevel;

        //计算totalScore

        totalScore = totalScore + addScore;
        // When the current combo VFX is a lorvelin-power or gamble level, or same-colour elimination
        // is on, the whole turn's addScore is credited.
        StoreGameplayData(addScore);
    }

    /// <summary>
    /// Adds a symbol's price to the result's fury score only while furying.
    /// </summary>
    private void StoreGameplayData(int score, bool isFurying)
    {
        if (isFurying)
        {
            BattleManager.Instance.gameResult.gameplayFuryScore += score;
        }
    }

    /// <summary>
    /// Credits the turn's addScore field to the lorvelin-power total when the combo level or
    /// same-colour flag matches.
    /// </summary>
    private void StoreGameplayData(int lorvelinPowerScore)
    {
        if (BattleManager.Instance.cardController.CurrentComboVFXLevel == ComboVFXLevel.DOBLE_NORMAL_POWER ||
            BattleManager.Instance.cardController.CurrentComboVFXLevel == ComboVFXLevel.GAMBLE_ADDITION ||
            BattleManager.Instance.cardController.CurrentComboVFXLevel == ComboVFXLevel.GAMBLE_DECREASE ||
            BattleManager.Instance.cardController.ShouldElimateSameColor)
        {
            BattleManager.Instance.gameResult.gameplayLorvelinPowerScore += addScore;
        }
    }

    public int GetTotalScore()
    {
        return totalScore;
    }

    public void SetTotalScore(int totalScore)
    {
        this.totalScore = totalScore;
    }

    public void SetTotalAddScore(int totalAddScore)
    {
        this.totalAddScore = totalAddScore;
    }

    public void SetTotalBasicScore(int totalBasicScore)
    {
        this.totalBasicScore = totalBasicScore;
    }

    public int GetDisplayScore()
    {
        return displayScore;
    }

    /// <summary>
    /// The basic score is derived as total minus add. For example, a total of 1000 with an add of
    /// 200 gives 800.
    /// </summary>
    public GameScoreResult GetResultScore()
    {
        GameScoreResult resultScore = new GameScoreResult();
        resultScore.totalBasicScore = totalScore - totalAddScore;
        resultScore.totalScore = totalScore;
        resultScore.totalAddScore = totalAddScore;
        return resultScore;
    }

    /// <summary>
    /// Only totalScore is zeroed; the other totals keep their values.
    /// </summary>
    public void ResetScore()
    {
        totalScore = 0;
    }
    #endregion

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// 显示累积分数的监听
    /// </summary>
    private void UpdateDisplayScoreValue(int score)
    {
        displayScore = score;
    }
    /// <summary>
    /// 消除一个怪兽，执行加分监听（闭环）
    /// </summary>
    private void SettleSingleSymbolScore(Symbol symbol, bool inChain, int sequence, bool isLastScore)
    {
        // Symbols eliminated outside a chain show no score.
        if (!inChain)
        {
            return;
        }

        // The sequence must be a valid index into the prices from the latest CalculateScore.
        uiSymbolComboScoreGroup.ShowComboScore(symbol, sequence, comboScoreGroup[sequence], hitMultiplierStore, isGoldenFinger, isNowFurying);
		// The turn total is shown once, on the last symbol of the chain.
		if (isLastScore)
		{
			uiSymbolComboScoreGroup.ShowTotalComboScore(addScore);
		}
    }

    /// <summary>
    /// 加分监听（闭环）用于classic包消除的得分
    /// 用事件来触发
    /// </summary>
    private void AddClassicScoreListener(EventBase eb)
    {
        // Classic score is added as given, with no multiplier or factor, and the new total is
        // broadcast.
        int addScore = Convert.ToInt32(eb.eventValue);
        uiSymbolComboScoreGroup.ShowTotalComboScore(addScore);
        totalScore = totalScore + addScore;
        EventDispatcher.Instance.DispatchEvent("UpdateClassicScoreEvent", totalScore);
    }

    #region Gamble

    public void EnableSkillGamble(float gambleFactor)
    {
        isGamble = true;
        this.gambleFactor = gambleFactor;
    }

    public void DisableSkillGamble()
    {
        isGamble = false;
        gambleFactor = 1;
    }

    #endregion
}

#region 分数结算数据类

public class GameScoreResult
{
    // 总得分
    public int totalScore;
    // 基础分数
    public int totalBasicScore;
    // 额外分数
    public int totalAddScore;
    // 最高纪录
    public int highRecordScore;
    // 是否打破记录
    public bool isNewHighScore;
}

#endregion
