/*
 * Wraps a remote account service's REST endpoints for a Unity client. Each public static method
 * builds a form or query string, sends it through HTTP.Request, and decodes the JSON reply into
 * Hashtables with JSON.JsonDecode. Results go to caller-supplied callbacks rather than return
 * values. Two families sit side by side. The older methods take Action callbacks and read the
 * bearer token from the shared static _accessToken. The methods ending in N take a parameter
 * object, usually carry their own access token, and pass the reply through ParseResponse before
 * reporting NetError objects. Connect, ConnectN, Login and LoginWithRefreshToken are what fill
 * _accessToken, so SignUpWithAccessTokenN and every older method that sends an Authorization
 * header must run after one of them has finished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Lorvelin.Net;
using System.Text.RegularExpressions;

namespace Lorvelin.WelviNor
{
	/// <summary>
	/// Every member is static, so all callers share one access token, refresh token and expiry.
	/// Whichever token grant finishes last decides which token the token-sharing methods send next.
	/// </summary>
	public class WelviNorAPI 
	{
        /// <summary>
        /// Sent as the client_id field in every token request this class makes, alongside
        /// CLIENT_SECRET.
        /// </summary>
        public const string CLIENT_ID = "YOUR_CLIENT_ID";
        public const string CLIENT_SECRET = "YOUR_CLIENT_SECRET";

        /// <summary>
        /// Bearer token read by SignUpWithAccessTokenN and by the older methods when they build
        /// their Authorization header. It stays null until Connect, ConnectN, Login or
        /// LoginWithRefreshToken decodes a reply. While it is null, "bearer " + _accessToken yields
        /// just "bearer ", because C# string concatenation treats null as empty.
        /// </summary>
        private static string _accessToken;

		/// <summary>
		/// Overwritten by Login and LoginWithRefreshToken with the refresh_token from each reply.
		/// LoginWithRefreshToken takes its token as an argument instead of reading this field, so
		/// the property mainly lets callers read the latest value or seed it from elsewhere.
		/// </summary>
		private static string _refreshToken;
        public static string refreshToken
        {
            get { return _refreshToken; }
            set { _refreshToken = value; }
        }

		/// <summary>
		/// Token lifetime in seconds, starting at 3600 and replaced only when Login or
		/// LoginWithRefreshToken parses expires_in. Connect, ConnectN, LoginN and
		/// RefreshAccessTokenN never change it. The getter below has no setter, so outside code can
		/// only read it.
		/// </summary>
		private static int _expireTimeSeconds = 3600;
		public static int expireTimeSeconds
		{
			get { return _expireTimeSeconds; }
		}

		/// <summary>
		/// Requests an application-level token with the OAuth 2.0 client-credentials grant and the
		/// "public" scope. On success it stores the token in _accessToken and passes the same
		/// string to successHandle. It never looks for error_description. An error reply without
		/// access_token makes the Hashtable indexer return null, the ToString call then throws, and
		/// the inner catch reports "API: Connect exception" with the message.
		/// </summary>
		public static void Connect(Action<string> successHandle, Action<string> errorHandle)
		{
			string url = "https://rest-api.accounts.example/main/v2/oauth/token";
			
			WWWForm form = new WWWForm();
			// WWWForm.AddField adds body fields, so Host, Cache-Control and Content-Type travel as
			// form fields next to the grant parameters. Real request headers in this class are set
			// only through request.AddHeader.
			form.AddField("Host", url);
			form.AddField("Cache-Control", "no-cache");
			form.AddField("Content-Type", "application/x-www-form-urlencoded");
			// client_credentials is the OAuth 2.0 grant that needs only the client id and secret,
			// with no user name or password.
			form.AddField("grant_type", "client_credentials");
			form.AddField("client_id", CLIENT_ID);
			form.AddField("client_secret", CLIENT_SECRET);
			form.AddField("scope", "public");
			
			// The form becomes the request body. The verb is passed as a lowercase string, as it
			// is for every request in this class.
			var request = new HTTP.Request("post", url, form);
			// This outer try only sees exceptions thrown while Send starts the request. Anything
			// thrown while handling the reply is caught by the try inside the callback.
			try
			{
				// The lambda's own request parameter is the one read below; its response holds the
				// server reply.
				request.Send((request)=>{
					try
					{

						bool success = false;
						// JsonDecode sets success to false when the text is not valid JSON. If the
						// top-level value decodes to something other than an object, such as an
						// array, the Hashtable cast throws InvalidCastException. A null
						// request.response throws NullReferenceException here. Both exceptions
						// land in the inner catch.
						var rtnJSON = (Hashtable)JSON.JsonDecode(request.response.Text, ref success);

						if (!success)
						{
							if (errorHandle != null)
								errorHandle("Could not parse JSON response!");
						}
						else
						{
							// Replaces the shared token for every later call that reads
							// _accessToken. If two grants run at once, whichever reply is handled
							// last wins.
							_accessToken =  rtnJSON["access_token"].ToString();
						
							if (successHandle != null)
								successHandle(_accessToken);
						}
					}
					catch (Exception e)
					{
						if (errorHandle != null)
							errorHandle(string.Format("API: Connect exception {0}", e.Message));
					}
				});
			}
			catch (Exception e) 
			{
				if (errorHandle != null)
					errorHandle(string.Format("API: Connect exception {0}", e.Message));
			}

		}




        /// <summary>
        /// Creates a user account from param.email, param.login_name and param.password. The
        /// request is authorised with the shared _accessToken, normally filled by Connect or
        /// ConnectN, not with a token from param. The reply goes through ParseResponse, and its
        /// data object is turned into SignUpResult.user by GetUser. param is dereferenced without a
        /// check, so a null param throws before the request is built and is reported by the outer
        /// catch.
        /// </summary>
        public static void SignUpWithAccessTokenN( SignUpParameter param , NetResultCallback<SignUpResult> resultCallback , NetworkErrorCallback<NetError> errorCallback )
        {
            string url = "https://api.accounts-live.example/main/v1/user";

            WWWForm form = new WWWForm();
            form.AddField("Host", url);
            form.AddField("Cache-Control", "no-cache");
            form.AddField("Content-Type", "application/x-www-form-urlencoded");
            form.AddField("email", param.email);
            form.AddField("login_name", param.login_name);
            form.AddField("password", param.password);

            var request = new HTTP.Request("post", url, form);
            // The header is built from the static token at call time. A grant that finishes later
            // does not change a request already built.
            request.AddHeader("Authorization", "bearer " + _accessToken);
            try
            {                
                request.Send((request) => 
                {
                    try
                    {
                        // A missing response or missing text is reported as EmptyResponse and the
                        // callback returns before decoding. The undecodable-JSON branch below
                        // builds an identical NetError, so callers cannot tell the two cases apart
                        // from the error alone.
                        if(request.response == null || request.response.Text == null) {
                            NetError error = new NetError("EmptyResponse" , "Empty Response" , "Error" , 200 , ErrorCode.Unknown);
                            if( errorCallback != null ) {
                                errorCallback(error);
                            }
                            return;
                        }

						bool success = false;
                        // success is false when the text is not JSON, and rtnJSON is null when the
                        // JSON is a literal null. Both cases are handled by the check that
                        // follows.
                        Hashtable rtnJSON = (Hashtable) JSON.JsonDecode( request.response.Text , ref success );
                        if( !success || rtnJSON == null )
                        {
                            NetError error = new NetError("EmptyResponse" , "Empty Response" , "Error" , 200 , ErrorCode.Unknown);
                            if( errorCallback != null ) {
                                errorCallback(error);
                            }
						}
						else {
                            
                            NetError errorTmp = null;
                            // ParseResponse returns null and sets errorTmp when the reply carries
                            // an error flag other than false. errorTmp is checked first so rtnJSON
                            // is never indexed after it has been replaced by null.
                            rtnJSON = ParseResponse(rtnJSON , out errorTmp);
                            if(errorTmp != null ) {
                                if( errorCallback != null ) {
                                    errorCallback(errorTmp);
                                }
                                return;
                            }

                            SignUpResult result = new SignUpResult();
                            // Expects data to be an object with user_id and login_name. If data is
                            // missing, the cast of null yields null, and GetUser then throws
                            // NullReferenceException. That exception reaches the catch below and
                            // becomes an Unknown NetError.
                            User user = GetUser((Hashtable) rtnJSON["data"]);
                            result.user = user;

                            if( resultCallback != null ) {
                                resultCallback(result);
                            }
						}
					}
					catch (Exception e)
					{
                        if (errorCallback != null) {                            
                            // Exceptions raised while handling the reply become an Unknown
                            // NetError carrying the exception message and stack trace. The 200
                            // here is a literal, the same as in every locally built error in this
                            // class, not the reply's status.
                            NetError error = new NetError("Unknown" , e.Message , e.StackTrace , 200 , ErrorCode.Unknown);
                            errorCallback(error);
                        }
					}
				});
			}
			catch (Exception e) 
			{
                // Reached only when building or starting the request throws, for example when the
                // HTTP layer rejects the request before sending.
                if (errorCallback != null) {
                    string errorMessage = e.Message;
                    NetError error = new NetError("Unknown" , errorMessage , e.StackTrace , 200 , ErrorCode.Unknown);
                    errorCallback(error);
                }
			}

		}



		/// <summary>
		/// Signs a user in with the OAuth 2.0 password grant. On success it stores the access
		/// token, refresh token and lifetime in the static fields, and it hands successHandle the
		/// refresh token, not the access token. Unlike Connect, Send is not inside a try. An
		/// exception thrown by Send itself therefore reaches this method's caller rather than
		/// errorHandle; only reply handling is covered by the catch below.
		/// </summary>
		public static void Login(string username , string password, Action<string> successHandle, Action<string> errorHandle)
		{
			string url = "https://rest-api.accounts.example/main/v2/oauth/token";
			
			WWWForm form = new WWWForm();
			form.AddField("Host", url);
			form.AddField("Cache-Control", "no-cache");
			form.AddField("Content-Type", "application/x-www-form-urlencoded");
			form.AddField("grant_type", "password");
			form.AddField("client_id", CLIENT_ID);
			form.AddField("client_secret", CLIENT_SECRET);
			form.AddField("username", username);
			form.AddField("password", password);
			// username and password travel as plain form fields in the body, in the form the
			// password grant expects.
			var request = new HTTP.Request("post", url, form);
			
			request.Send((request)=>{

				try
				{
					
					bool success = false;
					// Any exception here, such as a null response, goes to the catch at the end of
					// the callback with the "Api: [Login] Exception" prefix.
					var rtnJSON = (Hashtable)JSON.JsonDecode(request.response.Text, ref success);
					if (!success)
					{
						if (errorHandle != null)
							errorHandle("Api: [Login] Could not parse JSON response!");
					}
					else
					{
                        // The server's error_description is checked before any token is read. A
                        // rejected login then reports the server's wording instead of failing on a
                        // missing access_token.
                        if (rtnJSON.ContainsKey("error_description"))
                        {
                            string tmpMsg = rtnJSON["error_description"].ToString();
                            if (errorHandle != null)
                                errorHandle(string.Format("Api: [Login] Error {0}", tmpMsg));

                        } else {
                                
                            // All three values are read before any handler runs. If refresh_token
                            // or expires_in is missing, ToString throws and the catch reports it.
                            // By then the access token has already been stored, while the refresh
                            // token and lifetime keep their old values.
                            _accessToken = rtnJSON["access_token"].ToString();
                            _refreshToken = rtnJSON["refresh_token"].ToString();
                            // expires_in is turned into text and back through int.Parse, so it
                            // works whether the decoder stored a number or a string. For example,
                            // a value printing as "3600" becomes 3600. Text that is not a plain
                            // integer makes int.Parse throw FormatException, which is reported
                            // through errorHandle.
                            string string_expires_in = rtnJSON["expires_in"].ToString();
                            _expireTimeSeconds = int.Parse(string_expires_in);

                            Debug.Log(string_expires_in);

                            // The refresh token is what the caller gets, so code that persists
                            // logins can store this string and later pass it to
                            // LoginWithRefreshToken.
                            if (successHandle != null)
                                successHandle(_refreshToken);
                        }
					}
				}
				catch (Exception e)
				{
					if (errorHandle != null)
						errorHandle(string.Format("Api: [Login] Exception {0}", e.Message));
				}
			});
			

		}


		/// <summary>
		/// Trades a refresh token for new tokens using the OAuth 2.0 refresh_token grant. The reply
		/// is handled exactly as in Login: error_description goes to errorHandle, otherwise both
		/// tokens and the lifetime are replaced and successHandle receives the new refresh token.
		/// As in Login, Send is not wrapped in a try, so only failures inside the reply handler
		/// reach errorHandle.
		/// </summary>
		public static void LoginWithRefreshToken(string refreshToken , Action<string> successHandle, Action<string> errorHandle)
		{
			string url = "https://rest-api.accounts.example/main/v2/oauth/token";
			
			WWWForm form = new WWWForm();
			form.AddField("Host", url);
			form.AddField("Cache-Control", "no-cache");
			form.AddField("Content-Type", "application/x-www-form-urlencoded");
			form.AddField("grant_type", "refresh_token");
			// The token comes from the argument, not from the static _refreshToken. A caller that
			// wants to reuse the stored value passes WelviNorAPI.refreshToken here.
			form.AddField("refresh_token", refreshToken);
			form.AddField("client_id", CLIENT_ID);
			form.AddField("client_secret", CLIENT_SECRET);
            
			var request = new HTTP.Request("post", url, form);

            Debugger.Log(string.Format("<color=green>CLIENT_ID: {0} </color>", CLIENT_ID));
			
			request.Send((request)=>{
				
				try
				{
					
                    bool success = false;

                    // These two lines log whether the request and its response are null before the
                    // response is dereferenced. They help tell a missing reply from a parse
                    // failure when reading logs.
                    Debugger.Log(string.Format("<color=green>request: {0} </color>", request==null));
                    Debugger.Log(string.Format("<color=green>request.response: {0} </color>", request.response==null));

                    // A null response still throws here, after the log lines above, and is
                    // reported by the catch with message, source and stack trace.
                    var rtnJSON = (Hashtable)JSON.JsonDecode(request.response.Text, ref success);

                    Debugger.Log(string.Format("<color=green>request.response.Result: \n{0} </color>", success));


                    if ( !success )
					{
						if (errorHandle != null)
							errorHandle("Api: [LoginWithRefreshToken] Could not parse JSON response!");
					}
					else
					{
                        if( rtnJSON.ContainsKey("error_description") )
                        {
                            string tmpMsg = rtnJSON["error_description"].ToString();
                            if (errorHandle != null)
                                errorHandle(string.Format("Api: [LoginWithRefreshToken] Error {0}", tmpMsg));

                        }
                        else {

                            _accessToken = rtnJSON["access_token"].ToString();
                            // The stored refresh token becomes whatever this reply returned. A
                            // later LoginWithRefreshToken should be given this new value through
                            // the refreshToken property or successHandle.
                            _refreshToken = rtnJSON["refresh_token"].ToString();
                            string string_expires_in = rtnJSON["expires_in"].ToString();
                            _expireTimeSeconds = int.Parse(string_expires_in);
                            // scope may be absent from the reply, so the null check avoids calling
                            // ToString on a missing entry.
                            string scope = rtnJSON["scope"] != null ? rtnJSON["scope"].ToString() : null;

                            Debug.Log(string_expires_in);

                            if (successHandle != null)
                                successHandle(_refreshToken);

                        }
					}
				}
				catch (Exception e)
				{
					if (errorHandle != null)
						errorHandle(string.Format("Api: [LoginWithRefreshToken] Exception \n{0}\n{1}\n{2}", e.Message , e.Source , e.StackTrace));
				}
			});
			
			
		}




		/// <summary>
		/// Looks up a user by login name and passes the first match, or null when none match, to
		/// successHandle. No match is a success with a null user, not an error. It reads data.users
		/// directly without ParseResponse. An error reply that lacks data therefore throws while
		/// indexing, and the catch reports it.
		/// </summary>
		public static void GetUserByUsername(string username , Action<User> successHandle, Action<string> errorHandle)
		{

            
			string url = "https://rest-api.accounts.example/main/v1/users?";
            // Uri.EscapeDataString percent-encodes the name so spaces and reserved characters
            // cannot break the query. For example, "ann lee" becomes "ann%20lee".
            url += "login=" + Uri.EscapeDataString(username);

			var request = new HTTP.Request("get", url);
			request.AddHeader ("Authorization", "bearer " + _accessToken);
			
			
			request.Send((request)=>{

				
				try
				{
					
					bool success = false;

                    var rtnJSON = (Hashtable)JSON.JsonDecode(request.response.Text, ref success);
					if (!success)
					{
						if (errorHandle != null)
                            errorHandle("Api: [GetUserByUsername] Could not parse JSON response!");
					}
					else
					{
                        // Expects the shape data.users as an array of objects. A missing data
                        // object makes the outer Hashtable cast yield null, and indexing it
                        // throws.
                        ArrayList users = (ArrayList)((Hashtable)rtnJSON["data"])["users"];

                        User user = null;
                        if (users != null && users.Count > 0)
                        {
                            // Only the first element is converted; any further matches are
                            // ignored.
                            Hashtable hashtable = (Hashtable)users[0];
                            if (hashtable != null)
                            {
                                user = GetUser(hashtable);
                            }

                        }


						if (successHandle != null)
                            successHandle(user);						
						
					} 
				}
				catch (Exception e)
				{
					// This catch calls errorHandle without a null check, so errorHandle must be
					// supplied; a null handler would throw out of the callback.
					errorHandle(string.Format("Api: [GetUserByUsername] Exception {0}", e.Message));
				}
			});
			
			
		}



		/// <summary>
		/// Same lookup as GetUserByUsername, but filtered by email address. It reports the first
		/// match or null through successHandle and leaves ParseResponse out.
		/// </summary>
		public static void GetUserByEmail( string email , Action<User> successHandle, Action<string> errorHandle)
		{
			
			
			string url = "https://rest-api.accounts.example/main/v1/users?";
            url += "email=" + Uri.EscapeDataString(email);

			var request = new HTTP.Request("get", url);
			request.AddHeader ("Authorization", "bearer " + _accessToken);
			
			
			request.Send((request)=>{
				
				
				try
				{
					
					bool success = false;

                    var rtnJSON = (Hashtable)JSON.JsonDecode(request.response.Text, ref success);
					if (!success)
					{
						if (errorHandle != null)
							errorHandle("Api: [GetUserByEmail] Could not parse JSON response!");
					}
					else
					{
                        ArrayList users = (ArrayList)((Hashtable)rtnJSON["data"])["users"];

                        User user = null;
                        if (users != null && users.Count > 0)
                        {
                            Hashtable hashtable = (Hashtable)users[0];
                            if (hashtable != null)
                            {
                                user = GetUser(hashtable);
                            }

                        }


                        if (successHandle != null)
                            successHandle(user);						
						
					} 
				}
				catch (Exception e)
				{
                    // As in GetUserByUsername, errorHandle must be non-null for this catch to
                    // report anything.
                    errorHandle(string.Format("Api: [GetUserByEmail] Exception {0}", e.Message));
				}
			});
			
			
		}


		/// <summary>
		/// Links a partner account to the user who owns _accessToken by POSTing to
		/// link/{partnerId}/{partnerUserId}. Only status 204 counts as success, and its body is
		/// never read. Any other status is decoded: error_description goes to errorHandle, an
		/// undecodable body gives a parse error, and a decoded body without a description reports
		/// "unknown".
		/// </summary>
		public static void LinkPartnerUserId(string partnerId , string partnerUserId , Action successHandle, Action<string> errorHandle)
		{
			
			
			string url = "https://rest-api.accounts.example/main/v1/user/me/link";

			// Both ids are inserted into the path as given, without escaping. For example,
			// partnerId "7" and partnerUserId "abc" give a URL ending in "/user/me/link/7/abc".
			// Callers must pass values that are already valid path segments.
			url = string.Format("{0}/{1}/{2}" , url , partnerId , partnerUserId);
			
			WWWForm form = new WWWForm();
			form.AddField("Host", url);
			form.AddField("Cache-Control", "no-cache");
			form.AddField("Content-Type", "application/x-www-form-urlencoded");
			
			// The form holds only the three header-named fields; the ids travel in the path.
			var request = new HTTP.Request("post", url , form);
			request.AddHeader ("Authorization", "bearer " + _accessToken);
			
			
			request.Send((request) => {

                try
                {
                    bool success = false;

                    // Status is checked before the body, because a 204 reply has no content to
                    // decode. request.response is dereferenced directly, so a missing response
                    // throws and is reported by the catch.
                    if (request.response.status == 204)
                    {
                        if (successHandle != null)
                            successHandle();
                    }
                    else
                    {
                        // Reached for every non-204 status, including 200, so a 200 with any body
                        // ends in one of the error branches below.
                        var rtnJSON = (Hashtable)JSON.JsonDecode(request.response.Text, ref success);


                        if (!success)
                        {
                            if (errorHandle != null)
                                errorHandle("Api: [LinkPartnerUserId] Could not parse JSON response!");
                        }
                        else if (rtnJSON != null && rtnJSON.ContainsKey("error_description"))
                        {
                            string tmpMsg = rtnJSON["error_description"].ToString();
                            if (errorHandle != null)
                                errorHandle(string.Format("Api: [LinkPartnerUserId] Error {0}", tmpMsg));

                        }
                        else
                        {
                            if (errorHandle != null)
                                errorHandle(string.Format("Api: [LinkPartnerUserId] Error {0}", "unknown"));
                        }

                    }
                }
                catch (Exception e)
                {
					errorHandle(string.Format("Api: [LinkPartnerUserId] Exception {0}", e.Message));
				}
			});
			
			
		}

		/// <summary>
		/// Mirror of LinkPartnerUserId that removes the link with a DELETE to the same path. Status
		/// 204 is success; every other status is decoded and reported through errorHandle, using
		/// the server's description when there is one.
		/// </summary>
		public static void UnlinkPartnerUserId(string partnerId , string partnerUserId , Action successHandle, Action<string> errorHandle)
		{
			
			
			string url = "https://rest-api.accounts.example/main/v1/user/me/link";
			
			// Same unescaped path building as in LinkPartnerUserId, so both ids must already be
			// valid path segments.
			url = string.Format("{0}/{1}/{2}" , url , partnerId , partnerUserId);
			
			WWWForm form = new WWWForm();
			form.AddField("Host", url);
			form.AddField("Cache-Control", "no-cache");
			form.AddField("Content-Type", "application/x-www-form-urlencoded");
			
			// The form rides along on the DELETE; the ids that select the link are in the path.
			var request = new HTTP.Request("delete", url , form);
			request.AddHeader ("Authorization", "bearer " + _accessToken);
			
			
			request.Send((request) => {

                try
                {
                    bool success = false;

                    if (request.response.status == 204)
                    {
                        if (successHandle != null)
                            successHandle();
                    }
                    else
                    {
                        // Any non-204 reply is treated as a failure, whatever its body contains.
                        var rtnJSON = (Hashtable)JSON.JsonDecode(request.response.Text, ref success);


                        if (!success)
                        {
                            if (errorHandle != null)
                                errorHandle("Api: [UnlinkPartnerUserId] Could not parse JSON response!");
                        }
                        else if (rtnJSON != null && rtnJSON.ContainsKey("error_description"))
                        {
                            string tmpMsg = rtnJSON["error_description"].ToString();
                            if (errorHandle != null)
                                errorHandle(string.Format("Api: [UnlinkPartnerUserId] Error {0}", tmpMsg));

                        }
                        else
                        {
                            if (errorHandle != null)
                                errorHandle(string.Format("Api: [UnlinkPartnerUserId] Error {0}", "unknown"));
                        }

                    }
                }
                catch (Exception e)
                {
                    errorHandle(string.Format("Api: [UnlinkPartnerUserId] Exception {0}", e.Message));
                }
			});
			
			
		}


        /// <summary>
        /// Fetches the friend list of the user who owns _accessToken and converts every object in
        /// data.buddies into a User. Null entries are skipped. A missing buddies array gives an
        /// empty list, not an error. It uses the static token and does not call ParseResponse.
        /// </summary>
        public static void GetFriendList(Action<List<User>> successHandle, Action<string> errorHandle)
        {


            string url = "https://rest-api.accounts.example/main/v1/user/me/buddies";

            var request = new HTTP.Request("get", url);
            request.AddHeader("Authorization", "bearer " + _accessToken);


			
            request.Send((request) =>
            {
				try
				{
					
					bool success = false;

                    var rtnJSON = (Hashtable)JSON.JsonDecode(request.response.Text, ref success);
					if (!success)
					{
						if (errorHandle != null)
                            errorHandle("Api: [GetUserByUsername] Could not parse JSON response!");
					}
					else
					{
                        // If data is absent the Hashtable cast yields null and indexing it throws.
                        // The exception reaches the catch, which calls errorHandle without a null
                        // check.
                        ArrayList userList = (ArrayList)((Hashtable)rtnJSON["data"])["buddies"];
                        List<User> result = new List<User>();
                        // user is reassigned each pass; the list receives a new User for every
                        // entry.
                        User user = null;
                        if (userList != null)
                        {

                            for ( int i = 0 ; i < userList.Count ; i++ )
                            {
                                // An entry that is not an object makes this cast throw, which
                                // aborts the whole list rather than skipping that entry.
                                Hashtable hashtable = (Hashtable)userList[i];
                                if (hashtable != null)
                                {
                                    // Buddy entries carry their id under "id", while GetUser reads
                                    // "user_id", so the value is copied into the decoded table in
                                    // place first. For example, {id: 42, login_name: "kim"} gives
                                    // a User with userid "42" and username "kim".
                                    hashtable["user_id"] = hashtable["id"];
                                    user = GetUser(hashtable);
                                    result.Add(user);
                                }

                            }

                        }


                        if (successHandle != null)
                            successHandle(result);						
						
					} 
				}
				catch (Exception e)
				{
                    errorHandle(string.Format("Api: [GetUserByUsername] Exception {0}", e.Message));
                }
            });

        }

        /// <summary>
        /// Fetches the current user's record with partner links included and hands the raw
        /// data.user Hashtable to successHandle, without mapping it to a result type. When data is
        /// present but user is missing, the as-cast gives null and the handler receives null. When
        /// data itself is missing, indexing null throws and the catch reports it.
        /// </summary>
        public static void GetUserDetail(Action<Hashtable> successHandle, Action<string> errorHandle)
        {


            // extras=partners asks for the partners array that GetUserInfoN later filters. This
            // method passes that array through untouched inside the Hashtable.
            string url = "https://rest-api.accounts.example/main/v1/user/me?extras=partners";

            var request = new HTTP.Request("get", url);
            request.AddHeader("Authorization", "bearer " + _accessToken);



            request.Send((request) =>
            {
                try
                {

                    bool success = false;

                    var rtnJSON = (Hashtable)JSON.JsonDecode(request.response.Text, ref success);
                    if (!success)
                    {
                        if (errorHandle != null)
                            errorHandle("Api: [GetUserByUsername] Could not parse JSON response!");
                    }
                    else
                    {
                        Hashtable dataResult = (rtnJSON["data"] as Hashtable)["user"] as Hashtable;

                        if (successHandle != null)
                            successHandle(dataResult);

                    }
                }
                catch (Exception e)
                {
                    errorHandle(string.Format("Api: [GetUserDetail] Exception {0}", e.Message));
                }
            });

        }

        /// <summary>
        /// Builds a User from only user_id and login_name, converting both with ToString, so a
        /// numeric id such as 42 becomes "42". If either key is missing, the indexer returns null
        /// and ToString throws NullReferenceException, which every caller catches and reports.
        /// Callers whose data stores the id under another key, such as the buddy lists, copy it
        /// into user_id first.
        /// </summary>
        private static User GetUser(Hashtable hashtable)
        {
            User friend = new User();
            friend.userid = hashtable["user_id"].ToString();
            friend.username = hashtable["login_name"].ToString();
            return friend;
        }

		public static bool IsEmail(string text)
		{
			bool isEmail = Regex.IsMatch(text, @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z", RegexOptions.IgnoreCase);
			return isEmail;
		}


        /// <summary>
        /// Splits a decoded reply into success and failure. A reply with no error key, or whose
        /// error value prints as "false" in any case, is returned unchanged with error set to null.
        /// Anything else returns null and sets error to a NetError built from error,
        /// error_description and status, with code ErrorCode.Unknown. Callers must check error
        /// before touching the return value, and must pass a non-null ht, because ContainsKey on
        /// null throws.
        /// </summary>
        public static Hashtable ParseResponse( Hashtable ht , out NetError error )
        {
            error = null;
            if (ht.ContainsKey("error"))
            {
                string errorString = ht["error"].ToString();
                // Comparing the lowercase text lets a JSON boolean false pass. Its boxed bool
                // prints as "False", which becomes "false". A string such as "invalid_grant" does
                // not match and falls into the error path.
                if (errorString.ToLower() != "false")
                {
                    // The casts need specific stored types. status must be a boxed int, since a
                    // missing status throws NullReferenceException on unboxing and any other
                    // numeric type throws InvalidCastException. error must be a string, so a
                    // boolean true error value throws here. A missing error_description simply
                    // gives null. These exceptions propagate to the caller's catch.
                    int statusCode = (int)ht["status"];
                    string errorCode = (string)ht["error"];
                    string errorDescription = (string)ht["error_description"];

                    int status = statusCode;

                    // For example, {error: "invalid_grant", error_description: "bad password",
                    // status: 400} produces a NetError with "invalid_grant", "bad password",
                    // "Error", 400 and ErrorCode.Unknown. The link methods later swap in a more
                    // specific code based on that status.
                    error = new NetError(errorCode , errorDescription , "Error" , status , ErrorCode.Unknown);
                    return null;
                }
            }
            return ht;
        }


        /// <summary>
        /// Same client-credentials grant as Connect, but it reports through NetError callbacks and
        /// checks the reply with ParseResponse. On success it stores the token in _accessToken,
        /// which SignUpWithAccessTokenN and the older methods read, and returns the token and
        /// lifetime in a ConnectResult. expireTimeSeconds is not updated.
        /// </summary>
        public static void ConnectN(ConnectParameter param , NetResultCallback<ConnectResult> resultCallback , NetworkErrorCallback<NetError> errorCallback)
        {
            string url = "https://rest-api.accounts.example/main/v2/oauth/token";

            WWWForm form = new WWWForm();
            form.AddField("Host", url);
            form.AddField("Cache-Control", "no-cache");
            form.AddField("Content-Type", "application/x-www-form-urlencoded");
            form.AddField("grant_type", "client_credentials");
            form.AddField("client_id", CLIENT_ID);
            form.AddField("client_secret", CLIENT_SECRET);
            form.AddField("scope", "public");

            var request = new HTTP.Request("post", url, form);
            try
            {
                request.Send((request) =>
                {
                    try
                    {
                        // A missing response or text is reported as EmptyResponse before anything
                        // is decoded.
                        if (request.response == null || request.response.Text == null)
                        {
                            NetError error = new NetError("EmptyResponse", "Empty Response", "Error", 200, ErrorCode.Unknown);
                            if (errorCallback != null)
                            {
                                errorCallback(error);
                            }
                            return;
                        }

                        Debug.Log(string.Format("<color=green>status: {0}</color>" , request.response.status));

                        bool success = false;
                        Hashtable ht = (Hashtable)JSON.JsonDecode(request.response.Text, ref success);
                        if (!success || ht == null)
                        {
                            NetError error = new NetError("EmptyResponse", "Empty Response", "Error", 200, ErrorCode.Unknown);
                            if (errorCallback != null)
                            {
                                errorCallback(error);
                            }
                        }
                        else
                        {
                            NetError errorTmp = null;
                            // A reply with a non-false error flag stops here, and the callback
                            // returns before any token field is read.
                            ht = ParseResponse(ht, out errorTmp);
                            if (errorTmp != null)
                            {
                                if (errorCallback != null)
                                {
                                    errorCallback(errorTmp);
                                }
                                return;
                            }

                            // The plain string casts give null for missing keys instead of
                            // throwing. expires_in is an unboxing cast, so it needs a boxed int: a
                            // missing value or one stored as another number type throws, and the
                            // catch below reports it.
                            string accessToken = (string)ht["access_token"];
                            string tokenType = (string)ht["token_type"];
                            int expiresIn = (int)ht["expires_in"];

                            // Only the access token is shared; tokenType is read, but
                            // ConnectResult holds only the token and its lifetime.
                            _accessToken = accessToken;

                            ConnectResult result = new ConnectResult();
                            result.accessToken = accessToken;
                            result.expiresIn = expiresIn;

                            if (resultCallback != null)
                            {
                                resultCallback(result);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        if (errorCallback != null)
                        {
                            // The error is built with placeholder text, and then the code, message
                            // and detail are assigned from the exception before the callback runs.
                            NetError error = new NetError("Unknown", "Error", "Error", 200, ErrorCode.Unknown);
                            error.code = ErrorCode.Unknown;
                            error.message = e.Message;
                            error.detail = e.StackTrace;
                            errorCallback(error);
                        }
                    }
                });
            }
            catch (Exception e)
            {
                if (errorCallback != null)
                {
                    // Failures from starting the request get the same NetError shape as failures
                    // inside the callback.
                    NetError error = new NetError("Unknown", "Error", "Error", 200, ErrorCode.Unknown);
                    error.code = ErrorCode.Unknown;
                    error.message = e.Message;
                    error.detail = e.StackTrace;
                    errorCallback(error);
                }
            }
        }

        /// <summary>
        /// Password-grant sign-in that returns every token field in a LoginResult without writing
        /// any static field. A caller using the N methods must keep result.accessToken and pass it
        /// in later parameter objects. SignUpWithAccessTokenN and the older methods keep using
        /// whatever _accessToken already holds.
        /// </summary>
        public static void LoginN( LoginParameter param , NetResultCallback<LoginResult> resultCallback , NetworkErrorCallback<NetError> errorCallback )
        {
            string url = "https://rest-api.accounts.example/main/v2/oauth/token";

            WWWForm form = new WWWForm();
            form.AddField("Host", url);
            form.AddField("Cache-Control", "no-cache");
            form.AddField("Content-Type", "application/x-www-form-urlencoded");
            form.AddField("grant_type", "password");
            form.AddField("client_id", CLIENT_ID);
            form.AddField("client_secret", CLIENT_SECRET);
            form.AddField("username", param.username);
            form.AddField("password", param.password);

            // Fields come from param, so a null param throws while the form is built, before this
            // line. Because that happens outside the try below, the exception reaches the caller
            // rather than errorCallback.
            var request = new HTTP.Request("post" , url , form);
            try
            {
                request.Send((request) => {
                    try
                    {

                        if (request.response == null || request.response.Text == null)
                        {
                            NetError error = new NetError("EmptyResponse", "Empty Response", "Error" , 200 , ErrorCode.Unknown);
                            if( errorCallback != null ) {
                                errorCallback(error);
                            }
                            return;
                        }

                        Debug.Log(string.Format("<color=green>status: {0}</color>", request.response.status));

                        bool success = false;
                        Hashtable ht = (Hashtable)JSON.JsonDecode(request.response.Text, ref success);
                        if (!success || ht == null)
                        {
                            NetError error = new NetError("EmptyResponse", "Empty Response", "Error" , 200 , ErrorCode.Unknown);
                            if( errorCallback != null ) {
                                errorCallback(error);
                            }
                        }
                        else
                        {

                            NetError errorTmp = null;
                            // Failed logins that the server flags through the error key end here
                            // with the server's error code and description.
                            ht = ParseResponse( ht , out errorTmp);
                            if( errorTmp != null ) {
                                if( errorCallback != null ) {
                                    errorCallback(errorTmp);
                                }
                                return;
                            }

                            string accessToken = (string)ht["access_token"];
                            // expires_in must be a boxed int for this unboxing cast. The string
                            // fields that follow give null when absent.
                            int expiresIn = (int)ht["expires_in"];
                            string tokenType = (string)ht["token_type"];
                            string scope = (string)ht["scope"];
                            string refreshToken = (string)ht["refresh_token"];

                            LoginResult result = new LoginResult();
                            result.accessToken = accessToken;
                            result.expiresIn = expiresIn;
                            result.tokenType = tokenType;
                            result.scope = scope;
                            // The refresh token is returned only to the caller; the static
                            // refreshToken property keeps its old value.
                            result.refreshToken = refreshToken;

                            if( resultCallback != null ) {
                                resultCallback(result);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        if (errorCallback != null) {                            
                            NetError error = new NetError("Unknown" , e.Message , e.StackTrace , 200 , ErrorCode.Unknown);
                            errorCallback(error);
                        }
                    }
                });
            }
            catch (Exception e) 
            {
                if (errorCallback != null) {
                    string errorMessage = e.Message;
                    NetError error = new NetError("Unknown" , errorMessage , e.StackTrace , 200 , ErrorCode.Unknown);
                    errorCallback(error);
                }
            }
        }


        /// <summary>
        /// Exchanges param.refreshToken for new tokens with the refresh_token grant and returns
        /// them in a RefreshAccessTokenResult. Like LoginN it writes no static field, so the caller
        /// must store the new access and refresh tokens itself. The result carries only
        /// accessToken, expiresIn and refreshToken.
        /// </summary>
        public static void RefreshAccessTokenN( RefreshAccessTokenParameter param , NetResultCallback<RefreshAccessTokenResult> resultCallback , NetworkErrorCallback<NetError> errorCallback)
        {
            string url = "https://rest-api.accounts.example/main/v2/oauth/token";

            WWWForm form = new WWWForm();
            form.AddField("Host", url);
            form.AddField("Cache-Control", "no-cache");
            form.AddField("Content-Type", "application/x-www-form-urlencoded");
            form.AddField("grant_type", "refresh_token");
            // param is dereferenced while the form is built, outside any try, so a null param
            // throws to the caller.
            form.AddField("refresh_token", param.refreshToken);
            form.AddField("client_id", CLIENT_ID);
            form.AddField("client_secret", CLIENT_SECRET);

            Debugger.Log(string.Format("<color=green>CLIENT_ID: {0} </color>", CLIENT_ID));

            var request = new HTTP.Request("post", url, form);
            try
            {
                request.Send((request) => {

                    try
                    {

                        if (request.response == null || request.response.Text == null)
                        {
                            NetError error = new NetError("EmptyResponse", "Empty Response", "Error", 200, ErrorCode.Unknown);
                            if (errorCallback != null)
                            {
                                errorCallback(error);
                            }
                            return;
                        }

                        Debug.Log(string.Format("<color=green>status: {0}</color>", request.response.status));

                        bool success = false;
                        Hashtable ht = (Hashtable)JSON.JsonDecode(request.response.Text, ref success);
                        if (!success || ht == null)
                        {
                            NetError error = new NetError("EmptyResponse", "Empty Response", "Error", 200, ErrorCode.Unknown);
                            if (errorCallback != null)
                            {
                                errorCallback(error);
                            }
                        }
                        else
                        {

                            NetError errorTmp = null;
                            // An expired or revoked refresh token that the server flags through
                            // the error key is reported here, before any field is read.
                            ht = ParseResponse(ht, out errorTmp);
                            if (errorTmp != null )
                            {
                                if (errorCallback != null)
                                {
                                    errorCallback(errorTmp);
                                }
                                return;
                            }

                            string accessToken = (string)ht["access_token"];
                            // As in LoginN, expires_in must be stored as an int, and a missing
                            // value throws into the catch below.
                            int expiresIn = (int)ht["expires_in"];
                            string tokenType = (string)ht["token_type"];
                            string scope = (string)ht["scope"];
                            string refreshToken = (string)ht["refresh_token"];

                            


                            RefreshAccessTokenResult result = new RefreshAccessTokenResult();
                            result.accessToken = accessToken;
                            result.expiresIn = expiresIn;

                            result.refreshToken = refreshToken;

                            if (resultCallback != null)
                            {
                                resultCallback(result);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        if (errorCallback != null)
                        {
                            string errorMessage = e.Message;
                            NetError error = new NetError("Unknown", errorMessage, e.StackTrace, 200, ErrorCode.Unknown);
                            errorCallback(error);
                        }
                    }
                });
            }
            catch (Exception e)
            {
                if (errorCallback != null)
                {
                    string errorMessage = e.Message;
                    NetError error = new NetError("Unknown", errorMessage, e.StackTrace, 200, ErrorCode.Unknown);
                    errorCallback(error);
                }
            }
        }


        /// <summary>
        /// Looks up a user by login name with the caller's own access token. It returns the first
        /// match in GetUserByUserNameResult.user, or null when the users array is missing or empty.
        /// Unlike GetUserByUsername, it passes the reply through ParseResponse, so a server error
        /// arrives as a NetError instead of an exception message.
        /// </summary>
        public static void GetUserByUsernameN( GetUserByUserNameParameter param , NetResultCallback<GetUserByUserNameResult> resultCallback , NetworkErrorCallback<NetError> errorCallback )
        {

            string url = "https://rest-api.accounts.example/main/v1/users?";
            // The name is percent-encoded exactly as in GetUserByUsername.
            url += "login=" + Uri.EscapeDataString(param.userName);

            var request = new HTTP.Request("get", url);
            request.AddHeader("Authorization", "bearer " + param.accessToken );

            try
            {
                request.Send((request) => {

                    try
                    {
                        if (request.response == null || request.response.Text == null)
                        {
                            NetError error = new NetError("EmptyResponse", "Empty Response", "Error", 200, ErrorCode.Unknown);
                            if (errorCallback != null)
                            {
                                errorCallback(error);
                            }
                            return;
                        }

                        Debug.Log(string.Format("<color=green>status: {0}</color>", request.response.status));

                        bool success = false;
                        Hashtable ht = (Hashtable)JSON.JsonDecode(request.response.Text, ref success);
                        if (!success || ht == null)
                        {
                            NetError error = new NetError("EmptyResponse", "Empty Response", "Error", 200, ErrorCode.Unknown);
                            if (errorCallback != null)
                            {
                                errorCallback(error);
                            }
                        }
                        else
                        {

                            NetError errorTmp = null;
                            ht = ParseResponse(ht, out errorTmp);
                            if (errorTmp != null)
                            {
                                if (errorCallback != null)
                                {
                                    errorCallback(errorTmp);
                                }
                                return;
                            }

                            // A missing data object makes the Hashtable cast give null, and
                            // indexing it throws into the catch below.
                            ArrayList users = (ArrayList)((Hashtable)ht["data"])["users"];

                            User user = null;
                            // An empty array is a successful lookup with a null user.
                            if (users != null && users.Count > 0)
                            {
                                Hashtable hashtable = (Hashtable)users[0];
                                if (hashtable != null)
                                {
                                    user = GetUser(hashtable);
                                }

                            }


                            GetUserByUserNameResult result = new GetUserByUserNameResult();
                            result.user = user;
                            if (resultCallback != null)
                            {
                                resultCallback(result);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        if (errorCallback != null) {                            
                            NetError error = new NetError("Unknown" , e.Message , e.StackTrace , 200 , ErrorCode.Unknown);
                            errorCallback(error);
                        }
                    }
                });

            } 
            catch( Exception e) {
                if (errorCallback != null) {
                    string errorMessage = e.Message;
                    NetError error = new NetError("Unknown" , errorMessage , e.StackTrace , 200 , ErrorCode.Unknown);
                    errorCallback(error);
                }
            }
        }

        /// <summary>
        /// Email counterpart of GetUserByUsernameN. It uses param.accessToken and param.email and
        /// returns the first matching user, or null, in GetUserByUserEmailResult.
        /// </summary>
        public static void GetUserByUserEmailN(GetUserByUserEmailParameter param , NetResultCallback<GetUserByUserEmailResult> resultCallback , NetworkErrorCallback<NetError> errorCallback)
        {
            string url = "https://rest-api.accounts.example/main/v1/users?";
            // The address is percent-encoded so characters such as + and @ reach the server as
            // written.
            url += "email=" + Uri.EscapeDataString(param.email);

            var request = new HTTP.Request("get", url);
            request.AddHeader("Authorization", "bearer " + param.accessToken );

            try
            {
                request.Send((request) => {

                    try
                    {
                        if (request.response == null || request.response.Text == null)
                        {
                            NetError error = new NetError("EmptyResponse", "Empty Response", "Error" , 200 , ErrorCode.Unknown);
                            if (errorCallback != null)
                            {
                                errorCallback(error);
                            }
                            return;
                        }

                        Debug.Log(string.Format("<color=green>status: {0}</color>", request.response.status));

                        bool success = false;
                        Hashtable ht = (Hashtable)JSON.JsonDecode(request.response.Text, ref success);
                        if (!success || ht == null)
                        {
                            NetError error = new NetError("EmptyResponse", "Empty Response", "Error" , 200 , ErrorCode.Unknown);
                            if( errorCallback != null )
                            {
                                errorCallback(error);
                            }
                        }
                        else
                        {

                            NetError errorTmp = null;
                            ht = ParseResponse(ht, out errorTmp);
                            if (errorTmp != null)
                            {
                                if (errorCallback != null)
                                {
                                    errorCallback(errorTmp);
                                }
                                return;
                            }

                            ArrayList users = (ArrayList)((Hashtable)ht["data"])["users"];

                            User user = null;
                            if (users != null && users.Count > 0)
                            {
                                Hashtable hashtable = (Hashtable)users[0];
                                if (hashtable != null)
                                {
                                    user = GetUser(hashtable);
                                }

                            }


                            GetUserByUserEmailResult result = new GetUserByUserEmailResult();
                            result.user = user;
                            if (resultCallback != null)
                            {
                                resultCallback(result);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        if (errorCallback != null) {                            
                            NetError error = new NetError("Unknown" , e.Message , e.StackTrace , 200 , ErrorCode.Unknown);
                            errorCallback(error);
                        }
                    }
                });

            } 
            catch( Exception e) {
                if (errorCallback != null) {
                    string errorMessage = e.Message;
                    NetError error = new NetError("Unknown" , errorMessage , e.StackTrace , 200 , ErrorCode.Unknown);
                    errorCallback(error);
                }
            }
        }

        /// <summary>
        /// Links a partner account to the token owner, like LinkPartnerUserId, but with the
        /// caller's token and NetError reporting. Status 204 is success without decoding. Other
        /// statuses are decoded, and a server error has its code narrowed from the status: 400
        /// becomes WelviNorInvalidValue, 409 becomes WelviNorPartnerLinkConflict, and anything else
        /// stays ErrorCode.Unknown. A decoded reply without a non-false error flag is also treated
        /// as success.
        /// </summary>
        public static void LinkPartnerUserIdN(LinkPartnerUserIdParameter param , NetResultCallback<LinkPartnerUserIdResult> resultCallback , NetworkErrorCallback<NetError> errorCallback)
        {
            string url = "https://rest-api.accounts.example/main/v1/user/me/link";

            // Both ids go into the path unescaped, as in LinkPartnerUserId.
            url = string.Format("{0}/{1}/{2}" , url , param.partnerId , param.partnerUserId);

            WWWForm form = new WWWForm();
            form.AddField("Host", url);
            form.AddField("Cache-Control", "no-cache");
            form.AddField("Content-Type", "application/x-www-form-urlencoded");

            var request = new HTTP.Request("post", url , form);
            request.AddHeader("Authorization", "bearer " + param.accessToken );

            try
            {
                request.Send((request) => {

                    try
                    {
                        // This check runs before the 204 test, so a 204 reaches the success branch
                        // only if the HTTP layer supplies non-null response text.
                        if (request.response == null || request.response.Text == null)
                        {
                            NetError error = new NetError("EmptyResponse", "Empty Response", "Error" , 200 , ErrorCode.Unknown);
                            if( errorCallback != null ) {
                                errorCallback(error);
                            }
                            return;
                        }

                        Debug.Log(string.Format("<color=green>status: {0}</color>", request.response.status));

                        // 204 means the link was made; no result data is needed, so an empty
                        // LinkPartnerUserIdResult is returned.
                        if (request.response.status == 204)
                        {
                            LinkPartnerUserIdResult result = new LinkPartnerUserIdResult();
                            if (resultCallback != null)
                            {
                                resultCallback(result);
                            }
                            return;
                        }

                        bool success = false;
                        Hashtable ht = (Hashtable)JSON.JsonDecode(request.response.Text, ref success);
                        if (!success || ht == null)
                        {
                            NetError error = new NetError("EmptyResponse", "Empty Response", "Error" , 200 , ErrorCode.Unknown);
                            if (errorCallback != null)
                            {
                                errorCallback(error);
                            }
                        }
                        else
                        {

                            NetError errorTmp = null;
                            ht = ParseResponse(ht, out errorTmp);
                            if (errorTmp != null)
                            {

                                // ParseResponse fills the status from the reply's status field, so
                                // this mapping follows that field rather than the HTTP status
                                // line. For example, {error: "conflict", status: 409} is reported
                                // with code WelviNorPartnerLinkConflict.
                                if (errorTmp.status == 400)
                                {
                                    errorTmp.code = ErrorCode.WelviNorInvalidValue;
                                }
                                else if (errorTmp.status == 409)
                                {
                                    errorTmp.code = ErrorCode.WelviNorPartnerLinkConflict;
                                }


                                if (errorCallback != null)
                                {
                                    errorCallback(errorTmp);
                                }
                                return;
                            }




                            // A non-204 reply without an error flag still counts as a successful
                            // link.
                            LinkPartnerUserIdResult result = new LinkPartnerUserIdResult();
                            if (resultCallback != null)
                            {
                                resultCallback(result);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        if (errorCallback != null) {                            
                            NetError error = new NetError("Unknown" , e.Message , e.StackTrace , 200 , ErrorCode.Unknown);
                            errorCallback(error);
                        }
                    }
                });

            } 
            catch( Exception e) {
                if (errorCallback != null) {
                    string errorMessage = e.Message;
                    NetError error = new NetError("Unknown" , errorMessage , e.StackTrace , 200 , ErrorCode.Unknown);
                    errorCallback(error);
                }
            }
        }

        /// <summary>
        /// Removes a partner link with a DELETE and the caller's token, mirroring
        /// LinkPartnerUserIdN. 204 is success. A server error with status 400 becomes
        /// WelviNorInvalidValue, 404 becomes WelviNorNotFound, and any other status keeps
        /// ErrorCode.Unknown.
        /// </summary>
        public static void UnlinkPartnerUserIdN(UnlinkPartnerUserIdParameter param , NetResultCallback<UnlinkPartnerUserIdResult> resultCallback , NetworkErrorCallback<NetError> errorCallback)
        {
            string url = "https://rest-api.accounts.example/main/v1/user/me/link";

            url = string.Format("{0}/{1}/{2}" , url , param.partnerId , param.partnerUserId);

            WWWForm form = new WWWForm();
            form.AddField("Host", url);
            form.AddField("Cache-Control", "no-cache");
            form.AddField("Content-Type", "application/x-www-form-urlencoded");

            // The ids are in the path and inserted unescaped; the form holds only the header-named
            // fields.
            var request = new HTTP.Request("delete", url , form);
            request.AddHeader("Authorization", "bearer " + param.accessToken );

            try
            {
                request.Send((request) => {

                    try
                    {
                        if (request.response == null || request.response.Text == null)
                        {
                            NetError error = new NetError("EmptyResponse", "Empty Response", "Error", 200, ErrorCode.Unknown);
                            if (errorCallback != null)
                            {
                                errorCallback(error);
                            }
                            return;
                        }

                        Debug.Log(string.Format("<color=green>status: {0}</color>", request.response.status));

                        // As in LinkPartnerUserIdN, a 204 is accepted only after the response text
                        // has passed the empty check above.
                        if (request.response.status == 204)
                        {
                            UnlinkPartnerUserIdResult result = new UnlinkPartnerUserIdResult();
                            if (resultCallback != null)
                            {
                                resultCallback(result);
                            }
                            return;
                        }

                        bool success = false;
                        Hashtable ht = (Hashtable)JSON.JsonDecode(request.response.Text, ref success);
                        if (!success || ht == null)
                        {
                            NetError error = new NetError("EmptyResponse", "Empty Response", "Error", 200, ErrorCode.Unknown);
                            if (errorCallback != null)
                            {
                                errorCallback(error);
                            }
                        }
                        else
                        {

                            NetError errorTmp = null;
                            ht = ParseResponse(ht, out errorTmp);
                            if (errorTmp != null)
                            {

                                // For example, a reply carrying status 404 reaches errorCallback
                                // with code WelviNorNotFound, which lets callers tell an absent
                                // link apart from a malformed request.
                                if (errorTmp.status == 400)
                                {
                                    errorTmp.code = ErrorCode.WelviNorInvalidValue;
                                }
                                else if (errorTmp.status == 404)
                                {
                                    errorTmp.code = ErrorCode.WelviNorNotFound;
                                }

                                if (errorCallback != null)
                                {
                                    errorCallback(errorTmp);
                                }
                                return;
                            }

                            // A decoded reply with no error flag is treated as a successful
                            // unlink.
                            UnlinkPartnerUserIdResult result = new UnlinkPartnerUserIdResult();
                            if (resultCallback != null)
                            {
                                resultCallback(result);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        if (errorCallback != null) {                            
                            NetError error = new NetError("Unknown" , e.Message , e.StackTrace , 200 , ErrorCode.Unknown);
                            errorCallback(error);
                        }
                    }
                });

            } 
            catch( Exception e) {
                if (errorCallback != null) {
                    string errorMessage = e.Message;
                    NetError error = new NetError("Unknown" , errorMessage , e.StackTrace , 200 , ErrorCode.Unknown);
                    errorCallback(error);
                }
            }
        }

        /// <summary>
        /// Fetches the friend list with the caller's token and returns it in
        /// GetFriendsResult.friends. friends is always a list, empty when buddies is missing.
        /// Entries are converted the same way as in GetFriendList, including copying id into
        /// user_id, but server errors go through ParseResponse first.
        /// </summary>
        public static void GetFriendsN(GetFriendsParameter param , NetResultCallback<GetFriendsResult> resultCallback , NetworkErrorCallback<NetError> errorCallback)
        {
            string url = "https://rest-api.accounts.example/main/v1/user/me/buddies";

            var request = new HTTP.Request("get", url);
            request.AddHeader("Authorization", "bearer " + param.accessToken );

            try
            {
                request.Send((request) =>
                {
                    try
                    {
                        if (request.response == null || request.response.Text == null)
                        {
                            NetError error = new NetError("EmptyResponse", "Empty Response", "Error", 200, ErrorCode.Unknown);
                            if (errorCallback != null)
                            {
                                errorCallback(error);
                            }
                            return;
                        }

                        Debug.Log(string.Format("<color=green>status: {0}</color>", request.response.status));

                        bool success = false;
                        Hashtable ht = (Hashtable)JSON.JsonDecode(request.response.Text, ref success);
                        if (!success || ht == null)
                        {
                            NetError error = new NetError("EmptyResponse", "Empty Response", "Error", 200, ErrorCode.Unknown);
                            if (errorCallback != null)
                            {
                                errorCallback(error);
                            }
                        }
                        else
                        {

                            NetError errorTmp = null;
                            ht = ParseResponse(ht, out errorTmp);
                            if (errorTmp != null) {
                                if( errorCallback != null) {
                                    errorCallback(errorTmp);
                                }
                                return;
                            }

							GetFriendsResult result = new GetFriendsResult();
							// The list is created before the array is read, so a reply without
							// buddies still hands the callback an empty, non-null list.
							result.friends = new List<User>();

							// A missing data object throws here and is reported as an Unknown
							// NetError.
							ArrayList userList = (ArrayList)((Hashtable)ht["data"])["buddies"];
							User user = null;

							if (userList != null)
							{
								for (int i = 0; i < userList.Count; i++)
								{
									Hashtable hashtable = (Hashtable)userList[i];
									if (hashtable != null)
									{
										// Buddy objects keep their id under "id"; GetUser reads
										// "user_id", so the value is copied across first. For
										// example, {id: 7, login_name: "ray"} becomes userid "7".
										hashtable["user_id"] = hashtable["id"];
										user = GetUser(hashtable);
										result.friends.Add(user);
									}
								}
							}

							if (resultCallback != null)
							{
								resultCallback(result);
							}
						}
						
                    }
                    catch (Exception e)
                    {
                        if (errorCallback != null)
                        {
                            NetError error = new NetError("Unknown", e.Message, e.StackTrace, 200, ErrorCode.Unknown);
                            errorCallback(error);
                        }
                    }
                });

            }
            catch (Exception e)
            {
                if (errorCallback != null)
                {
                    string errorMessage = e.Message;
                    NetError error = new NetError("Unknown", errorMessage, e.StackTrace, 200, ErrorCode.Unknown);
                    errorCallback(error);
                }
            }
        }

        /// <summary>
        /// Fetches the token owner's profile with partner links and maps it field by field into
        /// GetUserInfoResult. Only partner entries whose partner_id prints as "19" are collected,
        /// as partner_user_id strings in partnerIds. Server errors come through ParseResponse;
        /// missing or mistyped fields surface as exceptions and become Unknown NetErrors.
        /// </summary>
        public static void GetUserInfoN(GetUserInfoParameter param , NetResultCallback<GetUserInfoResult> resultCallback , NetworkErrorCallback<NetError> errorCallback)
        {
            string url = "https://rest-api.accounts.example/main/v1/user/me?extras=partners";

            var request = new HTTP.Request("get", url);
            request.AddHeader("Authorization", "bearer " + param.accessToken);

            try
            {
                request.Send((request) =>
                {
                    try
                    {
                        if (request.response == null || request.response.Text == null)
                        {
                            NetError error = new NetError("EmptyResponse", "Empty Response", "Error", 200, ErrorCode.Unknown);
                            if (errorCallback != null)
                            {
                                errorCallback(error);
                            }
                            return;
                        }

                        Debug.Log(string.Format("<color=green>status: {0}</color>", request.response.status));

                        bool success = false;
                        Hashtable ht = (Hashtable)JSON.JsonDecode(request.response.Text, ref success);
                        if (!success || ht == null)
                        {
                            NetError error = new NetError("EmptyResponse", "Empty Response", "Error", 200, ErrorCode.Unknown);
                            if (errorCallback != null)
                            {
                                errorCallback(error);
                            }
                        }
                        else
                        {

                            NetError errorTmp = null;
                            ht = ParseResponse(ht, out errorTmp);
                            if (errorTmp != null)
                            {
                                if( errorCallback != null)
                                {
                                    errorCallback(errorTmp);
                                }
                                return;
                            }


                            // When data is missing, indexing null throws. When user is missing,
                            // dataResult is null and the first field read below throws. Either way
                            // the catch reports an Unknown NetError.
                            Hashtable dataResult = (ht["data"] as Hashtable)["user"] as Hashtable;


                            GetUserInfoResult result = new GetUserInfoResult();
                            // The int and bool fields use unboxing casts. Each throws if the key
                            // is missing or the decoder stored a different type, so every one of
                            // them must be present with exactly that type. The string casts only
                            // need a string or null; a missing key gives null.
                            result.userId = (int)dataResult["user_id"];
                            result.userName = (string)dataResult["login_name"];
                            result.country = (string)dataResult["country"];
                            result.emailValid = (bool)dataResult["email_valid"];
                            result.language = (string)dataResult["language"];
                            result.timeZone = (string)dataResult["time_zone"];
                            result.postedMsgCount = (int)dataResult["posted_msg_count"];
                            result.lastPostId = (int)dataResult["last_post_id"];
                            result.avatar = (string)dataResult["avatar"];
                            // join_date_ts is kept as a string, with no conversion to a number or
                            // a date.
                            result.joinDateTS = (string)dataResult["join_date_ts"];
                            result.joinDate = (string)dataResult["join_date"];
                            result.joinDateUTC = (string)dataResult["join_date_utc"];



                            // partnerIds is always set, so callers receive an empty list when no
                            // partners match.
                            result.partnerIds = new List<string>();
                            if (dataResult != null && dataResult.ContainsKey("partners"))
                            {
                                // The as-casts skip rather than throw. A partners value that is
                                // not an array leaves the list empty, and a non-object element is
                                // skipped by the continue below.
                                ArrayList partners = dataResult["partners"] as ArrayList;
                                if (partners != null)
                                {
                                    for (int i = 0; i < partners.Count; ++i)
                                    {
                                        Hashtable ptHashtable = partners[i] as Hashtable;
                                        if (ptHashtable == null) continue;
                                        if (ptHashtable.ContainsKey("partner_id") && ptHashtable.ContainsKey("partner_user_id"))
                                        {
                                            // partner_id is compared as text, so a number 19 and a
                                            // string "19" both match. For example, partners
                                            // [{partner_id: 19, partner_user_id: "abc"},
                                            // {partner_id: 3, partner_user_id: "x"}] yields
                                            // partnerIds ["abc"].
                                            if (ptHashtable["partner_id"].ToString() == "19")
                                            {
                                                string pUserId = ptHashtable["partner_user_id"].ToString();
                                                result.partnerIds.Add(pUserId);
                                            }

                                        }
                                    }
                                }

                            }

                            if (resultCallback != null)
                            {
                                resultCallback(result);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        if (errorCallback != null)
                        {
                            NetError error = new NetError("Unknown", e.Message, e.StackTrace, 200, ErrorCode.Unknown);
                            errorCallback(error);
                        }
                    }
                });

            }
            catch (Exception e)
            {
                if (errorCallback != null)
                {
                    string errorMessage = e.Message;
                    NetError error = new NetError("Unknown", errorMessage, e.StackTrace, 200, ErrorCode.Unknown);
                    errorCallback(error);
                }
            }
        }

        /// <summary>
        /// Looks up the user linked to a given partner account. It returns the first match, or null
        /// when no user matches, in GetUserByParterUserIdResult.user, using the caller's token and
        /// ParseResponse.
        /// </summary>
        public static void GetUserByParterUserIdN( GetUserByParterUserIdParameter param , NetResultCallback<GetUserByParterUserIdResult> resultCallback , NetworkErrorCallback<NetError> errorCallback)
        {
            // Both ids are put straight into the query string with string.Format, without
            // Uri.EscapeDataString, so they must not contain characters such as & or spaces.
            string url = string.Format("https://rest-api.accounts.example/main/v1/users?partner={0}&partner_user={1}" , param.partnerId , param.partnerUserId );

            var request = new HTTP.Request("get", url);
            request.AddHeader("Authorization", "bearer " + param.accessToken);

            try
            {
                request.Send((request) =>
                {
                    try
                    {
                        if (request.response == null || request.response.Text == null)
                        {
                            NetError error = new NetError("EmptyResponse", "Empty Response", "Error", 200, ErrorCode.Unknown);
                            if (errorCallback != null)
                            {
                                errorCallback(error);
                            }
                            return;
                        }

                        Debug.Log(string.Format("<color=green>status: {0}</color>", request.response.status));

                        bool success = false;
                        Hashtable ht = (Hashtable)JSON.JsonDecode(request.response.Text, ref success);
                        if (!success || ht == null)
                        {
                            NetError error = new NetError("EmptyResponse", "Empty Response", "Error", 200, ErrorCode.Unknown);
                            if (errorCallback != null)
                            {
                                errorCallback(error);
                            }
                        }
                        else
                        {

                            NetError errorTmp = null;
                            ht = ParseResponse(ht, out errorTmp);
                            if (errorTmp != null)
                            {
                                if (errorCallback != null)
                                {
                                    errorCallback(errorTmp);
                                }
                                return;
                            }

                            // The users array is read the same way as in the name and email
                            // lookups. A missing data object throws, and a missing or empty array
                            // gives a null user.
                            ArrayList users = (ArrayList)((Hashtable)ht["data"])["users"];

                            User user = null;
                            if (users != null && users.Count > 0)
                            {
                                Hashtable hashtable = (Hashtable)users[0];
                                if (hashtable != null)
                                {
                                    user = GetUser(hashtable);
                                }

                            }


                            GetUserByParterUserIdResult result = new GetUserByParterUserIdResult();
                            result.user = user;
                            if (resultCallback != null)
                            {
                                resultCallback(result);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        if (errorCallback != null)
                        {
                            NetError error = new NetError("Unknown", e.Message, e.StackTrace, 200, ErrorCode.Unknown);
                            errorCallback(error);
                        }
                    }
                });

            }
            catch (Exception e)
            {
                if (errorCallback != null)
                {
                    string errorMessage = e.Message;
                    NetError error = new NetError("Unknown", errorMessage, e.StackTrace, 200, ErrorCode.Unknown);
                    errorCallback(error);
                }
            }
        }

        /// <summary>
        /// Fetches another user's profile by numeric or text id and maps it into the same
        /// GetUserInfoResult as GetUserInfoN, with the same field casts and the same filter on
        /// partner_id "19". The id is inserted into the path unescaped.
        /// </summary>
        public static void GetUserInfoByUserIdN(GetUserInfoByUserIdParameter param , NetResultCallback<GetUserInfoResult> resultCallback , NetworkErrorCallback<NetError> errorCallback)
        {
            string url = string.Format("https://rest-api.accounts.example/main/v1/user/{0}" , param.userId );

            var request = new HTTP.Request("get", url);
            request.AddHeader("Authorization", "bearer " + param.accessToken);

            try
            {
                request.Send((request) =>
                {
                    try
                    {
                        if (request.response == null || request.response.Text == null)
                        {
                            NetError error = new NetError("EmptyResponse", "Empty Response", "Error", 200, ErrorCode.Unknown);
                            if (errorCallback != null)
                            {
                                errorCallback(error);
                            }
                            return;
                        }

                        Debug.Log(string.Format("<color=green>status: {0}</color>", request.response.status));

                        bool success = false;
                        Hashtable ht = (Hashtable)JSON.JsonDecode(request.response.Text, ref success);
                        if (!success || ht == null)
                        {
                            NetError error = new NetError("EmptyResponse", "Empty Response", "Error", 200, ErrorCode.Unknown);
                            if (errorCallback != null)
                            {
                                errorCallback(error);
                            }
                        }
                        else
                        {

                            NetError errorTmp = null;
                            ht = ParseResponse(ht, out errorTmp);
                            if (errorTmp != null)
                            {
                                if (errorCallback != null)
                                {
                                    errorCallback(errorTmp);
                                }
                                return;
                            }


                            // The same null rules apply as in GetUserInfoN. A missing data object
                            // throws while indexing, and a missing user gives a null dataResult
                            // that fails on the first field read.
                            Hashtable dataResult = (ht["data"] as Hashtable)["user"] as Hashtable;


                            GetUserInfoResult result = new GetUserInfoResult();
                            // Each int or bool field must be stored with exactly that type and
                            // must be present, or the unboxing throws and the caller receives an
                            // Unknown NetError.
                            result.userId = (int)dataResult["user_id"];
                            result.userName = (string)dataResult["login_name"];
                            result.country = (string)dataResult["country"];
                            result.emailValid = (bool)dataResult["email_valid"];
                            result.language = (string)dataResult["language"];
                            result.timeZone = (string)dataResult["time_zone"];
                            result.postedMsgCount = (int)dataResult["posted_msg_count"];
                            result.lastPostId = (int)dataResult["last_post_id"];
                            result.avatar = (string)dataResult["avatar"];
                            result.joinDateTS = (string)dataResult["join_date_ts"];
                            result.joinDate = (string)dataResult["join_date"];
                            result.joinDateUTC = (string)dataResult["join_date_utc"];



                            // Starts empty, so a profile without partner entries, or without any
                            // entry with partner_id "19", returns an empty list rather than null.
                            result.partnerIds = new List<string>();
                            if (dataResult != null && dataResult.ContainsKey("partners"))
                            {
                                ArrayList partners = dataResult["partners"] as ArrayList;
                                if (partners != null)
                                {
                                    for (int i = 0; i < partners.Count; ++i)
                                    {
                                        Hashtable ptHashtable = partners[i] as Hashtable;
                                        if (ptHashtable == null) continue;
                                        if (ptHashtable.ContainsKey("partner_id") && ptHashtable.ContainsKey("partner_user_id"))
                                        {
                                            // Matching is on the printed value, so both a numeric
                                            // 19 and the string "19" are accepted, and every
                                            // matching entry's partner_user_id is appended in
                                            // array order.
                                            if (ptHashtable["partner_id"].ToString() == "19")
                                            {
                                                string pUserId = ptHashtable["partner_user_id"].ToString();
                                                result.partnerIds.Add(pUserId);
                                            }

                                        }
                                    }
                                }

                            }

                            if (resultCallback != null)
                            {
                                resultCallback(result);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        if (errorCallback != null)
                        {
                            NetError error = new NetError("Unknown", e.Message, e.StackTrace, 200, ErrorCode.Unknown);
                            errorCallback(error);
                        }
                    }
                });

            }
            catch (Exception e)
            {
                if (errorCallback != null)
                {
                    string errorMessage = e.Message;
                    NetError error = new NetError("Unknown", errorMessage, e.StackTrace, 200, ErrorCode.Unknown);
                    errorCallback(error);
                }
            }
        }
		
	}
	
}
