/*
 * Runs the fury meter for a battle, with the charge stored as the LeftTime of a TimeCountDowner.
 * StartFuryMode copies settings from battleData, adds a FuryModeScore or FuryModeExtra component
 * chosen by the fury type text and subscribes to Symbol.onSymbolEliminate so each eliminated
 * symbol adds charge. UpdateFuryMode, called from outside, moves between CHARGING and FURYING.
 * During fury the timer runs at speed 0 and is drained through DecreaseTime, and quitting also
 * waits for the LeanTween FURY_OVER event. Pause, resume and destroy calls freeze the timer,
 * restore the saved state or tear everything down.
 */
using UnityEngine;
using System.Collections;

public class FuryModeController : MonoBehaviour
{
    public delegate void OnQuitFuryMode();
    public event OnQuitFuryMode onFuryModeQuited;

    [SerializeField]
    private GameObject furyUICountdownObject;
    private UICountdown furyUICountdown;
    private UIFuryBar uiFuryBar;
    /// <summary>
    /// Created in StartFuryMode; its LeftTime is the charge, and it is set back to null whenever
    /// fury is unavailable or destroyed.
    /// </summary>
    private TimeCountDowner timeCountDowner;

    [SerializeField]
    private GameObject furyVFXGroup;
    [SerializeField]
    private ParticleSystem furyBarVFX;

    //fury
    private EFuryState furyState;
    private EFuryType furyType;
    [HideInInspector]
    public FuryMode furyModeInstance;
    private string furyTypeString;
    private float chargePerSymbol; //charge each symbol
    private float superChargePerSymbol; // charge each symbol after EFuryState.FURY_FURYING
    private float chargeTarget;
    private float normalSpeed;
    private float furySpeed;
    private float scoreFactor;
    private float extraElminateNumPerSymbol;
    private int extremeCombo;
    /// <summary>
    /// Elimination count recorded on the last charging-phase elimination; CanComboEnter clears it
    /// unless it enters fury.
    /// </summary>
    private int lastCombo;
    [HideInInspector]
    public int needEliminatedNum =0;
    //UILorvelin
    [SerializeField]
    private UILorvelinCharacterInBattle lorvelinCharacter;
    /// <summary>
    /// Set by the FURY_OVER LeanTween event; any CanQuit check that does not quit clears it again.
    /// </summary>
    private bool isReadyForCharge;

    private EFuryState lastFuryState;
    //fury end

    private float hintDuration = 2f;
    public EFuryState FuryState { get { return furyState; } }
    public EFuryType FuryType { get { return furyType; } }
    public float ScoreFactor { get { return scoreFactor; } }
    public float ChargePerSymbol { get { return chargePerSymbol; } }
    public float SuperChargePerSymbol { get { return superChargePerSymbol; } }

    void Awake()
    {
        furyUICountdown = furyUICountdownObject.GetComponent<UICountdown>();
        uiFuryBar = furyUICountdownObject.GetComponent<UIFuryBar>();
        furyState = EFuryState.FURY_INITING;
        // Replaces any serialized reference with a scene lookup, so an object named
        // LorvelinCharacterBattleContainer must exist when this component wakes.
        lorvelinCharacter = GameObject.Find("LorvelinCharacterBattleContainer").GetComponent<UILorvelinCharacterInBattle>();
        LeanTween.addListener((int)ELTEvents.FURY_OVER, OnFuryComplete);
    }

    void Update()
    {
    }
    /// <summary>
    /// Checks transitions in a fixed order: a full bar, then a combo, then quitting, with at most
    /// one transition per call. It expects StartFuryMode to have run first, since CanEnter reads
    /// the timer before checking the state.
    /// </summary>
    public void UpdateFuryMode()
    {
        if (furyState.Equals(EFuryState.FURY_NULL) || furyState.Equals(EFuryState.FURY_DESTROYED) || furyState.Equals((EFuryState.FURY_PAUSING)))
        {
            return;
        }
    
        if (CanEnter()==true)
        {
            EnterFuryMode();
        }
        else if(CanComboEnter()==true)
        {
            EnterFuryMode();
        }
        else if (CanQuit()==true)
        {
            QuitFuryMode();
        }
    }

    private bool CanEnter()
    {
        // Enters one unit short of full: with a target of 10, a charge of 9 or more starts fury.
        bool rtn = timeCountDowner.LeftTime >= chargeTarget-1 && furyState.Equals(EFuryState.FURY_CHARGING);
        return rtn;
    }
    private bool CanComboEnter()
    {
        // A zero or negative extremeCombo turns combo entry off and discards the recorded combo.
        if(extremeCombo<=0)
        {
            lastCombo = 0;
            return false;
        }
        if(lastCombo>=extremeCombo && furyState.Equals(EFuryState.FURY_CHARGING))
        {
            return true;
        }
        // A recorded combo is considered only once, on the next UpdateFuryMode call that reaches
        // this check.
        lastCombo = 0;
        return false;
    }
    private void OnFuryComplete(LTEvent e)
    {
        isReadyForCharge = true;
    }
    private bool CanQuit()
    {
        // Quits only when fury time is used up, fury is active and FURY_OVER has fired since the
        // previous failed check.
        if(timeCountDowner.LeftTime<=0 && furyState.Equals(EFuryState.FURY_FURYING) && isReadyForCharge) 
        {
            return true;
        }
        isReadyForCharge = false;
        return false;
    }

    private void EnterFuryMode()
    {
        furyState = EFuryState.FURY_FURYING;

        // Shows the localized notice with {0} replaced by the score factor.
        MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_FURY_MODE_NOTICE").Replace("{0}", scoreFactor.ToString()), hintDuration, 1, GlobalUIHint.EHintTextPos.CENTER, 0.5f, 1.5f,true);

        // Speed 0 keeps the timer from draining on its own during fury; SetFull then fills the bar
        // so DecreaseTime can drain it.
        timeCountDowner.SetCustomSpeed(0);

        uiFuryBar.OnEnterFuryMode();
        furyUICountdown.SetBarColor(new Color(1f,1f,0f));
        timeCountDowner.SetFull();
        lorvelinCharacter.PlayFuryModeAnim();
        furyVFXGroup.SetActive(true);
        LeanTween.color(BattleManager.Instance.GetBattleBG().gameObject, new Color(0.4f, 0.4f, 0.4f, 1.0f), 0.5f);
        AudioManager.Instance.PlayBGM("BGM_Fury", 1, true, true);
    }
    private void QuitFuryMode()
    {
        // The state goes back to CHARGING first, so FuryModeAddCharge adds normal charge from here
        // on.
        furyState = EFuryState.FURY_CHARGING;
        if (furyModeInstance != null)
        {
            furyModeInstance.ShowQuitAnimation();
        }
        if (timeCountDowner != null)
        {
            timeCountDowner.SetCustomSpeed(normalSpeed);
        }

        uiFuryBar.OnExitFuryMode();
        furyUICountdown.SetBarColor(new Color(1.0f, 0.5f, 0.0f));
        if (timeCountDowner != null)
        {
            // Empties the bar, so charging restarts from zero after every fury.
            timeCountDowner.SetZero();
        }
        lorvelinCharacter.StopFuryModeAnim();
        needEliminatedNum = 0;

        furyVFXGroup.SetActive(false);
        LeanTween.color(BattleManager.Instance.GetBattleBG().gameObject, new Color(1.0f, 1.0f, 1.0f, 1.0f), 0.5f);
        // Only a non-null, empty trick list picks the normal in-game music; a null or non-empty
        // list plays the boss music.
        if (BattleManager.Instance.battleData.trickType != null && BattleManager.Instance.battleData.trickType.Length == 0)
            AudioManager.Instance.PlayBGM("BGM_InGame", 1, true, true);
        else
            AudioManager.Instance.PlayBGM("BGM_InGameBoss", 1, true, true);
        if (onFuryModeQuited != null)
        {
            onFuryModeQuited();
        }
    }

    IEnumerator ChangeFurySpeed()
    {
        timeCountDowner.SetCustomSpeed(0);
        yield return new WaitForSeconds(hintDuration*0.8f);
    }

    /*
    * Public operation
    */
    public void StartFuryMode()
    {
        furyState = EFuryState.FURY_INITING;
        if (timeCountDowner==null)
        {
            // The timer is added only if none is held; teardown sets it to null, so a later start
            // adds a fresh one.
            timeCountDowner = this.furyUICountdownObject.AddComponent<TimeCountDowner>();
        }
        
        ParseFuryData();
        
        // With no fury type configured the controller becomes DESTROYED, so UpdateFuryMode and
        // DestroyFuryMode do nothing from then on.
        if (furyTypeString == null)
        {
            furyState = EFuryState.FURY_DESTROYED;
            this.furyUICountdownObject.SetActive(false);
            this.timeCountDowner.DestroyTimer();
            timeCountDowner = null;
            Debug.Log("FuryModeController.cs:StartFuryMode()-->do not has furyMode!!");
            return;
        }

        SetFuryType();
        // An unrecognised type string leaves no mode component and ends the same way as a missing
        // type.
        if (furyModeInstance == null)
        {
            furyState = EFuryState.FURY_DESTROYED;
            this.furyUICountdownObject.SetActive(false);
            this.timeCountDowner.DestroyTimer();
            timeCountDowner = null;
            return;
        }
        furyModeInstance.StartFuryModeType();
        SetUIBar();

        //adding charge
        Symbol.onSymbolEliminate += FuryModeAddCharge;
        furyState = EFuryState.FURY_CHARGING;
    }

    private void ParseFuryData()
    {
        furyTypeString = BattleManager.Instance.battleData.furyType;
        chargePerSymbol = BattleManager.Instance.battleData.furyChargePerSymbol; ;
        superChargePerSymbol = BattleManager.Instance.battleData.furySuperChargePerSymbol;
        chargeTarget = BattleManager.Instance.battleData.furyChargeTarget;
        normalSpeed = BattleManager.Instance.battleData.furyNormalSpeed;
        furySpeed = BattleManager.Instance.battleData.furyFurySpeed;
        scoreFactor = BattleManager.Instance.battleData.furySoreFactor;
        extraElminateNumPerSymbol = BattleManager.Instance.battleData.furyEliminateNumber;
        extremeCombo = BattleManager.Instance.battleData.furyExtremeCombo;
    }

    private void SetFuryType()
    {
        switch (furyTypeString)
        {
            case "FURY_SCORE":
                furyType = EFuryType.FURY_SCORE;
                furyModeInstance = gameObject.AddComponent<FuryModeScore>();
                furyModeInstance.SetFuryModeController(this);
                Debug.Log("FuryModeController.cs:SetFuryType()-->FuryMode, more score!!");
                break;
            case "FURY_EXTRA":
                furyType = EFuryType.FURY_EXTRA;
                furyModeInstance = gameObject.AddComponent<FuryModeExtra>();
                furyModeInstance.SetFuryModeController(this);
                Debug.Log("FuryModeController.cs:SetFuryType()-->FuryMode, extra!!");
                break;
            default:
                Debug.Log("FuryModeController.cs:SetFuryType()-->Null FuryMode Type!!");
                furyType = EFuryType.FURY_NULL;
                furyModeInstance = null;
                break;
        }
    }

    private void SetUIBar()
    {
        // The timer is sized to the charge target and set to the charging speed, but LeftTime is
        // forced to 0 so the bar starts empty.
        timeCountDowner.InitTimer(chargeTarget);
        timeCountDowner.StartTimer();
        timeCountDowner.SetCustomSpeed(normalSpeed);
        timeCountDowner.LeftTime = 0;
        furyUICountdown.SetTimeCountDowner(timeCountDowner);
        furyUICountdown.SetVisibleCountDownText(false);
    }
   

    public void DestroyFuryMode()
    {
        // The guard makes repeated calls do nothing. The first call runs QuitFuryMode even outside
        // fury, which restores visuals and music and raises onFuryModeQuited before teardown.
        if (furyState.Equals(EFuryState.FURY_DESTROYED) == false)
        {
            QuitFuryMode();
            furyState = EFuryState.FURY_DESTROYED;
            furyUICountdownObject.SetActive(false);
            if (timeCountDowner!=null)
            {
                timeCountDowner.DestroyTimer();
            }
            timeCountDowner = null;
            //remove event listener
            Symbol.onSymbolEliminate -= FuryModeAddCharge;
            if (furyModeInstance != null)
            {
                furyModeInstance.DestroyFuryModeType();
            }
            
            furyModeInstance = null;
            StopAllCoroutines();
        }
    }

    //for pause
    public void PauseFuryMode()
    {
        // Remembers the current state and freezes the timer; the PAUSING state makes
        // UpdateFuryMode return early.
        lastFuryState = furyState;
        furyState = EFuryState.FURY_PAUSING;
        if (timeCountDowner!=null)
        {
            timeCountDowner.SetCustomSpeed(0);
        }
    }

    public void ForceQuitGame()
    {
        // Restores the pre-pause state so that DestroyFuryMode's guard can see whether fury was
        // already destroyed before the pause.
        furyState = lastFuryState;
        DestroyFuryMode();
        normalSpeed = 0;
        furySpeed = 0;
        StopAllCoroutines();
    }
    //for resume
    public void ResumeFuryMode()
    {
        furyState = lastFuryState;
        if (timeCountDowner!=null)
        {
            // Charging resumes at normal speed, while fury stays at speed 0 because during fury
            // the timer is drained through DecreaseTime instead.
            if (lastFuryState.Equals(EFuryState.FURY_CHARGING))
            {
                timeCountDowner.SetCustomSpeed(normalSpeed);
            }
            else if (lastFuryState.Equals(EFuryState.FURY_FURYING))
            {
                timeCountDowner.SetCustomSpeed(0);
            }
        }
    }
    /*
     * public operation for lorvelin
     */
    public void SetFuryChargePerSymbol(float factor)
    {
        // Multiplies rather than sets, so calls compound: 0.5 applied twice leaves a quarter of
        // the configured charge, and ReCoverSuperChargePerSymbol does not undo this.
        this.chargePerSymbol = this.chargePerSymbol * factor;
    }

    public void SetSuperChargePerSymbol(float magnitude)
    {
        // An absolute value; a negative one stops eliminations from refilling fury.
        this.superChargePerSymbol = magnitude;
    }

    public void ReCoverSuperChargePerSymbol()
    {
        this.superChargePerSymbol = BattleManager.Instance.battleData.furySuperChargePerSymbol;
    }

    /*
     * private opeation
     */
    private void FuryModeAddCharge(Symbol symbol, bool inChain, int sequence, bool isLastSymbol)
    {
        // Outside fury, including while paused, each eliminated symbol adds chargePerSymbol. For
        // example, with a target of 10 and 0.5 per symbol, 18 symbols reach the entry point of 9.
        if (!furyState.Equals(EFuryState.FURY_FURYING))//fill charge bar && decrease need_eliminated_number
        {
            if (timeCountDowner != null)
            {
                timeCountDowner.AddIncrementTime(chargePerSymbol);
                timeCountDowner.LeftTime = Mathf.Clamp(timeCountDowner.LeftTime, 0, chargeTarget);
            }
            lastCombo = BattleManager.Instance.cardController.eliminateSymbolNum;
             
        }
        else
        {
            if (timeCountDowner!=null)
            {
                // Once fury time has run out, further eliminations cannot extend it, which lets
                // the quit check go through.
                if (superChargePerSymbol < 0 || timeCountDowner.LeftTime <= 0)
                    return;
                timeCountDowner.AddIncrementTime(superChargePerSymbol);
                timeCountDowner.LeftTime = Mathf.Clamp(timeCountDowner.LeftTime, 0, chargeTarget);
            }
        }
    }

    public float GetExtraEliminateNumPerSymbol()
    {
        return this.extraElminateNumPerSymbol;
    }

    public void DecreaseTime()
    {
        // Drains fury time by furySpeed; it is called by FuryModeExtra after each conversion and
        // needs the timer to exist.
        timeCountDowner.DecreaseTime(furySpeed);
    }
}
