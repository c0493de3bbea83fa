/*
 * Converts the game's parameter objects into the string-to-string dictionaries that PlayFab cloud
 * script calls take as FunctionParameter. Each overload starts from an empty dictionary and
 * returns it unchanged when the parameter is null. Otherwise it writes fixed keys and serializes
 * nested values to JSON text with LitJson, so every value stays a string. The two sync overloads
 * build one syncData JSON document, and each section of it appears only when at least one of its
 * fields is set. ToJsonArray is the shared helper that renders lists and key collections as JSON
 * arrays.
 */
using LitJson;
using System.Collections;
using System.Collections.Generic;

namespace Lorvelin.Net.PlayFabImpl
{
    /// <summary>
    /// 操作PlayFab接口时用到的参数的辅助类。将数据模型类的数据（参数类）转换为
    /// PlayFab接口需要的Dictionary格式。
    /// </summary>
    public static class ParameterHelper
    {
        // Player
        public static Dictionary<string, string> ToParamData(InitPlayerParameter param)
        {
            // Builds one JSON object with up to three sections: VirtualCurrency (gold under SC,
            // energy under AP), PlayerAttribute and Actives. For example, gold 100 with every
            // other field null gives syncData {"VirtualCurrency":{"SC":100}}.
            Dictionary<string, string> paramData = new Dictionary<string, string>();

            if (param == null)
            {
                return paramData;
            }

            JsonData rootNode = new JsonData();

            // A section is created only when at least one of its fields is set, so unset values
            // are left out of the JSON instead of being sent as null.
            if (param.energy != null || param.gold != null)
            {
                JsonData virtualCurrencyNode = new JsonData();
                rootNode["VirtualCurrency"] = virtualCurrencyNode;

                if (param.gold != null)
                {
                    // The nullable value is unwrapped and cast to long before it is stored as a
                    // JSON number.
                    virtualCurrencyNode["SC"] = param.gold != null ? (JsonData)(long)param.gold.Value : null;
                }

                if (param.energy != null)
                {
                    virtualCurrencyNode["AP"] = param.energy != null ? (JsonData)(long)param.energy.Value : null;
                }
            }

            // An empty nickname counts as unset, and an empty progress collection does not create
            // the section.
            if (
                string.IsNullOrEmpty(param.nickname) == false
                || param.level != null
                || param.experience != null
                || (param.progresses != null && param.progresses.Count > 0)
                )
            {
                JsonData playerAttributeNode = new JsonData();
                rootNode["PlayerAttribute"] = playerAttributeNode;

                if (!string.IsNullOrEmpty(param.nickname))
                {
                    playerAttributeNode["NickName"] = param.nickname;
                }

                if (param.level != null)
                {
                    playerAttributeNode["Level"] = param.level != null ? (JsonData)(long)param.level.Value : null;
                }

                if (param.experience != null)
                {
                    playerAttributeNode["Experience"] = param.experience != null ? (JsonData)(long)param.experience.Value : null;
                }

                if (param.progresses != null && param.progresses.Count > 0)
                {
                    // DataModelHelper converts the progress data into a nested JSON value, not a
                    // string.
                    playerAttributeNode["PVEProgressInfo"] = DataModelHelper.ToJsonData(param.progresses);
                }
            }

            // Only the dictionary keys, the ids, are sent; the values of dobbles, powers and
            // symbols are dropped. For example, dobbles with keys d1 and d2 gives
            // "LorvelinCharacters":["d1","d2"].
            if (param.dobbles != null || param.powers != null || param.symbols != null)
            {
                JsonData activesNode = new JsonData();
                rootNode["Actives"] = activesNode;

                if (param.dobbles != null)
                {
                    List<string> lorvelinIds = new List<string>();
                    lorvelinIds.AddRange(param.dobbles.Keys);

                    activesNode["LorvelinCharacters"] = ToJsonArray(lorvelinIds);
                }
                if (param.powers != null)
                {
                    List<string> powerIds = new List<string>();
                    powerIds.AddRange(param.powers.Keys);

                    activesNode["Powers"] = ToJsonArray(powerIds);
                }
                if (param.symbols != null)
                {
                    List<string> symbolIds = new List<string>();
                    symbolIds.AddRange(param.symbols.Keys);

                    activesNode["Symbols"] = ToJsonArray(symbolIds);
                }
            }

            // The whole tree is serialized into one string because the dictionary holds only
            // string values.
            paramData["syncData"] = rootNode.ToJson();

            return paramData;
        }
        #region PVE

        // PVP
        public static Dictionary<string, string> ToParamData(BeginPVPBattleParameter param)
        {
            Dictionary<string, string> paramData = new Dictionary<string, string>();

            if (param == null)
            {
                return paramData;
            }

            // game_type is itself a JSON string: gameId 5 and themeId 2 give
            // {"battleId":5,"ThemeId":2}. battle_type and score are sent as their ToString text.
            paramData["rival_id"] = param.rivalId;

            JsonData json = new JsonData();
            json["battleId"] = (long)param.gameId;
            json["ThemeId"] = (long)param.themeId;
            paramData["game_type"] = json.ToJson();

            paramData["battle_type"] = param.battleType.ToString();
            paramData["score"] = param.score.ToString();
            // Null or empty dobbles and powers are sent as [] through ToJsonArray.
            paramData["dobbles"] = ToJsonArray(param.dobbles).ToJson();
            paramData["powers"] = ToJsonArray(param.powers).ToJson();

            return paramData;
        }
        public static Dictionary<string, string> ToParamData(EndPVPBattleParameter param)
        {
            Dictionary<string, string> paramData = new Dictionary<string, string>();

            if (param == null)
            {
                return paramData;
            }

            // Add throws on a duplicate key, but each key is written once here. battle_key carries
            // the battle id as text.
            paramData.Add("battle_key", param.battleId.ToString());
            paramData.Add("battle_type", param.battleType.ToString());
            paramData.Add("score", param.score.ToString());
            paramData.Add("dobbles", ToJsonArray(param.dobbles).ToJson());
            paramData.Add("powers", ToJsonArray(param.powers).ToJson());

            return paramData;
        }
        #endregion

        #region Mail
        public static Dictionary<string, string> ToParamData(GetMailAttachmentsParameter param)
        {
            Dictionary<string, string> paramData = new Dictionary<string, string>();

            if (param == null)
            {
                return paramData;
            }

            // The mail ids go out as a JSON array string, which is [] when there are none.
            paramData["email_tokens"] = ToJsonArray(param.mailIds).ToJson();

            return paramData;
        }
        #endregion

        #region Sync Player Data
        public static Dictionary<string, string> ToParamData(SyncDataParameter param)
        {
            Dictionary<string, string> paramData = new Dictionary<string, string>();

            if (param == null)
            {
                return paramData;
            }

            // Uses the same layout as the InitPlayerParameter overload, except that NickName is
            // never written and PlayerAttribute can also carry TutorialProgress.
            JsonData rootNode = new JsonData();

            if (param.energy != null || param.gold != null)
            {
                // Gold is written under SC and energy under AP, the same codes the
                // InitPlayerParameter overload uses.
                JsonData virtualCurrencyNode = new JsonData();
                rootNode["VirtualCurrency"] = virtualCurrencyNode;

                if (param.gold != null)
                {
                    virtualCurrencyNode["SC"] = param.gold != null ? (JsonData)(long)param.gold.Value : null;
                }

                if (param.energy != null)
                {
                    virtualCurrencyNode["AP"] = param.energy != null ? (JsonData)(long)param.energy.Value : null;
                }
            }

            // tutorialProgress alone is enough to create the PlayerAttribute section.
            if (param.level != null
                || param.experience != null
                || (param.progresses != null && param.progresses.Count > 0)
                || param.tutorialProgress != null
                )
            {
                JsonData playerAttributeNode = new JsonData();
                rootNode["PlayerAttribute"] = playerAttributeNode;

                if (param.level != null)
                {
                    playerAttributeNode["Level"] = param.level != null ? (JsonData)(long)param.level.Value : null;
                }

                if (param.experience != null)
                {
                    playerAttributeNode["Experience"] = param.experience != null ? (JsonData)(long)param.experience.Value : null;
                }

                if (param.progresses != null && param.progresses.Count > 0)
                {
                    playerAttributeNode["PVEProgressInfo"] = DataModelHelper.ToJsonData(param.progresses);
                }

                if (param.tutorialProgress != null)
                {
                    playerAttributeNode["TutorialProgress"] = (JsonData)param.tutorialProgress;
                }
            }

            if (param.dobbles != null || param.powers != null || param.symbols != null)
            {
                JsonData activesNode = new JsonData();
                rootNode["Actives"] = activesNode;

                if (param.dobbles != null)
                {
                    List<string> lorvelinIds = new List<string>();
                    lorvelinIds.AddRange(param.dobbles.Keys);

                    activesNode["LorvelinCharacters"] = ToJsonArray(lorvelinIds);
                }
                if (param.powers != null)
                {
                    List<string> powerIds = new List<string>();
                    powerIds.AddRange(param.powers.Keys);

                    activesNode["Powers"] = ToJsonArray(powerIds);
                }
                if (param.symbols != null)
                {
                    List<string> symbolIds = new List<string>();
                    symbolIds.AddRange(param.symbols.Keys);

                    activesNode["Symbols"] = ToJsonArray(symbolIds);
                }
            }

            paramData["syncData"] = rootNode.ToJson();

            return paramData;
        }
        #endregion

        #region PVE Story
        public static Dictionary<string, string> ToParamData(GetPVEChapterRewardsParameter param)
        {
            Dictionary<string, string> data = new Dictionary<string, string>();

            if (param == null)
            {
                return data;
            }

            // boxId is sent under the key itemId.
            data["pveChapterId"] = param.chapterId;
            data["itemId"] = param.boxId;

            return data;
        }

        public static Dictionary<string, string> ToParamData(GetPVEMissionRewardsParameter param)
        {
            Dictionary<string, string> data = new Dictionary<string, string>();

            if (param == null)
            {
                return data;
            }

            // Chapter and level ids are joined with an underscore: chapter 3 and level 2 give
            // pveCompleteChapterId 3_2.
            data["pveCompleteChapterId"] = string.Format("{0}_{1}", param.chapterId, param.levelId);
            data["pveMissionId"] = param.missionId;

            return data;
        }
        #endregion

        public static Dictionary<string, string> ToParamData(EndPVPBotBattleParameter param)
        {
            Dictionary<string, string> paramData = new Dictionary<string, string>();

            if (param == null)
            {
                return paramData;
            }

            // DataModelHelper serializes the battle object into one JSON string under battleInfo.
            paramData["battleInfo"] = DataModelHelper.ToJsonData(param.battle).ToJson();

            return paramData;
        }

        // Box and Drop

        #region Open Box
        public static Dictionary<string, string> ToParamData(OpenBoxParameter param)
        {
            Dictionary<string, string> paramData = new Dictionary<string, string>();

            if (null == param)
            {
                return paramData;
            }

            // boxType is always the string 3 for this call, whatever the parameter holds.
            paramData.Add("itemId", param.id.ToString());
            paramData.Add("itemInstanceId", param.uid.ToString());
            paramData.Add("boxType", "3");

            return paramData;
        }
        #endregion

        #region Refresh Daily Solo Info
        public static Dictionary<string, string> ToParamData(RefreshDailySoloInfoParameter param)
        {
            var result = new Dictionary<string, string>();

            if (null == param)
            {
                return result;
            }

            // score is optional and is omitted when null. ranks has no null check, so it must be
            // set.
            if (param.score != null)
            {
                result["score"] = param.score.ToString();
            }

            var ranksArray = new List<int>();
            for (int i = 0; i < param.ranks.Count; i++)
            {
                // Each rank is shifted down by one, so ranks [1, 3] are sent as [0,2].
                ranksArray.Add(param.ranks[i] - 1);
            }

            result["ranks"] = ToJsonArray(ranksArray).ToJson();

            return result;
        }
        #endregion

        #region LorvelinLevelUp
        public static Dictionary<string, string> ToParamData(LorvelinLevelUpParameter param)
        {
            Dictionary<string, string> paramData = new Dictionary<string, string>();
            if (null == param)
            {
                return paramData;
            }

            paramData["lorvelinId"] = param.lorvelinId;

            return paramData;
        }
        #endregion

        #region PowerLevelUp
        public static Dictionary<string, string> ToParamData(PowerLevelUpParameter param)
        {
            Dictionary<string, string> paramData = new Dictionary<string, string>();
            if (null == param)
            {
                return paramData;
            }
            // The power id is written under the key lorvelinId.
            paramData["lorvelinId"] = param.powerId;
            return paramData;
        }
        #endregion

        #region Debug
        public static Dictionary<string, string> ToParamData(ResetProfileParameter param)
        {
            Dictionary<string, string> paramData = new Dictionary<string, string>();
            if (null == param)
            {
                return paramData;
            }

            // Player ids are sent as a JSON array string, which is [] when the list is null or
            // empty.
            paramData["playerIds"] = ToJsonArray(param.playerIds).ToJson();

            return paramData;
        }
        #endregion

        #region GetSimplifiedPlayerInfo
        public static Dictionary<string, string> ToParamData(GetSimplifiedPlayerInfoParameter param)
        {
            var result = new Dictionary<string, string>();
            if (null == param)
            {
                return result;
            }

            // Every call of this overload asks for the same fixed data keys (NickName, IconId and
            // IconUrl) and the single statistic DuelPoint, alongside the given player ids.
            result["playerIds"] = ToJsonArray(param.playerIds).ToJson();
            var keyList = new System.Collections.Generic.List<string>();
            keyList.Add("NickName");
            keyList.Add("IconId");
            keyList.Add("IconUrl");
            result["keys"] = ToJsonArray(keyList).ToJson();
            var statisticskeyList = new System.Collections.Generic.List<string>();
            statisticskeyList.Add("DuelPoint");
            result["statisticskeys"] = ToJsonArray(statisticskeyList).ToJson();
            return result;
        }
        #endregion
        #region GetLastBattleLorvelinInfo
        public static Dictionary<string, string> ToParamData(GetLastBattleLorvelinInfoParameter param)
        {
            Dictionary<string, string> paramData = new Dictionary<string, string>();
            if (null == param)
            {
                return paramData;
            }

            paramData["playfabId"] = param.playfabId;

            return paramData;
        }
        #endregion

        #region Cheat
        public static Dictionary<string, string> ToParamData(CheatParameter param)
        {
            var result = new Dictionary<string, string>();
            if (null == param)
            {
                return result;
            }

            // An empty id list is written as the literal []. Otherwise modifyItemCounts is read at
            // the same index, so it must have at least as many entries as modifyItemIds.
            string mailContent = string.Empty;
            if (param.modifyItemIds.Count == 0)
            {
                mailContent = "[]";
            }
            else
            {
                JsonData arrayJson = new JsonData();
                for (int i = 0; i < param.modifyItemIds.Count; i++)
                {
                    string itemId = param.modifyItemIds[i];
                    int itemCount = param.modifyItemCounts[i];

                    JsonData itemcontentJson = new JsonData();
                    itemcontentJson["id"] = itemId;
                    // Each id and count pair becomes one object: id a with count 3 gives
                    // [{"id":"a","count":3}].
                    itemcontentJson["count"] = (long)itemCount;

                    arrayJson.Add(itemcontentJson);
                }
                mailContent = JsonMapper.ToJson(arrayJson);
            }
            result["mailContent"] = mailContent;
            return result;
        }
        #endregion
        // 添加好友请求
        public static Dictionary<string, string> ToParamData(AddFriendRequestParameter param)
        {
            var result = new Dictionary<string, string>();
            if (param == null)
            {
                return result;
            }
            // The target player's id goes under TargetPlayFabId, the same key that the
            // RemoveFriend and SendGiftToFriend overloads use.
            result["TargetPlayFabId"] = param.userId;
            return result;
        }

        // 确认添加好友
        public static Dictionary<string, string> ToParamData(ConfirmMakeFriendParameter param)
        {
            var result = new Dictionary<string, string>();
            if (param == null)
            {
                return result;
            }

            result["RequestPlayFabId"] = param.userId;
            // bool.ToString gives True or False, which is lowercased here to true or false.
            result["Agree"] = param.agree.ToString().ToLower();
            return result;
        }

        // 抽取随机玩家
        public static Dictionary<string, string> ToParamData(GetRandomActivePlayersParameter param)
        {
            var result = new Dictionary<string, string>();
            if (param == null)
            {
                return result;
            }

            // The count is sent as its decimal text.
            result["RecommendCount"] = param.count.ToString();
            return result;
        }

        // 删除好友
        public static Dictionary<string, string> ToParamData(RemoveFriendParameter param)
        {
            var result = new Dictionary<string, string>();
            if (param == null)
            {
                return result;
            }

            result["TargetPlayFabId"] = param.userId;
            return result;
        }

        // 直接赠送道具
        public static Dictionary<string, string> ToParamData(SendGiftToFriendParameter param)
        {
            var result = new Dictionary<string, string>();
            if (param == null)
            {
                return result;
            }
            result["TargetPlayFabId"] = param.userId;
            return result;
        }
        // 领取礼物
        public static Dictionary<string, string> ToParamData(ReceiveGiftFromFriendParameter param)
        {
            var result = new Dictionary<string, string>();
            if (param == null)
            {
                return result;
            }
            // The userId is written under the key email_tokens as a plain string, not as a JSON
            // array.
            result["email_tokens"] = param.userId;
            return result;
        }
        #region Utility

        /// <summary>
        /// Returns a JSON array of the collection's elements in enumeration order. Calling Add on a
        /// fresh JsonData makes it an array, but with nothing to add it would never become one, so
        /// null or empty input is parsed from the literal [] instead.
        /// </summary>
        public static JsonData ToJsonArray(ICollection collection)
        {
            JsonData json = null;

            if (collection == null || collection.Count == 0)
            {
                json = JsonMapper.ToObject("[]");
            }
            else
            {
                json = new JsonData();
                foreach (var element in collection)
                {
                    json.Add(element);
                }
            }

            return json;
        }

        #endregion
    }
}
