/*
 * Stores scalable server connection settings and REST API client credentials as a Unity asset,
 * which CreateAssetMenu lets users create from the editor.
 */
using UnityEngine;

namespace RentaBex.Common.Plugin.Domain.Data
{
    [CreateAssetMenu()]
    public class DoWNetworkParameters : ScriptableObject
    {
        // scalable parameters
        [Header("Scalable Server")] 
        public string HostName;
        public int HostPort;
        public bool UseSSL;

        [Header("REST API")]
        public string ClientId;
        public string ClientSecret;
        /// <summary>
        /// Defaults to an empty string rather than null.
        /// </summary>
        public string PinPublicKey = "";

        public float PingDelay = 10;
    }
}
