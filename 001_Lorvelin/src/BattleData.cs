/*
 * Plain holder for one battle level's configuration: art and music names, card layout and symbol
 * generation, scoring and star thresholds, fury, survival and trick parameters, rewards, extra
 * goals and suggested characters. The fury and step-by-step game mode code reads these fields
 * through BattleManager.Instance.battleData, and GetStar turns a final score into 0 to 3 stars.
 */
using UnityEngine;
using System.Collections.Generic;

public class BattleData
{
    public int id;
    public int gameId;
    /// <summary>
    /// Starts at -1 unless assigned, whereas the other numeric fields start at 0.
    /// </summary>
    public int missionId = -1;
    public int chapter;
    public int level;
    public string SelectPage;
    public string theme;
    public string symbolTheme;
    public string cardBG;
    public string furyBarBG;
    public string bgMusic;
    public string chapterName;
    public string intro;
    public string outro;

    //new
    public int[] layoutOptions;
    public int poolSize;
    public int upCardSymbolNum;
    public int downCardSymbolNum;
    public int scoreParaBase;
    public int scoreParaIncrease;
    public bool hasLastHurrah = true;
    public int difficultAngleMin;
    public int difficultAngleMax;
    public float difficultSizeMin;
    public float difficultSizeMax;
    public float difficultFlip;
    public float percentRefillForDuplication;
    public float percentHave2Matchable;
    public float percentDuplicateWhenSwitch;
    public string ruleName;
    public string ruleIcon;
    public int refreshNumber;
    public int limitationTime;
    public int limitationStep;

    //classic
    public bool isClassic;
    public int classicScore;
    public int oneStarScore;
    public int twoStarScore;
    public int threeStarScore;
    //WinHintManager
    public int combo3Num;
    public int combo4Num;
    //fury
    public string furyType;
    public float furyChargePerSymbol;
    public float furySuperChargePerSymbol;
    /// <summary>
    /// Fury bar capacity: FuryModeController clamps charge into 0..furyChargeTarget and enters fury
    /// once charge reaches furyChargeTarget - 1.
    /// </summary>
    public float furyChargeTarget;
    public float furyNormalSpeed;
    public float furyFurySpeed;
    public float furySoreFactor;
    /// <summary>
    /// FuryModeExtra compares this with a random value in [0,1]; when the random value is not above
    /// it, two symbols are converted instead of one.
    /// </summary>
    public float furyEliminateNumber;
    /// <summary>
    /// Zero or less disables entering fury by combo.
    /// </summary>
    public int furyExtremeCombo;
    //survival
    public float survivalIncreaseTimePerSymbol;
    /// <summary>
    /// Above zero, step mode adds round(value * n^powFactor) steps when more than two symbols (n)
    /// go in one elimination.
    /// </summary>
    public float survivalIncreaseStepPerSymbol;
    public int powFactor = 2;
    public int cost = 1;
    //trick
    public int[] trickType;
    public float trickStart;
    public float[] trickChance;
    public float noTrickChange;
    public float trickLength; //need duration

    //lorvelin character
    public string opponentLorvelinID;
    //reward array
    public Dictionary<int, int> rewards;

    //extra goal
    public Dictionary<EExtraGoal, Object> extraGoalDic = new Dictionary<EExtraGoal, Object>();

    //prefer dobbles & corresbonding power
    public string[] preferLorvelinIDs;
    public int[] preferLorvelinLevels;
    public string[] preferPowerIDs;
    public int[] preferPowerLevels;

    //other hints
    public string[] otherHints;

    //get star
    public int GetStar(int score)
    {
        // Checked from the highest threshold down: with thresholds 100, 200 and 300, a score of
        // 250 returns 2 and a score of 50 returns 0.
        if(score>=threeStarScore)
        {
            return 3;
        }
        else if(score>=twoStarScore)
        {
            return 2;
        }
        else if(score>=oneStarScore)
        {
            return 1;
        }
        return 0;
    }

    public override string ToString()
    {
        return string.Format("chapter: {0} level: {1}", this.chapter, this.level);
    }
}
