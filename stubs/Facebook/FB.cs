// Stand-in for the Facebook SDK's FB, AccessToken and login result: no sign-in service; Init and LogInWithReadPermissions answer on a later frame and log in one local test user, whose token is kept between starts as the SDK keeps it.
using System;
using System.Collections.Generic;
using System.IO;

namespace Facebook.Unity
{
    public interface IFacebookCallbackHandler
    {
    }

    public interface IFacebookResultHandler
    {
    }

    public class ResultContainer
    {
    }

    public class AccessToken
    {
        // Kept in the player's data folder (token and user id), so the next start is still logged in.
        static string FilePath => Path.Combine(UnityEngine.Application.persistentDataPath, "facebook-token");
        public static AccessToken CurrentAccessToken
        {
            get { if (!File.Exists(FilePath)) return null; var t = File.ReadAllLines(FilePath); return new AccessToken(t[0], t[1]); }
            internal set { if (value == null) File.Delete(FilePath); else File.WriteAllLines(FilePath, new[] { value.TokenString, value.UserId }); }
        }
        public string TokenString { get; }
        public string UserId { get; }

        internal AccessToken(string tokenString, string userId)
        {
            TokenString = tokenString;
            UserId = userId;
        }

        public override string ToString() => "UserId: " + UserId;
    }

    internal class LoginResult : ILoginResult
    {
        public AccessToken AccessToken { get; set; }
        public string Error { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; }
        public string RawResult { get; set; }
        public bool Cancelled { get; set; }
    }

    public static class FB
    {
        // The local test user every login signs in as; its token is its id, which is how the PlayFab stand-in knows the Facebook account.
        public const string TestUserId = "100000000000001";

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            StubLoop.Later(() =>
            {
                IsInitialized = true;
                if (onInitComplete != null) onInitComplete();
            });
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            StubLoop.Later(() =>
            {
                var result = new LoginResult();
                if (!IsInitialized)
                    result.Error = "FB.Init has not been called";
                else
                {
                    result.AccessToken = AccessToken.CurrentAccessToken = new AccessToken(TestUserId, TestUserId);
                    result.ResultDictionary = new Dictionary<string, object> { ["user_id"] = TestUserId, ["access_token"] = result.AccessToken.TokenString };
                    result.RawResult = JSON.JsonEncode(result.ResultDictionary);
                }
                if (callback != null) callback(result);
            });
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }
    }
}
