/*
 * Wraps the Fyber SDK for rewarded video ads as a singleton component. Initialize configures the
 * SDK once, subscribes handlers to its static callback events, and starts a coroutine that
 * requests a rewarded video every 30 seconds while none is cached. The AdAvailable handler caches
 * the ad, and a start or not-available callback clears it. Callers set OnRewardAcquired and
 * OnRewardFailed before showing. When a finish or currency result arrives, the matching action
 * runs if it is set, and then both actions are cleared, so each pair fires once.
 */
using UnityEngine;
using System;
using System.Collections.Generic;



#region 广告接口
public class FyberManager : MonoSingleton<FyberManager>
{
    #region 广告回调

    //获取到广告系统给的奖励
    public System.Action OnRewardAcquired;
    //广告加载失败
    public System.Action OnRewardFailed;

    #endregion

    private bool _initialized;
    /// <summary>
    /// Doubles as the started flag: once it is non-null, Initialize only updates the user id.
    /// </summary>
    private FyberPlugin.Settings _settings;

    /// <summary>
    /// Holds the latest rewarded video reported available; null means none is ready to play.
    /// </summary>
    private FyberPlugin.Ad _rewardedAd; //激励视频


    private FyberPlugin.Ad rewardedAd { get { return _rewardedAd; } }

    //检查广告是否可用
    public bool IsRewardedAdAvailable()
    {
        // Reflects only the last callbacks received, not a live query to the SDK.
        return _rewardedAd != null;
    }

    //请求激励视频
    public void RequestRewardedVedio()
    {
        Debugger.Log("FyberManager::RequestRewardedVedio");
        var request = FyberPlugin.RewardedVideoRequester.Create();
        // The outcome arrives asynchronously through AdAvailable, AdNotAvailable or RequestFail,
        // not as a return value.
        request.NotifyUserOnCompletion(false);
        request.Request();
    }

    //播放激励视频
    public void ShowRewardedVedio()
    {
        Debugger.Log("FyberManager::ShowRewardedVedio");  
        // With nothing cached this does nothing, so any reward actions the caller set stay pending
        // until a later result.
        if (_rewardedAd != null)
            _rewardedAd.Start();
    }

    //获得激励视频奖励
    public void GetReward()
    {
        Debugger.Log("FyberManager::GetReward");
        // The response comes back through VirtualCurrencySuccess or VirtualCurrencyError, which
        // run the pending actions.
        var requester = FyberPlugin.VirtualCurrencyRequester.Create();
        requester.NotifyUserOnReward(false);
        requester.WithTransactionId("xxxx");
        requester.Request();
    }

    //初始化FyberSDK
    public void Initialize(string userId)
    {
        Debugger.Log(string.Format("FyberManager::Initialize {0}", userId));

        // A repeat call keeps the existing session and only swaps the user id, so handlers are
        // subscribed and the coroutine started once.
        if (_settings != null)
        {
            Debugger.Log(string.Format("FyberManager::Update UserId {0}", userId));
            _settings.UpdateUserId(userId);
            return;
        }

        string appId = string.Empty;
        string securityToken = string.Empty;
        appId = "YOUR_FYBER_APP_ID";
        securityToken = "YOUR_FYBER_SECURITY_TOKEN";

        Debugger.Log(string.Format("appId = {0}\n userId = {1}", appId, userId));

        //注册广告回调方法，在方法中获取加载后的广告
        //原生异常
        FyberPlugin.FyberCallback.NativeError += OnNativeExceptionReceivedFromSDK;
        //加载OK
        FyberPlugin.FyberCallback.AdAvailable += OnAdvertisementAvailable;
        //加载失败
        FyberPlugin.FyberCallback.AdNotAvailable += OnAdvertisementNotAvailable;
        //请求失败
        FyberPlugin.FyberCallback.RequestFail += OnRequestFail;
        //激励视频开始播放
        FyberPlugin.FyberCallback.AdStarted += OnRewardedVedioStart;
        //激励视频播放结束
        FyberPlugin.FyberCallback.AdFinished += OnRewardedVedioFinish;
        //领取虚拟货币返回成功
        FyberPlugin.FyberCallback.VirtualCurrencySuccess += OnVirtualCurrencySuccess;
        //领取虚拟货币返回失败
        FyberPlugin.FyberCallback.VirtualCurrencyError += OnVirtualCurrencyError;

        //设置
        var fyber = FyberPlugin.Fyber.With(appId);
        fyber.WithSecurityToken(securityToken);
        fyber.WithUserId(userId);
        _settings = fyber.Start();

        //请求广告
        StartCoroutine(UpdateRewardedVideo());
    }

    System.Collections.IEnumerator UpdateRewardedVideo()
    {
        while (true)
        {
            // Requests only while nothing is cached; after a start or not-available callback
            // clears it, the next tick, at most 30 seconds later, requests again.
            if (_rewardedAd == null)
            {
                Debugger.Log("Request Rewarded Video");
                RequestRewardedVedio();
            }

            yield return new WaitForSeconds(30);
        }
    }

    private void OnNativeExceptionReceivedFromSDK(string message)
    {
        Debugger.Log("FyberManager::OnNativeExceptionReceivedFromSDK");
        Debugger.Log(message);
    }

    //广告加载OK
    private void OnAdvertisementAvailable(FyberPlugin.Ad ad)
    {
        Debugger.Log("FyberManager::OnAdvertisementAvailable");
        Debugger.Log(string.Format("Ad = {0}", ad == null ? "null" : ad.AdFormat.ToString()));
        Debugger.Log(string.Format("Ad PlacementId {0}", ad.PlacementId));

        // Other formats are ignored, so only rewarded videos fill the cache.
        if (ad.AdFormat == FyberPlugin.AdFormat.REWARDED_VIDEO)
        {
            _rewardedAd = ad;
        }
    }

    //广告加载失败
    private void OnAdvertisementNotAvailable(FyberPlugin.AdFormat format)
    {
        Debugger.Log("FyberManager::OnAdvertisementNotAvailable");
        Debugger.Log(string.Format("Format = {0}", format.ToString()));

        if (format == FyberPlugin.AdFormat.REWARDED_VIDEO)
        {
            _rewardedAd = null;
        }
    }

    //激励视频开始播放
    private void OnRewardedVedioStart(FyberPlugin.Ad ad)
    {
        Debugger.Log("FyberManager::OnRewardedVedioStart");
        if (ad.AdFormat == FyberPlugin.AdFormat.REWARDED_VIDEO)
        {
            // Cleared as soon as playback starts, so IsRewardedAdAvailable turns false and the
            // coroutine requests the next ad.
            _rewardedAd = null;
        }
    }

    //激励视频播放结束
    private void OnRewardedVedioFinish(FyberPlugin.AdResult result)
    {
        Debugger.Log("FyberManager::OnRewardedVedioFinish");
        Debugger.Log(string.Format("Format = {0}, Result {1}, Status {2}", result.AdFormat, result.Message, result.Status.ToString()));

        // Only a close-finished message with OK status counts as earned; any other combination
        // goes to the failure action.
        if (result.Message == "CLOSE_FINISHED" && result.Status == FyberPlugin.AdStatus.OK)
        {
            if (OnRewardAcquired != null)
            {
                OnRewardAcquired();
                // Both actions are cleared after one fires, so a later callback cannot resolve the
                // same attempt again.
                OnRewardAcquired = null;
                OnRewardFailed = null;
            }
        }
        else
        {
            if (OnRewardFailed != null)
            {
                OnRewardFailed();
                OnRewardFailed = null;
                OnRewardAcquired = null;
            }
        }
    }

    //更新视频请求失败
    private void OnRequestFail(FyberPlugin.RequestError error)
    {
        Debugger.Log("FyberManager::OnRequestFail");
        Debugger.Log(error.ToString());
        Debugger.Log(error.Description);
    }

    //领取虚拟货币成功
    private void OnVirtualCurrencySuccess(FyberPlugin.VirtualCurrencyResponse result)
    {
        Debugger.Log("FyberManager::OnVirtualCurrencySuccess");
        Debugger.Log("Delta of coins: " + result.DeltaOfCoins + ". Transaction ID: " + result.LatestTransactionId + ".\nCurreny ID: " + result.CurrencyId + ". Currency Name: " + result.CurrencyName);

        // The rounded delta is only logged, since the reward action takes no amount; for example,
        // 2.6 logs as 3.
        int charging = Mathf.RoundToInt((float)result.DeltaOfCoins);
        Debugger.Log(string.Format("Delta = {0}", charging));

        if (OnRewardAcquired != null)
        {
            OnRewardAcquired();
            OnRewardAcquired = null;
            OnRewardFailed = null;
        }
    }

    //领取虚拟货币失败
    private void OnVirtualCurrencyError(FyberPlugin.VirtualCurrencyErrorResponse error)
    {
        Debugger.Log("FyberManager::OnVirtualCurrencyError");
        Debugger.Log(string.Format("Delta of coins request failed.\n Error Type: {0}\nError Code: {1}\nError Message: {2}", error.Type, error.Code, error.Message));

        if (OnRewardFailed != null)
        {
            OnRewardFailed();
            OnRewardFailed = null;
            OnRewardAcquired = null;
        }
    }
}
#endregion
