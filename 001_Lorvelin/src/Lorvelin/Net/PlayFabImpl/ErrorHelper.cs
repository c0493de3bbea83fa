/*
 * Converts PlayFab responses into the game's NetError and JSON payload types. ParseCustomResponse
 * unpacks a cloud-script reply and returns the JSON under Result.data only when Result.code is 200
 * and Result.status is "ok" in any letter case. In every other case it returns null and sets the
 * out error. ConvertError and GetErrorCode handle transport-level PlayFabError values: they fold
 * five connection and throttling codes into NetworkError and cast every other code straight across
 * to ErrorCode. Callers should check the out error first and use the returned JSON only when the
 * error is null.
 */
using LitJson;
using PlayFab;
using PlayFab.ClientModels;
using System;
using System.Runtime.CompilerServices;

namespace Lorvelin.Net.PlayFabImpl
{
    public static class ErrorHelper
    {
        /// <summary>
        /// Each failure path sets error to a fresh NetError and returns null, so a non-null return
        /// always comes with error still null. The checks run in this order: missing result,
        /// missing FunctionResult, empty text, unparseable JSON, an Error key, a missing Result
        /// key, and finally the Result code and status test.
        /// </summary>
        public static JsonData ParseCustomResponse(ExecuteCloudScriptResult result, out NetError error)
        {
            JsonData data = null;
            error = null;
            if (result == null)
            {
                error = new NetError("Unknown", "Empty Result", "Empty Result", 200, ErrorCode.Unknown);
                return data;
            }
            if (result.FunctionResult == null)
            {
                error = new NetError("Unknown", "Empty Result", "Empty Result", 200, ErrorCode.Unknown);
                // When FunctionResult is missing, any script error message in the response
                // replaces the placeholder message and keeps the Unknown code.
                if ((result.Error != null) && (result.Error.Message != null))
                {
                    error.message = result.Error.Message;
                }
                return data;
            }
            // FunctionResult is turned back into text so LitJson can parse it. A parse failure
            // below is reported with the same generic placeholder as an empty result.
            string str = result.FunctionResult.ToString();
            if (string.IsNullOrEmpty(str))
            {
                error = new NetError("Unknown", "Empty Result", "Empty Result", 200, ErrorCode.Unknown);
                return data;
            }
            JsonData jd = null;
            try
            {
                jd = JsonMapper.ToObject(str);
            }
            catch
            {
                error = new NetError("Unknown", "Empty Result", "Empty Result", 200, ErrorCode.Unknown);
                return data;
            }
            // An Error key takes priority over everything else, even when a Result key is also
            // present.
            if (jd.Keys.Contains("Error"))
            {
                InternalCloudError error2 = null;
                try
                {
                    // The Error node is serialized again so LitJson can map it onto
                    // InternalCloudError. If that mapping throws, the placeholder error is
                    // returned without a code or message. As an example, errorCode 7 becomes
                    // (ErrorCode)7, and id becomes that member's name, or the text "7" if no
                    // member has that value.
                    error2 = JsonMapper.ToObject<InternalCloudError>(jd["Error"].ToJson());
                }
                catch
                {
                }
                error = new NetError("Unknown", "Empty Result", "Empty Result", 200, ErrorCode.Unknown);
                if (error2 != null)
                {
                    error.code = (ErrorCode) error2.errorCode;
                    error.id = error.code.ToString();
                    error.message = error2.errorMessage;
                    error.detail = error2.error ?? string.Empty;
                }
                return data;
            }
            // With neither Error nor Result present, the code tries the apiErrorInfo.apiError
            // node. The assignments stop at the first cast that throws, so a bad errorMessage
            // still leaves the errorCode that was already copied.
            if (!jd.Keys.Contains("Result"))
            {
                error = new NetError("Unknown", "Empty Result", "Empty Result", 200, ErrorCode.Unknown);
                if (jd.Keys.Contains("apiErrorInfo"))
                {
                    JsonData data2 = jd["apiErrorInfo"];
                    if ((data2 != null) && data2.Keys.Contains("apiError"))
                    {
                        JsonData data3 = data2["apiError"];
                        if (data3 != null)
                        {
                            try
                            {
                                error.code = (ErrorCode) ((int) data3["errorCode"]);
                                error.message = (string) data3["errorMessage"];
                                error.detail = error.message;
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
                return data;
            }
            try
            {
                // These defaults make a Result with no code or no status count as a failure, so
                // both keys must be present and hold 200 and ok. For example, code 200 with status
                // "OK" passes because status is lowercased, while code 200 with no status fails.
                int num = 400;
                string str2 = "BadRequests";
                JsonData data5 = jd["Result"];
                if (data5.Keys.Contains("code"))
                {
                    num = (int) data5["code"];
                }
                if (data5.Keys.Contains("status"))
                {
                    str2 = (string) data5["status"];
                }
                if ((num == 200) && (str2.ToLower() == "ok"))
                {
                    data = data5["data"];
                }
                else
                {
                    // A non-ok Result is reported only with a fixed message; the server's own code
                    // and status are not copied into the error.
                    error = new NetError("Unknown", "Error", "Error", 200, ErrorCode.Unknown);
                    error.message = "custom result";
                    error.detail = string.Empty;
                    return data;
                }
            }
            catch
            {
                // Any cast or lookup that throws inside the Result node ends here, for example a
                // code value that is not an int.
                error = new NetError("Unknown", "Error", "Error", 200, ErrorCode.Unknown);
                return data;
            }
            return data;
        }

        /// <summary>
        /// Builds a NetError from a transport failure, with detail always empty. NetworkError cases
        /// get the fixed message "Time out" whatever the server text says; all other cases carry
        /// ErrorMessage as received.
        /// </summary>
        public static NetError ConvertError(PlayFabError error)
        {
            NetError local2 = new NetError("Unknown", "Error", "Error", 200, ErrorCode.Unknown);
            ErrorCode errorCode = GetErrorCode(error);
            local2.code = errorCode;
            local2.detail = string.Empty;
            local2.message = error.ErrorMessage ?? string.Empty;
            if (errorCode == ErrorCode.NetworkError)
            {
                local2.message = "Time out";
                return local2;
            }
            local2.message = error.ErrorMessage;
            return local2;
        }

        /// <summary>
        /// Logs the error text first. Connection failure, client rate limiting, posting to a locked
        /// subscription group, request timeout and incomplete processing all collapse to
        /// NetworkError. Every other PlayFab code is cast by number, so ErrorCode values must match
        /// PlayFab's numbering for those cases to line up.
        /// </summary>
        public static ErrorCode GetErrorCode(PlayFabError error)
        {
            ErrorCode code = ErrorCode.Unknown;
            Debugger.Log(error.ToString());
            switch (error.Error)
            {
                case PlayFabErrorCode.ConnectionError:
                    return ErrorCode.NetworkError;

                case PlayFabErrorCode.APIClientRequestRateLimitExceeded:
                    return ErrorCode.NetworkError;

                case PlayFabErrorCode.EntityAttemptingToPostToALockedSubscriptionGroup:
                    return ErrorCode.NetworkError;

                case PlayFabErrorCode.RequestTimeout:
                    return ErrorCode.NetworkError;

                case PlayFabErrorCode.RequestProcessDidNotComplete:
                    return ErrorCode.NetworkError;
            }
            return (ErrorCode) error.Error;
        }
    }
}
