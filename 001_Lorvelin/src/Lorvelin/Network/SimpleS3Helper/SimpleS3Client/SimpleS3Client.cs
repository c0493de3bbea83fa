/*
 * Sends a request's content as one plain-text object to a storage URL inside a Unity coroutine,
 * and reports any transfer error through an optional callback.
 */
using Lorvelin.Network.SimpleS3Helper.SimpleS3Models;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Lorvelin.Network.SimpleS3Helper.SimpleS3Client
{
    public class SimpleS3Client : MonoBehaviour 
    {
        public string url = string.Empty;
        public string UserId { get { return UserProfile.current.account.id; } } 
        public IEnumerator UploadObjectCoroutine(UploadObjectRequest request, Action<string> onError = null)
        {
            // One object per upload, under the player's id: <url>/<UserId>/<FileName>_<UTC time>.
            WWW www = new WWW(url + "/" + UserId + "/" + request.FileName + "_" + DateTime.UtcNow.ToString("yyyyMMddHHmmssfff"),
                request.Content, new Dictionary<string, string> { { "Content-Type", "text/plain" } });
            // Yielding the WWW pauses the coroutine until the transfer finishes, so the error is
            // read only after that.
            yield return www;
            // Without a callback, errors are dropped.
            if (!string.IsNullOrEmpty(www.error) && onError != null)
                onError(www.error);
        }
    }
}
