// Stand-in for the account services the game signs in with (rest-api.accounts.example, api.accounts-live.example, rest-api.boardgames.example): OAuth tokens, users, partner links, buddies and sign-up, kept in accounts.json under persistentDataPath; reached only through HTTP.Request.
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// Answers requests only for the account hosts that Realm maps to a realm, returning null for any
/// other host. Each call reads the whole store from the file, creates a missing realm with empty
/// users, tokens and refresh maps and next_id 1000, routes the request, then writes the store back,
/// including when the route answers with an error. Token gives each grant a new random access token
/// that maps to a user id. Client credentials map to id 0 and get no refresh token, and a refresh
/// token is removed once used. Every other route needs a known bearer token, and the "me" routes
/// need one that belongs to a stored user.
/// </summary>
public static class AccountServer
{
    static string FilePath => Path.Combine(Application.persistentDataPath, "accounts.json");

    // The realm of a host, or null when the host is not an account service.
    static string Realm(string host)
    {
        switch (host)
        {
            case "rest-api.accounts.example":
            case "api.accounts-live.example": return "accounts";
            case "rest-api.boardgames.example": return "boardgames";
            default: return null;
        }
    }

    public static HTTP.Response Serve(HTTP.Request rq)
    {
        string realmName = Realm(rq.uri.Host);
        if (realmName == null) return null;
        var store = (File.Exists(FilePath) ? JSON.JsonDecode(File.ReadAllText(FilePath)) as Hashtable : null) ?? new Hashtable();
        if (!(store[realmName] is Hashtable realm))
            store[realmName] = realm = new Hashtable { ["users"] = new ArrayList(), ["tokens"] = new Hashtable(), ["refresh"] = new Hashtable(), ["next_id"] = 1000 };
        var response = Route(realm, rq, rq.uri.AbsolutePath, Query(rq.uri));
        File.WriteAllText(FilePath, JSON.JsonEncode(store));
        return response;
    }

    static Hashtable Query(Uri uri)
    {
        var q = new Hashtable();
        foreach (string pair in uri.Query.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            string[] kv = pair.Split('=', 2);
            q[Uri.UnescapeDataString(kv[0])] = kv.Length > 1 ? Uri.UnescapeDataString(kv[1]) : "";
        }
        return q;
    }

    static HTTP.Response Route(Hashtable realm, HTTP.Request rq, string path, Hashtable query)
    {
        var users = (ArrayList)realm["users"];
        if (path == "/main/v2/oauth/token" && rq.method == "POST")
            return Token(realm, rq);
        // Every other call needs a token the server gave; "me" calls need a user's token.
        string bearer = rq.headers.TryGetValue("Authorization", out var auth) && auth.StartsWith("bearer ") ? auth.Substring(7) : "";
        var tokens = (Hashtable)realm["tokens"];
        if (!tokens.ContainsKey(bearer))
            return Error(401, "invalid_token", "The access token is not valid");
        Hashtable me = Find(users, "user_id", tokens[bearer]);
        string[] parts = path.Split('/', StringSplitOptions.RemoveEmptyEntries);

        if (path == "/main/v1/user" && rq.method == "POST")
            return SignUp(realm, users, rq);
        if (path == "/main/v1/users" && rq.method == "GET")
        {
            var found = users.Cast<Hashtable>().Where(u =>
                (query["login"] == null || Same(u["login_name"], query["login"])) &&
                (query["email"] == null || Same(u["email"], query["email"])) &&
                (query["partner"] == null || Partners(u).Cast<Hashtable>().Any(p =>
                    p["partner_id"].ToString() == (string)query["partner"] && p["partner_user_id"].ToString() == (string)query["partner_user"])));
            return Ok(new Hashtable { ["users"] = new ArrayList(found.Select(Brief).ToList()) });
        }
        if (parts.Length == 4 && parts[2] == "user" && parts[3] != "me" && rq.method == "GET")
        {
            Hashtable user = Find(users, "user_id", int.TryParse(parts[3], out int id) ? id : -1);
            return user == null ? Error(404, "not_found", "No such user") : Ok(new Hashtable { ["user"] = Detail(user) });
        }
        if (parts.Length < 4 || parts[3] != "me")
            return Error(404, "not_found", "No such resource");
        if (me == null)
            return Error(401, "invalid_token", "The access token does not belong to a user");
        if (parts.Length == 4 && rq.method == "GET")
            return Ok(new Hashtable { ["user"] = Detail(me) });
        if (parts.Length == 5 && parts[4] == "buddies" && rq.method == "GET")
        {
            var buddies = ((ArrayList)me["buddies"]).Cast<object>().Select(b => Find(users, "user_id", b)).Where(b => b != null)
                .Select(b => (object)new Hashtable { ["id"] = b["user_id"], ["login_name"] = b["login_name"] });
            return Ok(new Hashtable { ["buddies"] = new ArrayList(buddies.ToList()) });
        }
        if (parts.Length == 7 && parts[4] == "link")
            return Link(users, me, parts[5], parts[6], rq.method == "POST");
        return Error(404, "not_found", "No such resource");
    }

    static HTTP.Response Token(Hashtable realm, HTTP.Request rq)
    {
        rq.fields.TryGetValue("grant_type", out string grant);
        var users = (ArrayList)realm["users"];
        var refresh = (Hashtable)realm["refresh"];
        object userId;
        if (grant == "client_credentials")
            userId = 0;
        else if (grant == "password")
        {
            rq.fields.TryGetValue("username", out string name);
            rq.fields.TryGetValue("password", out string password);
            Hashtable user = users.Cast<Hashtable>().FirstOrDefault(u => Same(u["login_name"], name) || Same(u["email"], name));
            if (user == null || (string)user["password"] != Hash(password ?? ""))
                return Error(400, "invalid_grant", "Invalid username and password combination");
            userId = user["user_id"];
        }
        else if (grant == "refresh_token" && rq.fields.TryGetValue("refresh_token", out string old) && refresh.ContainsKey(old))
        {
            userId = refresh[old];
            refresh.Remove(old);
        }
        else
            return Error(400, "invalid_grant", "The grant is not valid");

        string access = Guid.NewGuid().ToString("N");
        ((Hashtable)realm["tokens"])[access] = userId;
        var body = new Hashtable { ["access_token"] = access, ["token_type"] = "bearer", ["expires_in"] = 3600, ["scope"] = "public" };
        if ((int)userId != 0)
        {
            string next = Guid.NewGuid().ToString("N");
            refresh[next] = userId;
            body["refresh_token"] = next;
        }
        return new HTTP.Response(200, JSON.JsonEncode(body));
    }

    static HTTP.Response SignUp(Hashtable realm, ArrayList users, HTTP.Request rq)
    {
        rq.fields.TryGetValue("email", out string email);
        rq.fields.TryGetValue("login_name", out string login);
        rq.fields.TryGetValue("password", out string password);
        if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(login) || string.IsNullOrEmpty(password))
            return Error(400, "invalid_request", "email, login_name and password are required");
        if (users.Cast<Hashtable>().Any(u => Same(u["login_name"], login) || Same(u["email"], email)))
            return Error(409, "conflict", "The login name or email is taken");
        int id = (int)realm["next_id"];
        realm["next_id"] = id + 1;
        DateTime now = DateTime.UtcNow;
        var user = new Hashtable
        {
            ["user_id"] = id, ["login_name"] = login, ["email"] = email, ["password"] = Hash(password),
            ["join_date_ts"] = new DateTimeOffset(now).ToUnixTimeSeconds().ToString(), ["join_date"] = now.ToString("yyyy-MM-dd HH:mm:ss"),
            ["partners"] = new ArrayList(), ["buddies"] = new ArrayList()
        };
        users.Add(user);
        return new HTTP.Response(201, JSON.JsonEncode(new Hashtable { ["data"] = Brief(user) }));
    }

    static HTTP.Response Link(ArrayList users, Hashtable me, string partnerId, string partnerUserId, bool link)
    {
        Func<Hashtable, bool> match = p => p["partner_id"].ToString() == partnerId && p["partner_user_id"].ToString() == partnerUserId;
        Hashtable mine = Partners(me).Cast<Hashtable>().FirstOrDefault(match);
        if (link)
        {
            if (users.Cast<Hashtable>().Any(u => Partners(u).Cast<Hashtable>().Any(match)))
                return Error(409, "conflict", "The partner account is already linked");
            Partners(me).Add(new Hashtable { ["partner_id"] = partnerId, ["partner_user_id"] = partnerUserId });
        }
        else if (mine == null)
            return Error(404, "not_found", "The partner account is not linked");
        else
            Partners(me).Remove(mine);
        return new HTTP.Response(204, null);
    }

    static ArrayList Partners(Hashtable user) => (ArrayList)user["partners"];

    static Hashtable Find(ArrayList users, string key, object value) =>
        users.Cast<Hashtable>().FirstOrDefault(u => u[key].ToString() == value?.ToString());

    static bool Same(object a, object b) => a != null && b != null && string.Equals(a.ToString(), b.ToString(), StringComparison.OrdinalIgnoreCase);

    static string Hash(string password) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(password)));

    static object Brief(Hashtable u) => new Hashtable { ["user_id"] = u["user_id"], ["login_name"] = u["login_name"] };

    static Hashtable Detail(Hashtable u) => new Hashtable
    {
        ["user_id"] = u["user_id"], ["login_name"] = u["login_name"], ["country"] = "", ["email_valid"] = false,
        ["language"] = "en", ["time_zone"] = "UTC", ["posted_msg_count"] = 0, ["last_post_id"] = 0, ["avatar"] = "",
        ["join_date_ts"] = u["join_date_ts"], ["join_date"] = u["join_date"], ["join_date_utc"] = u["join_date"], ["partners"] = u["partners"]
    };

    static HTTP.Response Ok(Hashtable data) => new HTTP.Response(200, JSON.JsonEncode(new Hashtable { ["data"] = data }));

    static HTTP.Response Error(int status, string error, string description) =>
        new HTTP.Response(status, JSON.JsonEncode(new Hashtable { ["error"] = error, ["error_description"] = description, ["status"] = status }));
}
