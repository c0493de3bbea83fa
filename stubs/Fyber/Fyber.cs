// Stand-in for the Fyber SDK (FyberPlugin): no ad network; a requested rewarded video is available on a later frame and every started video ends as finished, so the reward paths run.
using System;

namespace FyberPlugin
{
    public enum AdFormat { REWARDED_VIDEO }

    public enum AdStatus { OK }

    public class RequestError
    {
        public string Description { get; internal set; }
    }

    public class AdResult
    {
        public AdFormat AdFormat { get; internal set; }
        public AdStatus Status { get; internal set; }
        public string Message { get; internal set; }
    }

    public class VirtualCurrencyResponse
    {
        public double DeltaOfCoins { get; internal set; }
        public string LatestTransactionId { get; internal set; }
        public string CurrencyId { get; internal set; }
        public string CurrencyName { get; internal set; }
    }

    public class VirtualCurrencyErrorResponse
    {
        public string Type { get; internal set; }
        public string Code { get; internal set; }
        public string Message { get; internal set; }
    }

    public static class FyberCallback
    {
        public static event Action<string> NativeError;
        public static event Action<Ad> AdAvailable;
        public static event Action<AdFormat> AdNotAvailable;
        public static event Action<RequestError> RequestFail;
        public static event Action<Ad> AdStarted;
        public static event Action<AdResult> AdFinished;
        public static event Action<VirtualCurrencyResponse> VirtualCurrencySuccess;
        public static event Action<VirtualCurrencyErrorResponse> VirtualCurrencyError;

        internal static int finishedVideos;

        internal static void Raise<T>(Func<Action<T>> handlers, T arg) => StubLoop.Later(() => handlers()?.Invoke(arg));
        internal static void Available(Ad ad) => Raise(() => AdAvailable, ad);
        internal static void Started(Ad ad) => Raise(() => AdStarted, ad);
        internal static void Finished(AdResult result) => Raise(() => AdFinished, result);
        internal static void Currency(VirtualCurrencyResponse response) => Raise(() => VirtualCurrencySuccess, response);
    }

    public class Ad
    {
        public AdFormat AdFormat { get; internal set; }
        public string PlacementId { get; internal set; } = "";

        public void Start()
        {
            FyberCallback.Started(this);
            FyberCallback.finishedVideos++;
            FyberCallback.Finished(new AdResult { AdFormat = AdFormat, Status = AdStatus.OK, Message = "CLOSE_FINISHED" });
        }
    }

    public class Settings
    {
        internal string userId;

        public void UpdateUserId(string userId) => this.userId = userId;
    }

    public class Fyber
    {
        string appId, securityToken, userId;

        public static Fyber With(string appId) => new Fyber { appId = appId };
        public Fyber WithSecurityToken(string securityToken) { this.securityToken = securityToken; return this; }
        public Fyber WithUserId(string userId) { this.userId = userId; return this; }
        public Settings Start() => new Settings { userId = userId };
    }

    public class RewardedVideoRequester
    {
        public static RewardedVideoRequester Create() => new RewardedVideoRequester();
        public RewardedVideoRequester NotifyUserOnCompletion(bool notify) => this;
        public void Request() => FyberCallback.Available(new Ad { AdFormat = AdFormat.REWARDED_VIDEO });
    }

    // Hands out one coin per finished video since the last request.
    public class VirtualCurrencyRequester
    {
        string transactionId;

        public static VirtualCurrencyRequester Create() => new VirtualCurrencyRequester();
        public VirtualCurrencyRequester NotifyUserOnReward(bool notify) => this;
        public VirtualCurrencyRequester WithTransactionId(string transactionId) { this.transactionId = transactionId; return this; }

        public void Request()
        {
            var response = new VirtualCurrencyResponse { DeltaOfCoins = FyberCallback.finishedVideos, LatestTransactionId = transactionId, CurrencyId = "coins", CurrencyName = "coins" };
            FyberCallback.finishedVideos = 0;
            FyberCallback.Currency(response);
        }
    }
}
