/*
 * Regenerates the current player's energy over time and reports the wait until the next point.
 * Awake reads the caps and the recharge period from GameConfig. StartWork must run once a profile
 * exists: it seeds lastRechargeTime from the saved profile and catches up at once. After that,
 * FixedUpdate adds one point for each whole period since lastRechargeTime, caps the total and
 * carries the leftover time forward. When the app pauses, a local notification (id 1001) is set
 * for the moment energy would reach energyRechargeMax; resuming or StartWork cancels it. UseEnergy
 * and AddEnergy change the total through UserProfileManager.
 */
using UnityEngine;
using System.Collections;
using Lorvelin.Net;

public class EnergyManager : MonoSingleton<EnergyManager>
{
    int energyRechargeMax;
    int energyRechargeRate;

    int maxEnergy;
    int lastEnergy;
    long lastRechargeTime;

    /// <summary>
    /// Time left until the next point, in TimeUtility.timeStampUTC units, or -1 when energy is at a
    /// cap.
    /// </summary>
    long countDown;

    private void Awake()
    {
        GameConfig.LoadXml();
        energyRechargeMax = GameConfig.GetValue<int>("EnergyRechargeMax");
        energyRechargeRate = GameConfig.GetValue<int>("EnergyRechargeRate");
        maxEnergy = GameConfig.GetValue<int>("EnergyMax");
    }

    public long GetRechargeCountdown()
    {
        return countDown;
    }

    void OnGUI()
    {
    }

    void FixedUpdate()
    {
        if (UserProfile.current == null)
        {
            return;
        }

        // At or above either cap there is nothing to regenerate, so the recharge clock is pinned
        // to now on every step. Once energy drops, the first new point therefore takes a full
        // period from about that moment.
        if (UserProfile.current.gameInfo.energy >= energyRechargeMax || UserProfile.current.gameInfo.energy >= maxEnergy)
        {
            //已滿 不需要計算 充能
            UserProfile.current.gameInfo.lastEnergyRechargeTime = TimeUtility.timeStampUTC;
            lastRechargeTime = UserProfile.current.gameInfo.lastEnergyRechargeTime;
            countDown = -1;
            return;
        }

        long now = TimeUtility.timeStampUTC;
        // Worked case: rate 300, lastRechargeTime 1000, now 1750. Then recharges = 750,
        // rechargeEnergy = 2 and rechargeYu = 150.
        long recharges = now - lastRechargeTime;
        long rechargeEnergy = recharges / energyRechargeRate;
        long rechargeYu = recharges % energyRechargeRate;

        int newEnergy = UserProfile.current.gameInfo.energy;
        newEnergy += (int)rechargeEnergy;
        // The effective cap is the smaller of the two configured maxima. Regeneration never lifts
        // energy past it, even after a long absence.
        newEnergy = Mathf.Min(newEnergy, Mathf.Min(maxEnergy, energyRechargeMax));

        if (newEnergy != UserProfile.current.gameInfo.energy)
        {
            Debug.Log(string.Format("<color=green>paseed {0} seconds, energy: +{1}</color>", recharges, rechargeEnergy));
            UserProfileManager.instance.UpdateEnergy(newEnergy);

            // On reaching the cap, the leftover time is dropped, because the clock is pinned again
            // anyway.
            if (newEnergy >= Mathf.Min(maxEnergy, energyRechargeMax))
            {
                UserProfile.current.gameInfo.lastEnergyRechargeTime = now;
                lastRechargeTime = UserProfile.current.gameInfo.lastEnergyRechargeTime;
                countDown = -1;

            }
            else
            {
                // Moving the clock back by the remainder keeps partial progress. In the worked
                // case it becomes 1600, and countDown = 300 + 1600 - 1750 = 150.
                UserProfile.current.gameInfo.lastEnergyRechargeTime = now - rechargeYu;
                lastRechargeTime = UserProfile.current.gameInfo.lastEnergyRechargeTime;
                countDown = energyRechargeRate + UserProfile.current.gameInfo.lastEnergyRechargeTime - now;
            }
        }
        else
        {
            // No whole period has passed yet, so only the countdown changes. It is measured from
            // the stored recharge time.
            countDown = energyRechargeRate + UserProfile.current.gameInfo.lastEnergyRechargeTime - now;
        }
    }

    /// <summary>
    /// Only energyRechargeMax is used here, not maxEnergy.
    /// </summary>
    public void OnApplicationPause(bool pause)
    {
        Debugger.Log(string.Format("<color=yellow>ApplicationPause {0}</color>", pause));
        if (pause == false)
        {
            if (UserProfile.current != null)
            {
                MonoSingleton<LocalNotificationManager>.instance.CancelNotification(1001); // cancel pre-notification
            }
        }
        else
        {
            if (UserProfile.current != null)
            {
                int energy = UserProfile.current.gameInfo.energy;
                long lastRechargeTime = UserProfile.current.gameInfo.lastEnergyRechargeTime;
                if (energy < energyRechargeMax)
                {
                    long now = TimeUtility.timeStampUTC;
                    long accume = now - lastRechargeTime;
                    Debugger.Log(string.Format("Recharge accumeTime {0}", accume));
                    // Time to full is the missing points times the period, minus the time already
                    // accrued. For example, cap 10, energy 7, rate 300 and 120 accrued give 900 -
                    // 120 = 780.
                    long shouldRechargeTime = (energyRechargeMax - energy) * energyRechargeRate;
                    long needRechargeTime = shouldRechargeTime - accume;
                    Debugger.Log(string.Format("Recharge To Max {0} seconds", needRechargeTime));
                    MonoSingleton<LocalNotificationManager>.instance.PushNotification(1001, Application.productName, LocalizationManager.Get("LOC_PN_APFULL"), needRechargeTime);
                }
                else
                {
                    Debugger.Log(string.Format("already max energy."));
                }
            }
        }
    }

    /// <summary>
    /// Dereferences UserProfile.current without a check, so it must run after a profile is loaded.
    /// Calling FixedUpdate immediately credits the time that passed while the game was closed.
    /// </summary>
    public void StartWork()
    {
        lastEnergy = maxEnergy;
        lastRechargeTime = UserProfile.current.gameInfo.lastEnergyRechargeTime;

        MonoSingleton<LocalNotificationManager>.instance.CancelNotification(1001);

        FixedUpdate();
    }

    public void UseEnergy(int used)
    {
        // Non-positive amounts and amounts above the current total are ignored silently. The
        // caller gets no signal that nothing was spent.
        if (used <= 0 || UserProfile.current.gameInfo.energy < used)
        {
            return;
        }

        UserProfileManager.instance.ModifyEnergy(-used);
        // The server only gets the new total (none offline, as a guest plays); a failed sync is logged and not retried.
        if (!MonoSingleton<NetworkManager>.instance.offline)
            StartCoroutine(StartSyncEnergy());
        Debug.Log(string.Format("<color=green>energy: {0}</color>", used));
    }

    /// <summary>
    /// Sends the total as it stands when the coroutine starts, not a delta.
    /// </summary>
    IEnumerator StartSyncEnergy()
    {
        SyncDataParameter sdParam = new SyncDataParameter();
        sdParam.energy = UserProfile.current.gameInfo.energy;

        ISyncDataAPI api = NetAPI.GetAPI<ISyncDataAPI>();
        AsyncResult<SyncDataParameter, SyncDataResult, NetError> result = api.Execute(sdParam);
        yield return StartCoroutine(result);

        if (result.hasError)
        {
            Debug.Log(string.Format("<color=red>sync energy failed!</color>"));
        }
        else
        {
            Debug.Log(string.Format("<color=green>sync energy success!</color>"));

        }
    }

    public void AddEnergy(int addNum)
    {
        // Only the current total is checked against maxEnergy. The full addNum is passed to
        // ModifyEnergy, and this method does no clamping itself.
        if (addNum <= 0 || UserProfile.current.gameInfo.energy >= maxEnergy)
        {
            return;
        }

        UserProfileManager.instance.ModifyEnergy(addNum);
        Debug.Log(string.Format("<color=green>energy add: {0}</color>", addNum));
    }

    /// <summary>
    /// Repeats the pause handler's time-to-full calculation but only logs it. It changes no state
    /// and schedules nothing.
    /// </summary>
    void CalculateMax()
    {
        if (UserProfile.current == null)
        {
            return;
        }

        int energy = UserProfile.current.gameInfo.energy;
        long lastRechargeTime = UserProfile.current.gameInfo.lastEnergyRechargeTime;
        if (energy < energyRechargeMax)
        {
            long now = TimeUtility.timeStampUTC;
            long accume = now - lastRechargeTime;

            Debugger.Log(string.Format("AT {0}", accume));
            long shouldRechargeTime = (energyRechargeMax - energy) * energyRechargeRate;
            long needRechargeTime = shouldRechargeTime - accume;
            Debugger.Log(string.Format("Recharge Max To {0} seconds", needRechargeTime));
        }
        else
        {
            Debugger.Log(string.Format("already max energy."));
        }

    }


    /// <summary>
    /// Inspector context-menu commands for setting energy by hand. The step commands clamp to the
    /// range 0 to maxEnergy.
    /// </summary>
    [ContextMenu("Debug/Energy/SetZero")]
    void SetEnergyZero()
    {
        UserProfileManager.instance.UpdateEnergy(0);
    }

    [ContextMenu("Debug/Energy/SetMax")]
    void SetEnergyMax()
    {
        UserProfileManager.instance.UpdateEnergy(maxEnergy);
    }

    [ContextMenu("Debug/Energy/IncreaseOne")]
    void IncreaseEnergyOne()
    {
        int now = UserProfile.current.gameInfo.energy;
        UserProfileManager.instance.UpdateEnergy(Mathf.Min(maxEnergy, now + 1));
    }

    [ContextMenu("Debug/Energy/DecreaseOne")]
    void DecreaseEnergyOne()
    {
        int now = UserProfile.current.gameInfo.energy;
        UserProfileManager.instance.UpdateEnergy(Mathf.Max(0, now - 1));
    }

}
