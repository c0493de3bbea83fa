// Stand-in for UnityHTTP's HTTP.Request: no network; the account hosts are answered in process by AccountServer on a later frame, every other host fails (no response, as when the connection fails).
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace HTTP
{
    public class Response
    {
        public int status;
        public string Text;

        public Response(int status, string text)
        {
            this.status = status;
            Text = text;
        }
    }

    public class Request
    {
        public string method;
        public Uri uri;
        public Dictionary<string, string> headers = new Dictionary<string, string>();
        public Dictionary<string, string> fields = new Dictionary<string, string>();
        public Response response;

        public Request(string method, string uri)
        {
            this.method = method.ToUpperInvariant();
            this.uri = new Uri(uri);
        }

        /// <summary>
        /// The form body is split back into fields, with '+' read as a space, rather than sent as
        /// bytes; a repeated name keeps its last value.
        /// </summary>
        public Request(string method, string uri, WWWForm form) : this(method, uri)
        {
            foreach (string pair in Encoding.UTF8.GetString(form.data).Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] kv = pair.Split('=', 2);
                fields[Unescape(kv[0])] = kv.Length > 1 ? Unescape(kv[1]) : "";
            }
        }

        static string Unescape(string s) => Uri.UnescapeDataString(s.Replace('+', ' '));

        public void AddHeader(string name, string value)
        {
            headers[name] = value;
        }

        public void Send(Action<Request> callback)
        {
            StubLoop.Later(() =>
            {
                response = AccountServer.Serve(this);
                if (response == null)
                    Debug.LogWarning("HTTP stand-in: no network for " + uri.Host);
                if (callback != null)
                    callback(this);
            });
        }
    }
}
