/*
 * Receives event logs as string dictionaries, passes them to a LogService that buffers them in
 * memory and in a per-account file, and uploads the combined text through a SimpleS3Client
 * coroutine. Awake sets process-wide HTTP settings, claims the static instance slot and creates
 * the LogService. LogMessage relies on Awake having run: before then the service is null, and the
 * resulting exception is caught and logged as a warning. Uploads start from the button handler or
 * from AutoUploadLogs, which is gated by EnableAutoUpload.
 */
using PlayFab;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Lorvelin.Network.SimpleS3Helper.SimpleS3Client;
using Lorvelin.Network.SimpleS3Helper.SimpleS3Models;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Rendering;
namespace Lorvelin.Logs
{
    public class LogManager : MonoBehaviour
    {
        public string GameKey;
        /// <summary>
        /// LogService reads this through Instance, and once that many messages are logged it writes
        /// the memory buffer to disk.
        /// </summary>
        public int MemoryLogMaxAmount = 2;
        public bool Enabled = true;
        public bool UnityLogEnabled = true;
        public bool EnableAutoUpload = true;


        private static LogManager s_Instance = null;
        private LogService _logService;
        public SimpleS3Client simpleS3Client;

        /// <summary>
        /// Accepts a server certificate only when SSL reports no policy errors at all.
        /// </summary>
        static bool ValidateCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == SslPolicyErrors.None;
        }


        private static void InitCertificate()
        {
            // These are process-wide static settings, so every Awake reapplies them, including on
            // a duplicate that is about to be destroyed.
            ServicePointManager.DefaultConnectionLimit = 10;
            ServicePointManager.Expect100Continue = false;
            RemoteCertificateValidationCallback rcvc = ValidateCertificate;
            ServicePointManager.ServerCertificateValidationCallback = rcvc;
        }

        public void Awake()
        {
            InitCertificate();
            if (s_Instance == null)
            {
                s_Instance = this;
                DontDestroyOnLoad(this);
            }
            else
            {
                Destroy(gameObject);
            }
            _logService = new LogService(GameKey, UnityLogEnabled);

        }
        public static LogManager Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    // This falls back to a scene search when no Awake has run yet, and it returns
                    // null if no LogManager exists.
                    s_Instance = FindObjectOfType(typeof(LogManager)) as LogManager;

                }
                return s_Instance;
            }
        }

        void Start()
        {

        }

        void Update()
        {
        }

        public void OnUploadLogButton()
        {
            try
            {
                // Only exceptions thrown before the coroutine starts, such as a failed file
                // truncate, reach this catch. Upload failures go to the coroutine's error
                // callback.
                UploadLogs();
            }
            catch (System.Exception ex)
            {
                Debug.LogWarning(ex);
            }
        }

        private void UploadLogs()
        {
            using (MemoryStream ms = new MemoryStream())
            {
                // Extraction empties the memory buffer and truncates the file before the upload
                // coroutine starts; a failed upload appends the text to the file again.
                string serializedStrings = _logService.ExtractCombinedLogs();
                // The file name depends on the current account id, so it is resolved now and the
                // failure callback re-appends to this same file.
                string localLog = Path.Combine(Application.persistentDataPath, _logService.PLAYER_LOCAL_LOG);
                StartCoroutine(simpleS3Client.UploadObjectCoroutine(new UploadObjectRequest
                {
                    FileName = "Log",
                    Content = Encoding.UTF8.GetBytes(serializedStrings)
                }, error => File.AppendAllText(localLog, serializedStrings)));
            }
        }

        /// <summary>
        /// The dictionary is stored by reference and gets an "event_name" key added, so a caller
        /// that reuses it afterwards changes the buffered entry.
        /// </summary>
        public void LogMessage(string eventName, Dictionary<string, string> logMessage)
        {
            if (Enabled)
            {
                try
                {
                    _logService.Log(eventName, logMessage);
                }
                catch (System.Exception e)
                {
                    Debug.LogWarning(e);
                }
            }
            else
            {
                Debug.Log("Log disabled");
            }
        }


        /// <summary>
        /// This uses the same path as the button but skips the try/catch, so exceptions from
        /// extraction propagate to the caller.
        /// </summary>
        public void AutoUploadLogs()
        {
            if (EnableAutoUpload)
                UploadLogs();
        }



    }
}
