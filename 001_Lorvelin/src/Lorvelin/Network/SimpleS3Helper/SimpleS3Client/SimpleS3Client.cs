using Lorvelin.Network.SimpleS3Helper.SimpleS3Models;
using System.Collections;
using UnityEngine;

namespace Lorvelin.Network.SimpleS3Helper.SimpleS3Client
{
    public class SimpleS3Client : MonoBehaviour 
    {
        public string url = string.Empty;
        public string UserId { get { return UserProfile.current.account.id; } } 
        public IEnumerator UploadObjectCoroutine(UploadObjectRequest request)
        {
            yield return null;
        }
    }
}
