/*
 * Defines the log record types. The base holds a local timestamp, a category and a text.
 * PlayerLogMessage adds player, device and OS values, which are computed on every read. Subclasses
 * fix the category and add fields for events, purchases, timed operations and network requests.
 * ToString overrides give each type a bracketed one-line or two-line text form.
 */
using Lorvelin.GoalSystem;

using System;
using UnityEngine;

namespace Lorvelin.Logs
{
    [Serializable]
    public class LogMessage
    {
        /// <summary>
        /// This constructor leaves Timestamp at the DateTime default, Category at its default enum
        /// value and every string null.
        /// </summary>
        public LogMessage() { }

        public LogMessage(LogCategory category, string message) 
        {
            // The timestamp uses local time, not UTC.
            Timestamp = DateTime.Now;
            Category = category;
            Message = message;
        }

        public string EventAction { get; set; }

        public DateTime Timestamp { get; set; }
        public LogCategory Category { get; set; }
        public string Message { get; set; }

        public string LogType { get; set; }

        public void Log()
        {
        }

        public override string ToString()
        {
            // For example, a message in the Event category with the text "start" gives
            // "[<timestamp>][Event] start". The timestamp is formatted with the current culture.
            return $"[{Timestamp.ToString()}][{Category}] {Message}";
        }
    }

    public class PlayerLogMessage : LogMessage
    {
        public PlayerLogMessage(LogCategory category, string message) : base(category, message)
        {

        }

        public string PlayerId
        {
            get
            {
                // This is evaluated on each read, so it reflects the account that is current when
                // it is read, not when the message was created.
                return UserProfile.current.account.id;
            }
        }

        public  string DeviceId
        {
            get
            {
                return PlayFab.PlayFabSettings.DeviceUniqueIdentifier;
            }
        }

        public string OS
        {
            get
            {
                return SystemInfo.operatingSystem;
            }
        }

    }



    public class EventLogMessage : PlayerLogMessage
    {
        /// <summary>
        /// The category is always Event, and the text may be left null.
        /// </summary>
        public EventLogMessage(string message = null) : base(LogCategory.Event, message)
        { }

        public long Value { get; set; }

    }

    public class TransactionLogMessage : PlayerLogMessage
    {
        public TransactionLogMessage(string message = null) : base(LogCategory.Transaction, message)
        { }

        public string ProductId { get; set; }

        public int Quality { get; set; }

        public double Price { get; set; }

        public string TransactionUid { get; set; }

        public string CurrencyCode { get; set; }


    }



    [Serializable]
    public class DurationLogMessage : PlayerLogMessage
    {
        public DurationLogMessage(LogCategory category, string message) : base(category, message)
        {
        }

        public double Duration { get; set; }

        /// <summary>
        /// This is zero (DateTime.MinValue) until Start is called.
        /// </summary>
        private DateTime _startTime;
        public void Start()
        {
            _startTime = DateTime.Now;
        }

        public void StopAndLog()
        {
            // The duration is in milliseconds: starting at 10:00:00.000 and stopping at
            // 10:00:01.250 gives 1250. Without Start, it measures from DateTime.MinValue.
            Duration = (DateTime.Now - _startTime).TotalMilliseconds;
            Log();
        }

        public override string ToString()
        {
            return $"[{Timestamp.ToString()}][{Category}][{Duration}] {Message}";
        }
    }


    [Serializable]
    public class NetworkLogMessage : DurationLogMessage
    {
        public NetworkLogMessage(string message = null) : base(LogCategory.Network, message)
        {
        }

        public string Url { get; set; }

        public int RequestSize { get; set; }

        public string RequestData { get; set; }

        public int ResponseSize { get; set; }

        public string ResponseData { get; set; }

        public long ServerExecutionTime { get; set; }

        public override string ToString()
        {
            // The first line holds the timing values and the URL. The second holds the request and
            // response sizes with their data.
            string ret = $"[{Timestamp.ToString()}][{Category}][{Duration}][{ServerExecutionTime}] {Url}\n";
            ret += $"[REQUEST][{RequestSize}] {RequestData} [RESPONSE][{ResponseSize}] {ResponseData}";

            return ret;
        }

    }







}
