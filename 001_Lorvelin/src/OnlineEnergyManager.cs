/*
 * Keeps the current user's online energy in step with the server by polling it from a coroutine on
 * a singleton MonoBehaviour. BeginUpdate starts one poll loop and EndUpdate stops it. The loop
 * writes changed values into UserProfile.current.gameInfo and raises onEnergyRefresh.
 */
using UnityEngine;
using Lorvelin.Net;

using Debug = UnityEngine.Debug;
using System.Collections;

public class OnlineEnergyManager : MonoSingleton<OnlineEnergyManager> {

    /// <summary>
    /// Holds the running poll enumerator. Non-null means a loop is active, which makes BeginUpdate
    /// a no-op and gives StopCoroutine the exact instance to stop.
    /// </summary>
    IEnumerator _updateHandler;
    public event Callback onEnergyRefresh;

    void OnGUI() {

    }

    public void BeginUpdate() {
        if (this._updateHandler != null)
            return;

        this._updateHandler = this.UpdateOnlineEnergy();
        this.StartCoroutine(this._updateHandler);
    }

    public void EndUpdate() {
        if (this._updateHandler != null) {
            this.StopCoroutine(this._updateHandler);
            // Cleared so that a later BeginUpdate can start a fresh loop instead of returning
            // early.
            this._updateHandler = null;
        }
    }

    IEnumerator UpdateOnlineEnergy() {
        var api = Lorvelin.Net.NetAPI.GetAPI<IGetOnlineEnergyAPI>();
        var param = new GetOnlineEnergyParameter();
        var result = api.Execute(param);

        yield return this.StartCoroutine(result);

        while (true) {
            if (result.hasError == false) {
                var onlineEnergy = result.result.onlineEnergy;

                // Listeners are told only when the value changes, and only after the profile
                // already holds the new amount.
                if (onlineEnergy != UserProfile.current.gameInfo.onlineEnergy) {
                    UserProfile.current.gameInfo.onlineEnergy = onlineEnergy;
                    if (this.onEnergyRefresh != null)
                        this.onEnergyRefresh();
                }

                Debug.Log(string.Format("<color=green>online energy {0}, time left {1}</color>", result.result.onlineEnergy, result.result.rechargeLeftTime));

                // The next poll waits for the server's recharge time. A value of 0 or less falls
                // back to 60 seconds, so rechargeLeftTime 25 waits 25 seconds and -3 waits 60.
                yield return new WaitForSeconds(result.result.rechargeLeftTime <= 0 ? 60 : result.result.rechargeLeftTime);
            }
            else {
                Debug.Log(string.Format("<color=red>update online energy error</color>"));
                // A failed request is retried after a fixed 10 seconds, and the stored energy
                // stays as it was.
                yield return new WaitForSeconds(10);
            }

            result = api.Execute(param);

            yield return this.StartCoroutine(result);
        }
    }

    IEnumerator ReduceOnlineEnergy() {
        var api = NetAPI.GetAPI<ISubstractOnlineEnergyAPI>();
        var param = new SubstractOnlineEnergyParameter();
        param.amount = 1;
        var result = api.Execute(param);

        yield return this.StartCoroutine(result);

        if (result.hasError == true) {
            Debug.Log(string.Format("<color=green>substract online energy failed!</color>"));
        }
        else {
            Debug.Log(string.Format("<color=green>substract online energy success {0}</color>", result.result.onlineEnergy));
        }
    }
}
