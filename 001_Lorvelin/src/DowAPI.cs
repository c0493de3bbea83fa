/*
 * Talks to a board-game REST service over OAuth. Three methods request a token (client
 * credentials, username and password, or a refresh token) and keep it in static fields. The user
 * lookup, friend list and partner link methods send the stored access token as a bearer header, so
 * one of the token calls must have succeeded first. Each network method runs asynchronously
 * through HTTP.Request.Send and decodes the reply text with JSON.JsonDecode into a Hashtable. The
 * outcome reaches the caller only through the success or error callback. All callers share the
 * static token state, and each successful token reply overwrites the access token.
 */
using System;
using System.Collections;

using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using Debug = UnityEngine.Debug;

public class DowAPI
{
    /// <summary>
    /// Sent as client_id and client_secret in each of the three token requests.
    /// </summary>
    public const string CLIENT_ID = "YOUR_CLIENT_ID";
    public const string CLIENT_SECRET = "YOUR_CLIENT_SECRET";

    /// <summary>
    /// Null until a token request succeeds or a caller assigns it. Until then the bearer header is
    /// just "bearer " with nothing after it.
    /// </summary>
    private static string _accessToken = null;
    private static string _refreshToken;
    /// <summary>
    /// Lifetime in seconds from the last successful Login or LoginWithRefreshToken reply. It stays
    /// 3600 until one succeeds, and Connect never changes it.
    /// </summary>
    private static int _expireTimeSeconds = 3600;

    /// <summary>
    /// The setters replace the stored tokens directly, so every later request uses whatever was
    /// assigned here.
    /// </summary>
    public static string accessToken
    {
        get { return _accessToken; }
        set
        {
            _accessToken = value;
        }
    }
    public static string refreshToken
    {
        get { return _refreshToken; }
        set {
            _refreshToken = value;
        }
    }
    public static int expireTimeSeconds
    {
        get { return _expireTimeSeconds; }
    }

    /// <summary>
    /// Requests an app-level token with the client_credentials grant and the public scope. Only the
    /// access token is kept, with no refresh token or lifetime, and the success callback receives
    /// that access token.
    /// </summary>
    public static void Connect(Action<string> successHandle, Action<string> errorHandle)
    {
        string url = "https://rest-api.boardgames.example/main/v2/oauth/token";
        WWWForm form = new WWWForm();
        form.AddField("Host", url);
        form.AddField("Cache-Control", "no-cache");
        form.AddField("Content-Type", "application/x-www-form-urlencoded");
        form.AddField("grant_type", "client_credentials");
        form.AddField("client_id", CLIENT_ID);
        form.AddField("client_secret", CLIENT_SECRET);
        form.AddField("scope", "public");
        HTTP.Request request = new HTTP.Request("post", url, form);
        // The outer catch covers exceptions thrown while sending. The inner one covers failures
        // while reading the reply, such as a reply with no access_token: the Hashtable then gives
        // null and ToString throws.
        try
        {
            request.Send((rq) => {
                try
                {
                    bool ok = false;
                    // JsonDecode reports through ok whether the text parsed. A reply that parses
                    // but is not a JSON object makes the Hashtable cast throw, and the catch turns
                    // that into an error callback.
                    Hashtable ht = (Hashtable)JSON.JsonDecode(rq.response.Text, ref ok);
                    if (!ok)
                    {
                        if (errorHandle != null)
                        {
                            errorHandle("Could not parse JSON response!");
                        }
                        return;
                    }
                    _accessToken = ht["access_token"].ToString();
                    if (successHandle != null)
                    {
                        successHandle(_accessToken);
                    }
                }
                catch (Exception e)
                {
                    if (errorHandle != null)
                    {
                        errorHandle(string.Format("DOW: Connect exception {0}", e.Message));
                    }
                }
            });
        }
        catch (Exception e)
        {
            if (errorHandle != null)
            {
                errorHandle(string.Format("DOW: Connect exception {0}", e.Message));
            }
        }
    }

    /// <summary>
    /// Exchanges a username and password for tokens with the password grant. A reply carrying
    /// error_description goes to errorHandle. Otherwise the access token, refresh token and
    /// lifetime are stored, and successHandle receives the refresh token, not the access token.
    /// </summary>
    public static void Login(string username, string password, Action<string> successHandle, Action<string> errorHandle)
    {
        string url = "https://rest-api.boardgames.example/main/v2/oauth/token";
        WWWForm form = new WWWForm();
        form.AddField("Host", url);
        form.AddField("Cache-Control", "no-cache");
        form.AddField("Content-Type", "application/x-www-form-urlencoded");
        form.AddField("grant_type", "password");
        form.AddField("client_id", CLIENT_ID);
        form.AddField("client_secret", CLIENT_SECRET);
        form.AddField("username", username);
        form.AddField("password", password);
        HTTP.Request request = new HTTP.Request("post", url, form);
        request.Send((rq) =>
        {
            try
            {
                bool ok = false;
                Hashtable ht = (Hashtable)JSON.JsonDecode(rq.response.Text, ref ok);
                if (!ok)
                {
                    if (errorHandle != null)
                    {
                        errorHandle("Dow: [Login] Could not parse JSON response!");
                    }
                    return;
                }

                // An error reply is recognised only by the error_description key. A reply that has
                // neither that key nor access_token fails inside the catch block instead.
                if (ht.ContainsKey("error_description"))
                {
                    string error = ht["error_description"].ToString();
                    if (errorHandle != null)
                    {
                        errorHandle(string.Format("Dow: [Login] Error {0}", error));
                    }
                    return;
                }

                // Both tokens are stored before expires_in is parsed, so a non-numeric expires_in
                // leaves the new tokens in place and only reports an exception. Example: an
                // expires_in of 7200 sets _expireTimeSeconds to 7200.
                _accessToken = ht["access_token"].ToString();
                _refreshToken = ht["refresh_token"].ToString();
                string expiresIn = ht["expires_in"].ToString();
                _expireTimeSeconds = int.Parse(expiresIn);
                Debug.Log(expiresIn);

                if (successHandle != null)
                {
                    successHandle(_refreshToken);
                }
            }
            catch (Exception e)
            {
                if (errorHandle != null)
                {
	                errorHandle(string.Format("Dow: [Login] Exception {0}", e.Message));
                }
            }
        });
    }

    /// <summary>
    /// Renews tokens with the refresh_token grant. The reply is handled like Login's and replaces
    /// both tokens and the lifetime. successHandle receives the refresh token from the reply, not
    /// the one passed in.
    /// </summary>
    public static void LoginWithRefreshToken(string refreshToken, Action<string> successHandle, Action<string> errorHandle)
    {
        string url = "https://rest-api.boardgames.example/main/v2/oauth/token";
        WWWForm form = new WWWForm();
        form.AddField("Host", url);
        form.AddField("Cache-Control", "no-cache");
        form.AddField("Content-Type", "application/x-www-form-urlencoded");
        form.AddField("grant_type", "refresh_token");
        form.AddField("refresh_token", refreshToken);
        form.AddField("client_id", CLIENT_ID);
        form.AddField("client_secret", CLIENT_SECRET);
        HTTP.Request request = new HTTP.Request("post", url, form);


        Debugger.Log( string.Format("<color=green>CLIENT_ID: {0} </color>", CLIENT_ID));

        request.Send((rq) =>
        {
            try
            {
                bool ok = false;

                // These logs only report whether the request and its response are null. A null
                // response still throws on the JsonDecode line and ends up in the catch.
                Debugger.Log( string.Format("<color=green>request: {0} </color>" , (rq == null)));
                Debugger.Log( string.Format("<color=green>request.response: {0} </color>", (rq.response == null)));
                
                Hashtable ht = (Hashtable)JSON.JsonDecode(rq.response.Text, ref ok);

                Debugger.Log( string.Format("<color=green>request.response.Result: \n{0} </color>"  , ok));
                


                if (!ok)
                {
                    if (errorHandle != null)
                    {
                        errorHandle("Dow: [LoginWithRefreshToken] Could not parse JSON response!");
                    }
                    return;
                }

                if (ht.ContainsKey("error_description"))
                {
                    string error = ht["error_description"].ToString();
                    if (errorHandle != null)
                    {
                        errorHandle(string.Format("Dow: [LoginWithRefreshToken] Error {0}", error));
                    }
                    return;
                }

                _accessToken = ht["access_token"].ToString();
                _refreshToken = ht["refresh_token"].ToString();
                string expiresIn = ht["expires_in"].ToString();
                _expireTimeSeconds = int.Parse(expiresIn);
                string expires_scope = ht.ContainsKey("scope") && ht["scope"] != null ? ht["scope"].ToString() : null;
                Debug.Log(expiresIn);

                if (successHandle != null)
                {
                    successHandle(_refreshToken);
                }
            }
            catch (Exception e)
            {
                if (errorHandle != null)
                {
                    // Unlike the other methods, this message also carries the exception source and
                    // stack trace.
                    errorHandle(string.Format("Dow: [LoginWithRefreshToken] Exception \n{0}\n{1}\n{2}", e.Message , e.Source , e.StackTrace));
                }
            }
        });
    }

    /// <summary>
    /// Looks up a user by login name using the stored access token. Only the first entry of
    /// data.users is converted. successHandle receives null when users is missing or empty, while a
    /// reply without data throws into the catch.
    /// </summary>
    public static void GetUserByUsername(string username, Action<RentaBex.Common.Plugin.Domain.Players.User> successHandle, Action<string> errorHandle)
    {
        string url = "https://rest-api.boardgames.example/main/v1/users?";
            // EscapeDataString percent-encodes the name so characters such as spaces, '&' or '='
            // cannot break the query; "a b" becomes "a%20b".
            url += "login=" + System.Uri.EscapeDataString(username);
            HTTP.Request request = new HTTP.Request("get", url);
            request.AddHeader("Authorization", "bearer " + _accessToken);
            request.Send((rq) => {
                try
                {
                    bool ok = false;
                    Hashtable ht = (Hashtable)JSON.JsonDecode(rq.response.Text, ref ok);
                    if (!ok)
                    {
                        if (errorHandle != null)
                        {
                            errorHandle("Dow: [GetUserByUsername] Could not parse JSON response!");
                        }
                        return;
                    }

                    ArrayList friendsJson = (ArrayList)((Hashtable)(ht["data"]))["users"];
                    RentaBex.Common.Plugin.Domain.Players.User user = null;
                    if (friendsJson != null && friendsJson.Count > 0)
                    {
                        Hashtable userJson = (Hashtable)friendsJson[0];
                        if (userJson != null)
                        {
                            user = GetUser(userJson);
                        }
                    }
                    
                    if (successHandle != null)
                    {
                        successHandle(user);
                    }
                }
                catch (Exception e)
                {
                    errorHandle(string.Format("Dow: [GetUserByUsername] Exception {0}", e.Message));
                }
                
            });
    }

    /// <summary>
    /// Works like GetUserByUsername but filters by the email query parameter. It converts only the
    /// first match and passes null when there is none.
    /// </summary>
    public static void GetUserByEmail(string email, Action<RentaBex.Common.Plugin.Domain.Players.User> successHandle, Action<string> errorHandle)
    {
        string url = "https://rest-api.boardgames.example/main/v1/users?";
        url += "email=" + System.Uri.EscapeDataString(email);
        HTTP.Request request = new HTTP.Request("get", url);
        request.AddHeader("Authorization", "bearer " + _accessToken);
        request.Send((rq) =>
        {
            try
            {
                bool ok = false;
                Hashtable ht = (Hashtable)JSON.JsonDecode(rq.response.Text, ref ok);
                if (!ok)
                {
                    if (errorHandle != null)
                    {
                        errorHandle("Dow: [GetUserByEmail] Could not parse JSON response!");
                    }
                    return;
                }

                ArrayList friendsJson = (ArrayList)((Hashtable)(ht["data"]))["users"];
                RentaBex.Common.Plugin.Domain.Players.User user = null;
                if (friendsJson != null && friendsJson.Count > 0)
                {
                    Hashtable userJson = (Hashtable)friendsJson[0];
                    if (userJson != null)
                    {
                        user = GetUser(userJson);
                    }
                }
                
                if (successHandle != null)
                {
                    successHandle(user);
                }
            }
            catch (Exception e)
            {
                errorHandle(string.Format("Dow: [GetUserByEmail] Exception {0}", e.Message));
            }
        });
    }

    /// <summary>
    /// Links the logged-in account to an id on a partner service. It posts to the link path with
    /// partnerId and partnerUserId appended as two segments; for example, partnerId "p" and
    /// partnerUserId "42" add "/p/42".
    /// </summary>
    public static void LinkPartnerUserId(string partnerId, string partnerUserId, Action successHandle, Action<string> errorHandle)
    {
        string url1 = "https://rest-api.boardgames.example/main/v1/user/me/link";
        string url = string.Format("{0}/{1}/{2}", url1 , partnerId , partnerUserId);
        WWWForm form = new WWWForm();
        form.AddField("Host", url);
        form.AddField("Cache-Control", "no-cache");
        form.AddField("Content-Type", "application/x-www-form-urlencoded");
        HTTP.Request request = new HTTP.Request("post", url , form);
        request.AddHeader("Authorization", "bearer " + _accessToken);
        request.Send((rq) =>
        {
            try
            {
                bool ok = false;
                // Only status 204 counts as success, and its body is never read. Any other status,
                // including other 2xx codes, is treated as an error: its body is parsed for
                // error_description, and the message falls back to "unknown".
                if (rq.response.status == 204)
                {
                    if (successHandle != null)
                    {
                        successHandle();
                    }
                }
                else
                {
                    Hashtable ht = (Hashtable)JSON.JsonDecode(rq.response.Text, ref ok);
                    if (!ok)
                    {
                        if (errorHandle != null)
                        {
                            errorHandle("Dow: [LinkPartnerUserId] Could not parse JSON response!");
                        }
                        return;
                    }
                    if (ht != null && ht.ContainsKey("error_description"))
                    {
                        string error = ht["error_description"].ToString();
                        if (errorHandle != null)
                        {
                            errorHandle(string.Format("Dow: [LinkPartnerUserId] Error {0}", error));
                        }
                    }
                    else
                    {
                        if (errorHandle != null)
                        {
                            errorHandle(string.Format("Dow: [LinkPartnerUserId] Error {0}", "unknown"));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                errorHandle(string.Format("Dow: [LinkPartnerUserId] Exception {0}", e.Message));
            }
        });
    }

    /// <summary>
    /// Removes the same link with a DELETE to the identical path. Success still requires status
    /// 204, and errors are reported the same way as in LinkPartnerUserId.
    /// </summary>
    public static void UnlinkPartnerUserId(string partnerId, string partnerUserId, Action successHandle, Action<string> errorHandle)
    {
        string url1 = "https://rest-api.boardgames.example/main/v1/user/me/link";
        string url = string.Format("{0}/{1}/{2}", url1 , partnerId , partnerUserId);
        WWWForm form = new WWWForm();
        form.AddField("Host", url);
        form.AddField("Cache-Control", "no-cache");
        form.AddField("Content-Type", "application/x-www-form-urlencoded");
        HTTP.Request request = new HTTP.Request("delete", url, form);
        request.AddHeader("Authorization", "bearer " + _accessToken);
        request.Send((rq) =>
        {
            try
            {
                bool ok = false;
                if (rq.response.status == 204)
                {
                    if (successHandle != null)
                    {
                        successHandle();
                    }
                }
                else
                {
                    Hashtable ht = (Hashtable)JSON.JsonDecode(rq.response.Text, ref ok);
                    if (!ok)
                    {
                        if (errorHandle != null)
                        {
                            errorHandle("Dow: [UnlinkPartnerUserId] Could not parse JSON response!");
                        }
                        return;
                    }

                    if (ht != null && ht.ContainsKey("error_description"))
                    {
                        string error = ht["error_description"].ToString();
                        if (errorHandle != null)
                        {
                            errorHandle(string.Format("Dow: [UnlinkPartnerUserId] Error {0}", error));
                        }
                    }
                    else
                    {
                        if (errorHandle != null)
                        {
                            errorHandle(string.Format("Dow: [UnlinkPartnerUserId] Error {0}", "unknown"));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                errorHandle(string.Format("Dow: [UnlinkPartnerUserId] Exception {0}", e.Message));
            }
        });
    }

    /// <summary>
    /// Fetches the logged-in user's buddies from data.buddies and converts every non-null entry.
    /// When there are none, successHandle receives an empty list, never null.
    /// </summary>
    public static void GetFriendList(Action<List<RentaBex.Common.Plugin.Domain.Players.User>> successHandle, Action<string> errorHandle)
    {
        string url = "https://rest-api.boardgames.example/main/v1/user/me/buddies";
        HTTP.Request request = new HTTP.Request("get", url);
        request.AddHeader("Authorization", "bearer " + _accessToken);
        request.Send((rq) => {
            try
            {
                bool ok = false;
                Hashtable ht = (Hashtable)JSON.JsonDecode(rq.response.Text, ref ok);
                if (!ok)
                {
                    if (errorHandle != null)
                    {
                        errorHandle("Dow: [GetUserByUsername] Could not parse JSON response!");
                    }
                    return;
                }

                ArrayList friendsJson = (ArrayList)((Hashtable)(ht["data"]))["buddies"];
                List<RentaBex.Common.Plugin.Domain.Players.User> friends = new List<RentaBex.Common.Plugin.Domain.Players.User>();
                RentaBex.Common.Plugin.Domain.Players.User user = null;
                if (friendsJson != null && friendsJson.Count > 0)
                {
                    foreach (object item in friendsJson)
                    {
                        Hashtable userJson = (Hashtable)item;
                        if (userJson != null)
                        {
                            // Buddy entries carry their id under "id", but GetUser reads
                            // "user_id", so the value is copied across first. This changes the
                            // entry's Hashtable in place.
                            userJson["user_id"] = userJson["id"];
                            user = GetUser(userJson);
                            friends.Add(user);
                        }
                    }
                }
                
                if (successHandle != null)
                {
                    successHandle(friends);
                }
            }
            catch (Exception e)
            {
                errorHandle(string.Format("Dow: [GetUserByUsername] Exception {0}", e.Message));
            }
        });
    }

    /// <summary>
    /// Builds a User through ScriptableObject.CreateInstance, so each call creates a new instance.
    /// user_id must be present and numeric, or int.Parse throws. login_name becomes null when
    /// absent. Any exception propagates to the calling method's catch.
    /// </summary>
    private static RentaBex.Common.Plugin.Domain.Players.User GetUser(Hashtable hashtable)
    {
        RentaBex.Common.Plugin.Domain.Players.User user = ScriptableObject.CreateInstance<RentaBex.Common.Plugin.Domain.Players.User>();
        user.DoWID = int.Parse(hashtable["user_id"].ToString());
        user.Login = (string)hashtable["login_name"];
        return user;
    }

    public static bool IsEmail(string text)
    {
        bool bRes = Regex.IsMatch(text, @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z", RegexOptions.IgnoreCase);
        return bRes;
    }
}
