/*
 * Buffers log dictionaries in memory and moves them to a per-account file under persistentDataPath
 * once a count threshold is reached. Log stamps the event name, stores the dictionary, can echo it
 * to the console, and counts it. When a static counter reaches
 * LogManager.Instance.MemoryLogMaxAmount, AppendLogsToDisk rewrites the file as the old contents
 * followed by the formatted memory messages. ExtractCombinedLogs returns the memory text followed
 * by the disk text and then empties the file, ready for upload. Every method that touches the file
 * or drains the buffer locks threadLock.
 */
using PlayFab;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using Lorvelin.Logs;


namespace Lorvelin.Logs
{
    public class LogService
    {
        /// <summary>
        /// Each dictionary is one event. It is turned into text only when it is popped.
        /// </summary>
        private List<Dictionary<string, string>> _messages;
        private object threadLock = new object();
        private string _gameKey;
        private bool _unityLogEnabled;
        private readonly string PLAYER_PREFS_KEY = "LOGSERVICE";

        public LogService(string gameKey, bool unityLog = false)
        {
            _gameKey = gameKey;

            _messages = new List<Dictionary<string, string>>();

            _unityLogEnabled = unityLog;
        }

        /// <summary>
        /// This counter is static, so all instances share it. It resets to zero after each write to
        /// disk.
        /// </summary>
        public static int currentLogCount = 0;

        public string PLAYER_LOCAL_LOG
        {
            get
            {
                // For example, account id "abc" gives "LOGSERVICE_abc.log". Switching accounts
                // switches the file that is written and read.
                return PLAYER_PREFS_KEY + "_" + UserProfile.current.account.id + ".log";
            }
        }

        public void Log(string eventName, Dictionary<string, string> message)
        {
            // This changes the caller's dictionary and overwrites any event_name key it already
            // has.
            message["event_name"] = eventName;
            _messages.Add(message);

            if (_unityLogEnabled)
            {
                LogToUnityConsole(message);
            }
            currentLogCount++;
            // With the default limit of 2, every second Log call writes the buffer to disk. This
            // needs a LogManager to be findable.
            if (currentLogCount >= LogManager.Instance.MemoryLogMaxAmount)
            {
                AppendLogsToDisk();
                currentLogCount = 0;
            }
        }

        public string ExtractCombinedLogs()
        {
            StringBuilder stringBuilder = new StringBuilder();
            lock (threadLock)
            {
                // Memory text comes first and older file text second, which is the reverse of the
                // order AppendLogsToDisk uses.
                string serializedPlayerNewMessage = PopCurrentSerializedMessage();

                stringBuilder.Append(serializedPlayerNewMessage);

                string diskPlayerLogs = GetDiskLogs();
                stringBuilder.Append(diskPlayerLogs);

                // The file is truncated even when nothing was read. The nested locks in this call
                // chain are on the same object, and C# locks are re-entrant, so there is no
                // deadlock.
                FlushDiskLogs();

            }

            return stringBuilder.ToString();
        }

        // Append Logs to file 
        public void AppendLogsToDisk()
        {
            try
            {

                lock (threadLock)
                {

                    StringBuilder stringBuilder = new StringBuilder();


                    // The "append" reads the whole file and writes it all back, so each write
                    // costs in proportion to the file's size.
                    string diskPlayerLogs = GetDiskLogs();
                    stringBuilder.Append(diskPlayerLogs);

                    var currentSerializedPlayerNewMessage = PopCurrentSerializedMessage();

                    stringBuilder.Append(currentSerializedPlayerNewMessage);


                    System.IO.File.WriteAllText(Path.Combine(Application.persistentDataPath, PLAYER_LOCAL_LOG), stringBuilder.ToString());
                }
            }
            catch (System.Exception e)
            {
                UnityEngine.Debug.LogWarning(string.Format("AppendLogsToDisk: {0}", e.ToString()));
            }
        }

        public string GetDiskLogs()
        {
            try
            {
                // When the file does not exist yet, the exception is caught and an empty string is
                // returned after a warning.
                return System.IO.File.ReadAllText(Path.Combine(Application.persistentDataPath, PLAYER_LOCAL_LOG));
            }
            catch (System.Exception e)
            {
                UnityEngine.Debug.LogWarning("GetDiskLogs:" + e.ToString());
                return string.Empty;
            }
        }

        public void FlushDiskLogs()
        {
            // This has no try/catch, so an I/O failure propagates to the caller.
            System.IO.File.WriteAllText(Path.Combine(Application.persistentDataPath, PLAYER_LOCAL_LOG), string.Empty);
        }

        private void LogToUnityConsole(Dictionary<string, string> message)
        {
            UnityEngine.Debug.Log($"{message}");
        }

        /// <summary>
        /// This writes one LitJson object per line, each followed by a newline.
        /// </summary>
        private string SerializeMessagesToJsonString<T>(List<T> messages) where T : LogMessage
        {

            StringBuilder stringBuilder = new StringBuilder();

            foreach (var message in messages)
            {
                stringBuilder.Append(LitJson.JsonMapper.ToJson(message));
                stringBuilder.Append("\n");
            }
            return stringBuilder.ToString();
        }

        public string PopCurrentSerializedMessage()
        {
            string outputMessages = string.Empty;
           

            // The outer count check avoids taking the lock when the buffer is empty. The inner
            // check repeats it under the lock.
            if (_messages.Count > 0)
            {
                lock (threadLock)
                {
                    if (_messages.Count > 0)
                    {

                        foreach (var message in _messages)
                        {
                            // For example, {event_name: "level_end", score: "10"} becomes
                            // "level_end\n- score : 10\n\n". Keys appear in the dictionary's
                            // enumeration order.
                            outputMessages += message["event_name"] + "\n";
                            foreach (var keyval in message)
                            {
                                if(keyval.Key != "event_name")
                                    outputMessages += "- " + keyval.Key + " : " + keyval.Value + "\n";
                            }
                            outputMessages +=  "\n";
                        }
                        // The buffer is cleared only after every message has been formatted.
                        _messages.Clear();
                    }
                }
            }
            return outputMessages;

        }


    }
}
