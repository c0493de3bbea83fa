/*
 * Assembles a player profile from four PlayFab reads sent in parallel: user data, statistics,
 * read-only data and inventory. Each response is parsed directly into the shared
 * GetPlayerInfoResult held in _resultF. Each callback then clears its wait flag and calls
 * ProcessResults. ProcessResults waits until all four flags are clear, then reports success if at
 * least one read succeeded, or the stored error if all four failed. Because sections are parsed as
 * they arrive, a failed read leaves its fields at their defaults instead of failing the whole
 * call.
 */
using LitJson;
using System;
using System.Collections.Generic;

namespace Lorvelin.Net.PlayFabImpl.Game
{
    public class GetPlayerInfoAPIImpl : IGetPlayerInfoAPI
    {
        private AsyncResult<GetPlayerInfoParameter, GetPlayerInfoResult, NetError> _result;

        /// <summary>
        /// This is the result under construction, filled piece by piece by the four parse methods
        /// in the order their responses arrive.
        /// </summary>
        private GetPlayerInfoResult _resultF;
        /// <summary>
        /// It starts as a generic Unknown error, and each failed read overwrites it, so it holds
        /// the most recent failure.
        /// </summary>
        private NetError _errorF;

        /// <summary>
        /// The raw responses are kept only so ProcessResults can tell which reads succeeded; a null
        /// entry means that read has not succeeded.
        /// </summary>
        private PlayFab.ClientModels.GetUserStatisticsResult _statisticsResult;
        private PlayFab.ClientModels.GetUserDataResult _readOnlyDataResult;
        private PlayFab.ClientModels.GetUserInventoryResult _inventoryResult;
        private PlayFab.ClientModels.GetUserDataResult _userDataResult;

        //valid flags
        private bool _waitStatistics;
        /// <summary>
        /// A true flag means a request is outstanding. Each Send method sets its flag, and the
        /// matching success or error callback clears it.
        /// </summary>
        private bool _waitReadOnly;
        private bool _waitInventory;
        private bool _waitUserData;

        public GetPlayerInfoAPIImpl()
        {
        }

        public NetResultCallback<GetPlayerInfoResult> onResult { get; set; }
        public NetworkErrorCallback<NetError> onError { get; set; }

        public AsyncResult<GetPlayerInfoParameter, GetPlayerInfoResult, NetError> Execute(GetPlayerInfoParameter param)
        {
            _result = new AsyncResult<GetPlayerInfoParameter, GetPlayerInfoResult, NetError>();
            _result.parameter = param;
            _result.finished = false;

            // A fresh result and error are created on every call, so parsing starts from empty
            // values.
            _resultF = new GetPlayerInfoResult();
            _errorF = new NetError("Unknown", "Error", "Error", 200, ErrorCode.Unknown);

            // Clearing the stored responses is needed because ProcessResults treats four null
            // responses as total failure.
            _userDataResult = null;
            _statisticsResult = null;
            _readOnlyDataResult = null;
            _inventoryResult = null;

            //valid flags
            _waitStatistics = false;
            _waitReadOnly = false;
            _waitInventory = false;
            _waitUserData = false;

            // All four requests go out without waiting on each other, so their responses can
            // arrive in any order.
            SendGetUserData();
            SendGetUserStatistics();
            SendGetUserReadOnlyData();
            SendGetUserInventory();
            return _result;
        }

        private void ProcessResults()
        {
            // Any outstanding read defers reporting, and whichever callback runs last completes
            // the call.
            if (_waitStatistics || _waitReadOnly || _waitInventory || _waitUserData)
            {
                return;
            }
            // The call is an error only when every read failed. A single success among the four is
            // enough to report a result, with the missing sections left at their defaults.
            if (_statisticsResult == null && _readOnlyDataResult == null && _inventoryResult == null && _userDataResult == null)
            {
                _result.error = _errorF;

                // Both working fields are released once the outcome is handed over, and the next
                // Execute creates them again.
                _errorF = null;
                _resultF = null;

                if (onError != null)
                {
                    onError(_result.error);
                }

                _result.finished = true;
                _result = null;
            }
            else
            {
                _result.result = _resultF;

                _errorF = null;
                _resultF = null;

                if (onResult != null)
                {
                    onResult(_result.result);
                }
                _result.finished = true;
                _result = null;
            }
        }

        //UserStatistics
        private void SendGetUserStatistics()
        {
            PlayFab.ClientModels.GetUserStatisticsRequest request = new PlayFab.ClientModels.GetUserStatisticsRequest();
            PlayFab.PlayFabClientAPI.GetUserStatistics(request, OnGetUserStatisticsResult, OnGetUserStatisticsError);

            _waitStatistics = true;
        }

        private void OnGetUserStatisticsResult(PlayFab.ClientModels.GetUserStatisticsResult result)
        {
            ParseStatisticsResult(_resultF, result);
            _statisticsResult = result;

            _waitStatistics = false;
            ProcessResults();
        }

        private void OnGetUserStatisticsError(PlayFab.PlayFabError error)
        {
            // A failed read only records its error; it does not stop the other reads from being
            // collected and reported.
            _errorF = ErrorHelper.ConvertError(error);

            _waitStatistics = false;
            ProcessResults();
        }

        private void ParseStatisticsResult(GetPlayerInfoResult finalResult, PlayFab.ClientModels.GetUserStatisticsResult playfabResult)
        {
            var stats = playfabResult.UserStatistics;

            // A missing statistic is set to 0 explicitly.
            if (stats.ContainsKey("DuelPoint"))
            {
                finalResult.duelPoint = stats["DuelPoint"];
            }
            else
            {
                finalResult.duelPoint = 0;
            }

            if (stats.ContainsKey("DailyIntervalChallengePoint"))
            {
                finalResult.eventDailySoloPoint = stats["DailyIntervalChallengePoint"];
            }
            else
            {
                finalResult.eventDailySoloPoint = 0;
            }
        }

        //UserReadOnlyData
        private void SendGetUserReadOnlyData()
        {
            PlayFab.ClientModels.GetUserDataRequest request = new PlayFab.ClientModels.GetUserDataRequest();
            PlayFab.PlayFabClientAPI.GetUserReadOnlyData(request, OnGetUserReadOnlyDataResult, OnGetUserReadOnlyDataError);

            _waitReadOnly = true;
        }

        private void OnGetUserReadOnlyDataResult(PlayFab.ClientModels.GetUserDataResult result)
        {
            ParseGetUserReadOnlyDataResult(_resultF, result);
            _readOnlyDataResult = result;

            _waitReadOnly = false;
            ProcessResults();
        }

        private void OnGetUserReadOnlyDataError(PlayFab.PlayFabError error)
        {
            _errorF = ErrorHelper.ConvertError(error);

            _waitReadOnly = false;
            ProcessResults();
        }

        private void ParseGetUserReadOnlyDataResult(GetPlayerInfoResult finalResult, PlayFab.ClientModels.GetUserDataResult playfabResult)
        {
            // All collections are created before any key is parsed. Once this read succeeds,
            // consumers get empty dictionaries instead of null when a key is absent or its JSON
            // fails to parse.
            finalResult.pveProgressInfos = new Dictionary<int, PVEProgressInfo>();
            finalResult.pveChapterRewardRecords = new Dictionary<int, PVEChapterRewardRecordInfo>();
            finalResult.lorvelinInfos = new Dictionary<string, LorvelinInfo>();
            finalResult.powerInfos = new Dictionary<string, PowerInfo>();
            finalResult.symbolInfos = new Dictionary<string, SymbolInfo>();
            finalResult.loginRewardInfo = new LoginRewardInfo();

            var data = playfabResult.Data;
            // Each key is parsed inside its own try block, so one malformed value skips only that
            // field.
            if (data.ContainsKey("Level"))
            {
                try
                {
                    string levelStr = data["Level"].Value;
                    // Convert.ToInt32 throws on non-numeric or out-of-range text, and the level
                    // then stays at its default.
                    finalResult.level = System.Convert.ToInt32(levelStr);
                }
                catch (Exception)
                {
                }
            }
            if (data.ContainsKey("Experience"))
            {
                try
                {
                    string expStr = data["Experience"].Value;
                    finalResult.experience = System.Convert.ToInt32(expStr);
                }
                catch (Exception)
                {
                }
            }

            if (data.ContainsKey("PVEProgressInfo"))
            {
                try
                {
                    var pveProgressStr = data["PVEProgressInfo"].Value;
                    var pveProgressJson = LitJson.JsonMapper.ToObject(pveProgressStr);
                    DataModelHelper.ToPVEProgressInfoDictionary(finalResult.pveProgressInfos, pveProgressJson);
                }
                catch (Exception)
                { }
            }
            if (data.ContainsKey("LorvelinCharacters"))
            {
                try
                {
                    var lorvelinInfoJsonStr = data["LorvelinCharacters"].Value;
                    var lorvelinInfoJson = LitJson.JsonMapper.ToObject(lorvelinInfoJsonStr);
                    DataModelHelper.ToLorvelinInfoDictionary(finalResult.lorvelinInfos, lorvelinInfoJson);
                }
                catch (Exception)
                { }
            }
            if (data.ContainsKey("Powers"))
            {
                try
                {
                    var powerInfoJsonStr = data["Powers"].Value;
                    var powerInfoJson = LitJson.JsonMapper.ToObject(powerInfoJsonStr);
                    DataModelHelper.ToPowerInfoDictionary(finalResult.powerInfos, powerInfoJson);
                }
                catch (Exception)
                { }
            }
            if (data.ContainsKey("Symbols"))
            {
                try
                {
                    string symbolInfoJsonStr = data["Symbols"].Value;
                    var symbolInfoJson = LitJson.JsonMapper.ToObject(symbolInfoJsonStr);
                    DataModelHelper.ToSymbolInfoDictionary(finalResult.symbolInfos, symbolInfoJson);
                }
                catch (Exception)
                { }
            }

            // Both box reward trackers write into the same pveChapterRewardRecords dictionary. The
            // next-pick times are applied first and the tracker records second.
            if (data.ContainsKey("BoxRewardTrackerNextPickTimes"))
            {
                try
                {
                    string pveChapterRewardNextPickJsonStr = data["BoxRewardTrackerNextPickTimes"].Value;
                    var pveChapterRewardNextPickJson = LitJson.JsonMapper.ToObject(pveChapterRewardNextPickJsonStr);
                    DataModelHelper.ToPVEChapterRewardNextPickInfoDictionary(finalResult.pveChapterRewardRecords, pveChapterRewardNextPickJson);
                }
                catch (Exception)
                { }
            }
            if (data.ContainsKey("BoxRewardTracker"))
            {
                try
                {
                    string pveChapterRewardRecordJsonStr = data["BoxRewardTracker"].Value;
                    var pveChapterRewardRecordJson = LitJson.JsonMapper.ToObject(pveChapterRewardRecordJsonStr);
                    DataModelHelper.ToPVEChapterRewardRecordInfoDictionary(finalResult.pveChapterRewardRecords, pveChapterRewardRecordJson);
                }
                catch (Exception)
                { }
            }
            if (data.ContainsKey("LoginReward"))
            {
                try
                {
                    string loginRewardJsonStr = data["LoginReward"].Value;
                    var dic = LitJson.JsonMapper.ToObject(loginRewardJsonStr);
                    // The stored count becomes a 1-based day index. Values above 35 are pulled
                    // back into the range 29 to 35 in steps of 7, so the last week repeats. For
                    // example, continuedays 0 gives day 1 and 34 gives 35. A value of 35 gives 36
                    // and then 29, and 50 goes 51, 44, 37 and finally 30.
                    int continueDays = (int)(dic["continuedays"] as JsonData).GetNatural();
                    continueDays = continueDays + 1;
                    while (continueDays > 35)
                    {
                        continueDays = continueDays - 7;
                    }

                    // If reading any of the three values throws, all three assignments are
                    // skipped, and loginRewardInfo stays as newly constructed.
                    long lastRewardTimestamp = (dic["datetime"] as JsonData).GetNatural();
                    long nextRewardTimestamp = (dic["nextdate"] as JsonData).GetNatural();
                    finalResult.loginRewardInfo.dayIndex = continueDays;
                    finalResult.loginRewardInfo.lastGetRewardTimestamp = lastRewardTimestamp;
                    finalResult.loginRewardInfo.nextGetRewardTimestamp = nextRewardTimestamp;
                }
                catch (Exception)
                { }
            }
            else
            {
                // With no LoginReward entry, the index starts at day 1 and both timestamps are 0.
                finalResult.loginRewardInfo.dayIndex = 1;
                finalResult.loginRewardInfo.lastGetRewardTimestamp = 0;
                finalResult.loginRewardInfo.nextGetRewardTimestamp = 0;
            }
        }

        //UserInventory
        private void SendGetUserInventory()
        {
            PlayFab.ClientModels.GetUserInventoryRequest request = new PlayFab.ClientModels.GetUserInventoryRequest();
            PlayFab.PlayFabClientAPI.GetUserInventory(request, OnGetUserInventoryResult, OnGetUserInventoryError);

            _waitInventory = true;
        }

        private void OnGetUserInventoryResult(PlayFab.ClientModels.GetUserInventoryResult result)
        {
            ParseUserInventoryResult(_resultF, result);
            _inventoryResult = result;

            _waitInventory = false;
            ProcessResults();
        }

        private void OnGetUserInventoryError(PlayFab.PlayFabError error)
        {
            _errorF = ErrorHelper.ConvertError(error);

            _waitInventory = false;
            ProcessResults();
        }

        private void ParseUserInventoryResult(GetPlayerInfoResult finalResult, PlayFab.ClientModels.GetUserInventoryResult playfabResult)
        {
            finalResult.inventoryItems = new Dictionary<string, InventoryItem>();

            var inventoryGroup = playfabResult.VirtualCurrency;
            foreach (var item in inventoryGroup)
            {
                // Only the SC, HC, AP and OE currency codes are mapped, to gold, gem, energy and
                // onlineEnergy respectively. Other currencies are ignored, and absent ones keep
                // their defaults.
                if (item.Key == "SC")
                {
                    finalResult.gold = item.Value;
                }
                else if (item.Key == "HC")
                {
                    finalResult.gem = item.Value;
                }
                else if (item.Key == "AP")
                {
                    finalResult.energy = item.Value;
                }
                else if (item.Key == "OE")
                {
                    finalResult.onlineEnergy = item.Value;
                }
            }

            var items = playfabResult.Inventory;
            // Items that ToInventoryItem returns as null are skipped, and a repeated uid keeps the
            // later item.
            if (items != null)
            {
                for (int i = 0; i < items.Count; ++i)
                {
                    var item = items[i];
                    var inventoryItem = DataModelHelper.ToInventoryItem(item);
                    if (inventoryItem != null)
                    {
                        finalResult.inventoryItems[inventoryItem.uid] = inventoryItem;
                    }
                }
            }
        }

        //UserData
        private void SendGetUserData()
        {
            PlayFab.ClientModels.GetUserDataRequest request = new PlayFab.ClientModels.GetUserDataRequest();
            PlayFab.PlayFabClientAPI.GetUserData(request, OnGetUserDataResult, OnGetUserDataError);

            _waitUserData = true;
        }

        private void OnGetUserDataResult(PlayFab.ClientModels.GetUserDataResult result)
        {
            ParseGetUserDataResult(_resultF, result);
            _userDataResult = result;

            _waitUserData = false;
            ProcessResults();
        }

        private void OnGetUserDataError(PlayFab.PlayFabError error)
        {
            _errorF = ErrorHelper.ConvertError(error);

            _waitUserData = false;
            ProcessResults();
        }

        private void ParseGetUserDataResult(GetPlayerInfoResult finalResult, PlayFab.ClientModels.GetUserDataResult playfabResult)
        {
            // nickname defaults to an empty string, while the icon and tutorial fields get no such
            // default.
            finalResult.nickname = string.Empty;

            var dataGroup = playfabResult.Data;
            if (dataGroup.ContainsKey("NickName"))
            {
                try
                {
                    string nicknameStr = dataGroup["NickName"].Value;
                    finalResult.nickname = nicknameStr;
                }
                catch (Exception)
                {
                }
            }

            if (dataGroup.ContainsKey("IconId"))
            {
                try
                {
                    string iconIdStr = dataGroup["IconId"].Value;
                    finalResult.iconId = iconIdStr;
                }
                catch (Exception)
                {
                }
            }

            if (dataGroup.ContainsKey("IconUrl"))
            {
                try
                {
                    string iconUrlStr = dataGroup["IconUrl"].Value;
                    finalResult.iconUrl = iconUrlStr;
                }
                catch (Exception)
                {
                }
            }

            if (dataGroup.ContainsKey("TutorialProgress"))
            {
                try
                {
                    string tutorialProgressStr = dataGroup["TutorialProgress"].Value;
                    finalResult.tutorialProgressInfo = tutorialProgressStr;
                }
                catch (Exception)
                {
                }
            }

            if (dataGroup.ContainsKey("HasRated"))
            {
                try
                {
                    string hasRatedGameStr = dataGroup["HasRated"].Value;

                    // bool.Parse accepts only true or false, ignoring case and surrounding
                    // whitespace. Any other text throws, and hasRatedGame then stays unset.
                    finalResult.hasRatedGame = bool.Parse(hasRatedGameStr);
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
