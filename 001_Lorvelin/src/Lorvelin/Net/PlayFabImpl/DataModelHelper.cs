/*
 * Converts between LitJson trees and the game's model objects: PVE progress, chapter reward
 * records, owned lorvelins, powers, symbols, PVP battles, mail, bots, gift records, inventory
 * items and event ranks. Most readers take an optional container, create it when null and
 * overwrite its fields from the JSON, so a caller can refill an object in place or get a new one.
 * The dictionary readers walk a JSON object's entries, most of them clearing the container first
 * and passing each entry to the matching single-object reader. Required fields are read by direct
 * indexing and explicit casts, so a missing key or a value of another JSON type throws; optional
 * fields are guarded with Keys.Contains. Writers for PVE progress and PVP battles build JsonData
 * going the other way.
 */
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Lorvelin.Net;
using LitJson;

namespace Lorvelin.Net.PlayFabImpl {

	/// <summary>
	/// Holds no state; each method works only on its arguments, except ToPVPBattleInfo, which also
	/// reads UserProfile.current.
	/// </summary>
	public static class DataModelHelper {
		/// <summary>
		/// Writes the seven per-level fields. Chapter and level are left out here because the
		/// dictionary writer encodes them in the entry key, and ToPVEProgressInfoDictionary
		/// restores them from it.
		/// </summary>
		public static JsonData ToJsonData(PVEProgressInfo info){
			JsonData data = new JsonData();
			string key = string.Format("{0}_{1}", info.chapter, info.level);
			data["locked"] = info.locked;
			data["score"] = info.score;
			data["missionId"] = info.missionId;
			data["star"] = info.star;
			data["starRecord"] = info.starRecord;
			data["itemCount"] = info.itemCount;
			data["comboCount"] = info.comboCount;
			return data;
		}

		/// <summary>
		/// Fills the progress fields from one level's JSON object; all seven keys are required.
		/// Chapter and level are not read here, so the caller must set them.
		/// </summary>
		public static PVEProgressInfo ToPVEProgressInfo(PVEProgressInfo container, JsonData data) {
			PVEProgressInfo placementInfo = container;
			if (placementInfo == null) {
				placementInfo = new PVEProgressInfo();
			}
			
			placementInfo.missionId = (int)data["missionId"];
			placementInfo.score = (int)data["score"];
			placementInfo.star = (int)data["star"];
			placementInfo.locked = (bool)data["locked"];
			placementInfo.starRecord = (int)data["starRecord"];
			placementInfo.itemCount = (int)data["itemCount"];
			placementInfo.comboCount = (int)data["comboCount"];
			return placementInfo;
		}

		/// <summary>
		/// Serialises progress entries into one object keyed by "chapter_level"; for example,
		/// chapter 2 level 5 becomes "2_5". The dictionary's int key is not written, and two
		/// entries with the same chapter and level share one key, so the later one overwrites the
		/// earlier.
		/// </summary>
		public static JsonData ToJsonData(Dictionary<int, PVEProgressInfo> infos){
			JsonData data = new JsonData();
			foreach(KeyValuePair<int, PVEProgressInfo> pair in infos){
				JsonData infoData = ToJsonData(pair.Value);
				string key = string.Format("{0}_{1}", pair.Value.chapter, pair.Value.level);
				data[key] = infoData;
			}
			return data;
		}

		/// <summary>
		/// Rebuilds the progress map from the object written above. Each key is split on '_' into
		/// chapter and level, so "3_4" gives chapter 3 and level 4. A key without an underscore, or
		/// with non-numeric parts, throws.
		/// </summary>
		public static Dictionary<int, PVEProgressInfo> ToPVEProgressInfoDictionary(Dictionary<int, PVEProgressInfo> container, JsonData data) {
			Dictionary<int, PVEProgressInfo> placementInfos = container;
			if (placementInfos == null) {
				placementInfos = new Dictionary<int, PVEProgressInfo>();
			} else {
				placementInfos.Clear();
			}
			// Enumerating a JSON object through IDictionary yields its property names as string
			// keys and the nested JsonData as values.
			IDictionary dict = data;
			foreach (DictionaryEntry entry in dict) {
				string key = (string)entry.Key;
				JsonData entryValue = entry.Value as JsonData;
				string[] keys = key.Split(new char[] { '_' });
				int chapter = System.Convert.ToInt32(keys[0]);
				int level = System.Convert.ToInt32(keys[1]);
				int missionId = 1000 + (chapter - 1) * 9 + level;
				PVEProgressInfo placementInfo = new PVEProgressInfo();
				placementInfo.level = level;
				placementInfo.chapter = chapter;
				ToPVEProgressInfo(placementInfo, entryValue);
				// The map key is the missionId that ToPVEProgressInfo just read from the entry's
				// JSON, not a value derived from chapter and level, so two entries with the same
				// missionId leave only the last.
				placementInfos[placementInfo.missionId] = placementInfo;
			}
			return placementInfos;
		}

		/// <summary>
		/// Reads one chapter's next pick time and cooldown flag; both keys are required. The box
		/// list is not touched here; ToPVEChapterRewardRecordInfo fills it.
		/// </summary>
		public static PVEChapterRewardRecordInfo ToPVEChapterRewardNextPickInfo(PVEChapterRewardRecordInfo container, JsonData data) {
			PVEChapterRewardRecordInfo chapterReward = container;
			if (chapterReward == null) {
				chapterReward = new PVEChapterRewardRecordInfo();
			}
			chapterReward.nextPickTime = (long)data["next_pick_time"];
			chapterReward.isCoolDownTrigger = (bool)data["cooldowntrigger"];
			return chapterReward;
		}

		/// <summary>
		/// Builds one new record per chapter from an object keyed by the chapter id in decimal,
		/// such as "2". That key sets both chapterId and the map key. Because the container is
		/// cleared and refilled with new records, this has to run before
		/// ToPVEChapterRewardRecordInfoDictionary, which looks those chapters up.
		/// </summary>
		public static Dictionary<int, PVEChapterRewardRecordInfo> ToPVEChapterRewardNextPickInfoDictionary(Dictionary<int, PVEChapterRewardRecordInfo> container, JsonData data) {
			Dictionary<int, PVEChapterRewardRecordInfo> chapterRewardRecordInfos = container;
			if (chapterRewardRecordInfos == null) {
				chapterRewardRecordInfos = new Dictionary<int, PVEChapterRewardRecordInfo>();
			} else {
				chapterRewardRecordInfos.Clear();
			}
			IDictionary dict = data;
			foreach (DictionaryEntry entry in dict) {
				string key = (string)entry.Key;
				JsonData entryValue = entry.Value as JsonData;
				PVEChapterRewardRecordInfo chapterReward = new PVEChapterRewardRecordInfo();
				chapterReward.chapterId = System.Convert.ToInt32(key);
				ToPVEChapterRewardNextPickInfo(chapterReward, entryValue);
				chapterRewardRecordInfos[chapterReward.chapterId] = chapterReward;
			}
			return chapterRewardRecordInfos;
		}


		/// <summary>
		/// Replaces the record's box list with the entries of a JSON array. Each element needs a
		/// string "boxId" and a "pickTime" read as long. The chapter's pick time and cooldown
		/// fields are left as they were.
		/// </summary>
		public static PVEChapterRewardRecordInfo ToPVEChapterRewardRecordInfo(PVEChapterRewardRecordInfo container, JsonData data) {
			PVEChapterRewardRecordInfo chapterReward = container;
			if (chapterReward == null) {
				chapterReward = new PVEChapterRewardRecordInfo();
			}
			chapterReward.boxRewardList.Clear();

			IList list = data;
			for (int i = 0; i < list.Count; i++) {
				JsonData d = list[i] as JsonData;
				string boxId = (string)d["boxId"];
				long lastPickTime = (long)d["pickTime"];
				BoxRewardInfo boxReward = new BoxRewardInfo();
				boxReward.boxId = boxId;
				boxReward.lastPickTime = lastPickTime;
				chapterReward.boxRewardList.Add(boxReward);
			}
			return chapterReward;
		}

		/// <summary>
		/// Merges box lists into records that are already present. Each key is a chapter id looked
		/// up with the indexer, so the container must be non-null and already hold every chapter
		/// named in data, or the lookup throws. Nothing is cleared, so chapters absent from data
		/// keep their previous boxes.
		/// </summary>
		public static Dictionary<int, PVEChapterRewardRecordInfo> ToPVEChapterRewardRecordInfoDictionary(Dictionary<int, PVEChapterRewardRecordInfo> container, JsonData data) {
			Dictionary<int, PVEChapterRewardRecordInfo> chapterRewardRecordInfos = container;
			IDictionary dict = data;
			foreach (DictionaryEntry entry in dict) {
				string key = (string)entry.Key;
				JsonData entryValue = entry.Value as JsonData;
				int chapter = System.Convert.ToInt32(key);
				PVEChapterRewardRecordInfo chapterReward = chapterRewardRecordInfos[chapter];
				ToPVEChapterRewardRecordInfo(chapterReward, entryValue);
				// When the record came from ToPVEChapterRewardNextPickInfoDictionary, chapterId
				// equals the looked-up key, so this writes back to the same slot.
				chapterRewardRecordInfos[chapterReward.chapterId] = chapterReward;
			}
			return chapterRewardRecordInfos;
		}

		public static LorvelinInfo ToLorvelinInfo(LorvelinInfo info, JsonData data) {
			LorvelinInfo r = info;
			if (r == null) {
				r = new LorvelinInfo(string.Empty, 1);
			}
			return null;
		}

		/// <summary>
		/// Rebuilds the owned-lorvelin map. Each outer key becomes both the map key and the info's
		/// id. Each value must contain a string "id" and an int "level", since both are read and a
		/// missing one throws, but only level is stored.
		/// </summary>
		public static Dictionary<string, LorvelinInfo> ToLorvelinInfoDictionary(Dictionary<string, LorvelinInfo> container, JsonData data) {
			Dictionary<string, LorvelinInfo> r = container;
			if (r == null) {
				r = new Dictionary<string, LorvelinInfo>();
			} else {
				r.Clear();
			}

			IDictionary dict = data;
			foreach (DictionaryEntry entry in dict) {
				string key = (string)entry.Key;
				JsonData entryValue = entry.Value as JsonData;
                string lorvelinId = (string)entryValue["id"];
				int lorvelinLevel = (int)entryValue["level"];
				LorvelinInfo lorvelinInfo = null;
                // The container was cleared above, so each key gets a fresh LorvelinInfo.
                if (!r.TryGetValue(key, out lorvelinInfo))
                {
                    lorvelinInfo = new LorvelinInfo(string.Empty, 1);
                    r[key] = lorvelinInfo;
                }
                lorvelinInfo.id = key;
				lorvelinInfo.level = lorvelinLevel;

			}
			return r;
		}

		public static PowerInfo ToPowerInfo(PowerInfo info, JsonData data) {
			return null;
		}
		
		/// <summary>
		/// Same shape as the lorvelin dictionary: the id comes from the outer key, the level from the
		/// value.
		/// </summary>
		public static Dictionary<string, PowerInfo> ToPowerInfoDictionary(Dictionary<string, PowerInfo> container, JsonData data) {
			// Clearing before the loop means powers that are not in data are dropped rather than
			// carried over from an earlier load.
			Dictionary<string, PowerInfo> r = container;
			if (r == null) {
				r = new Dictionary<string, PowerInfo>();
			} else {
				r.Clear();
			}
			
			IDictionary dict = data;
			foreach (DictionaryEntry entry in dict) {
                string key = (string)entry.Key;
                JsonData entryValue = entry.Value as JsonData;
                string powerId = (string)entryValue["id"];
                int powerLevel = (int)entryValue["level"];
                PowerInfo powerInfo = null;
                if (!r.TryGetValue(key, out powerInfo))
                {
                    powerInfo = new PowerInfo(string.Empty, 1);
                    r[key] = powerInfo;
                }
                powerInfo.id = key;
				powerInfo.level = powerLevel;

			}
			return r;
		}

		public static SymbolInfo ToSymbolInfo(SymbolInfo info, JsonData data) {
			return null;
		}

		/// <summary>
		/// Each symbol's id is its outer key. The value is cast to a JSON string, and nothing from
		/// it is stored on the SymbolInfo.
		/// </summary>
		public static Dictionary<string, SymbolInfo> ToSymbolInfoDictionary(Dictionary<string, SymbolInfo> container, JsonData data) {
			Dictionary<string, SymbolInfo> r = container;
			if (r == null) {
				r = new Dictionary<string, SymbolInfo>();
			} else {
				r.Clear();
			}
			
			IDictionary dict = data;
			foreach (DictionaryEntry entry in dict) {
                string key = (string)entry.Key;
                string entryValue = (string)(entry.Value as JsonData);
                SymbolInfo symbolInfo = null;
                if (!r.TryGetValue(key, out symbolInfo))
                {
                    symbolInfo = new SymbolInfo();
                    r[key] = symbolInfo;
                }
                symbolInfo.id = key;
			}
			return r;
		}

		/// <summary>
		/// Builds one PVP battle record. Key, GameId, AttackerId, DefenderId, DefenderLevel, both
		/// timestamps and the four duel-point fields are required; names, AttackerLevel, scores,
		/// battle_type and the dobble and power lists are optional. Values are parsed into locals
		/// and assigned only at the end, so if a required key throws, a reused record keeps its old
		/// fields, except for the four lists cleared at the start.
		/// </summary>
		public static PVPBattleInfo ToPVPBattleInfo(PVPBattleInfo info, JsonData data) {
			PVPBattleInfo battleInfo = info;
			if (battleInfo == null) {
				battleInfo = new PVPBattleInfo();
			} else {
				battleInfo.attackerDobbles.Clear();
				battleInfo.defenderDobbles.Clear();
				battleInfo.attackerPowers.Clear();
				battleInfo.defenderPowers.Clear();
			}

			IList list = null;

			string id = (string)data["Key"];
			
			int gameId = 0;
			int themeId = 1;
			//for user generated fill the game and theme part
			if (!int.TryParse(data["GameId"].ToString(), out gameId))
			{
				// A GameId that is not an int is parsed as a JSON document carrying battleId and
				// ThemeId; for example, {"battleId":12,"ThemeId":3} gives gameId 12 and themeId 3.
				// A failed TryParse sets gameId to 0, so a missing battleId leaves 0, and a
				// missing ThemeId leaves 1. A GameId string that is not JSON makes ToObject throw.
				JsonData userGeneratedGamdDataJsonData = LitJson.JsonMapper.ToObject(data["GameId"].ToString());
				if (userGeneratedGamdDataJsonData.Keys.Contains("battleId"))
				{
					
					// Convert.ToInt16 accepts only -32768..32767; values outside that range throw
					// OverflowException.
					gameId = System.Convert.ToInt16(userGeneratedGamdDataJsonData["battleId"].ToString());
					
				}
				if (userGeneratedGamdDataJsonData.Keys.Contains("ThemeId"))
				{
					themeId = System.Convert.ToInt16(userGeneratedGamdDataJsonData["ThemeId"].ToString());
				}
			}
			
			PVPBattleType BattleType = PVPBattleType.NormalBattle;
			// battle_type must be an int defined in PVPBattleType to take effect; when the key is
			// absent or its int is not a member of the enum, the type stays NormalBattle.
			if(data.Keys.Contains("battle_type") && System.Enum.IsDefined(typeof(PVPBattleType), (int)data["battle_type"]))
			{
				BattleType = (PVPBattleType)(int)System.Enum.ToObject(typeof(PVPBattleType), (int)data["battle_type"]);
			}

			string attackerId = (string)data["AttackerId"];
			string attackerName = string.Empty;
			if (data.Keys.Contains("AttackerName")) {
				attackerName = (string)data["AttackerName"];
			}
			int attackerLevel = 0;
			if (data.Keys.Contains("AttackerLevel")) {
				attackerLevel = (int)data["AttackerLevel"];
			}

			// -1 marks a missing score, and a JSON null counts as missing. The winner check at the
			// end relies on this.
			int attackerScore = -1;
			if (data.Keys.Contains("AttackerScore") && data["AttackerScore"] != null) {
				attackerScore = (int)data["AttackerScore"];
			}

			// Each element is either a bare string id or an object with optional "id" and "level".
			// Ids and levels go to separate lists, so for example ["a", {"id":"b","level":3}]
			// gives ids [a, b] and levels [3]. The lists line up by index only when every element
			// is an object carrying both keys.
			List<string> attackerDobbles = new List<string>();
			List<int> attackerDobblesLevel = new List<int>();
			if (data.Keys.Contains("AttackerDobbles")) {
				list = data["AttackerDobbles"] as IList;
				for (int i = 0; i < list.Count; i++) {
					if(list[i] !=null && (list[i] as JsonData).IsString)
					{
						attackerDobbles.Add(System.Convert.ToString(list[i].ToString()));
					}
					else
					{
						JsonData dd = list[i] as JsonData;
                        if (dd != null)
                        {
                            if (dd.Keys.Contains("id"))
                            {
                                attackerDobbles.Add(dd["id"].ToString());
                            }
                            if (dd.Keys.Contains("level"))
                            {
                                attackerDobblesLevel.Add((int)dd["level"]);
                            }
                        }
					}
				}
			}

			// Powers follow the same element rules as the dobble list above.
			List<string> attackerPowers = new List<string>();
			List<int> attackerPowersLevel = new List<int>();
			if (data.Keys.Contains("AttackerPowers")) {
				list = data["AttackerPowers"] as IList;
				for (int i = 0; i < list.Count; i++) {
					if(list[i] !=null && (list[i] as JsonData).IsString)
					{
						attackerPowers.Add(System.Convert.ToString(list[i].ToString()));
					}
					else
					{
						JsonData po = list[i] as JsonData;
                        if (po != null)
                        {
                            if (po.Keys.Contains("id"))
                            {
                                attackerPowers.Add(po["id"].ToString());
                            }
                            if (po.Keys.Contains("level"))
                            {
                                attackerPowersLevel.Add((int)po["level"]);
                            }
                        }
					}
				}
			}

			string defenderId = (string)data["DefenderId"];
			string defenderName = string.Empty;
			if (data.Keys.Contains("DefenderName")) {
				defenderName = (string)data["DefenderName"];
			}
			// DefenderLevel is required, whereas AttackerLevel defaults to 0.
			int defenderLevel = (int)data["DefenderLevel"];
			
			int defenderScore = -1;
			if (data.Keys.Contains("DefenderScore") && data["DefenderScore"] != null) {
				defenderScore = (int)data["DefenderScore"];
			}

			// The defender lists are parsed with the same rules as the attacker lists.
			List<string> defenderDobbles = new List<string>();
			List<int> defenderDobblesLevel = new List<int>();
			if (data.Keys.Contains("DefenderDobbles")) {
				list = data["DefenderDobbles"] as IList;
				for (int i = 0; i < list.Count; i++) {
					if(list[i] !=null && (list[i] as JsonData).IsString)
					{
						defenderDobbles.Add(System.Convert.ToString(list[i].ToString()));
					}
					else
					{
						JsonData dd = list[i] as JsonData;
                        if (dd != null)
                        {
                            if (dd.Keys.Contains("id"))
                            {
                                defenderDobbles.Add(dd["id"].ToString());
                            }
                            if (dd.Keys.Contains("level"))
                            {
                                defenderDobblesLevel.Add((int)dd["level"]);
                            }
                        }
					}
				}
			}

			List<string> defenderPowers = new List<string>();
			List<int> defenderPowersLevel = new List<int>();
			if (data.Keys.Contains("DefenderPowers")) {
				list = data["DefenderPowers"] as IList;
				for (int i = 0; i < list.Count; i++) {
					if(list[i] !=null && (list[i] as JsonData).IsString)
					{
						defenderPowers.Add(System.Convert.ToString(list[i].ToString()));
					}
					else
					{
						JsonData po = list[i] as JsonData;
                        if (po != null)
                        {
                            if (po.Keys.Contains("id"))
                            {
                                defenderPowers.Add(po["id"].ToString());
                            }
                            if (po.Keys.Contains("level"))
                            {
                                defenderPowersLevel.Add((int)po["level"]);
                            }
                        }
					}
				}
			}

			// Both timestamps must be JSON strings holding decimal integers; the string cast
			// throws on any other JSON type.
			long startTimestamp = System.Convert.ToInt64((string)data["StartTimestamp"]);
			long endTimestamp = System.Convert.ToInt64((string) data["EndTimestamp"]);

			// The four duel-point fields are required ints.
			int attackerDuelPoint = (int)data["AttackerDuelPoint"];
			int attackerDuelPointVersion = (int)data["AttackerDuelPointVersion"];

			int defenderDuelPoint = (int)data["DefenderDuelPoint"];
			int defenderDuelPointVersion = (int)data["DefenderDuelPointVersion"];


			battleInfo.id = id;
			battleInfo.gameId = gameId;
			battleInfo.BattleType = BattleType;
			battleInfo.themeId = themeId;
			battleInfo.attackerId = attackerId;
			battleInfo.attackerName = attackerName;
			battleInfo.attackerLevel = attackerLevel;
			battleInfo.attackerScore = attackerScore;
			// The new lists replace the record's lists, so lists cleared at the start stay empty
			// for anyone still holding them.
			battleInfo.attackerDobbles = attackerDobbles;
			battleInfo.attackerDobblesLevel = attackerDobblesLevel;
			battleInfo.attackerDuelPoint = attackerDuelPoint;
			battleInfo.attackerDuelPointVersion = attackerDuelPointVersion;
			battleInfo.attackerPowers = attackerPowers;
			battleInfo.attackerPowersLevel = attackerPowersLevel;
			battleInfo.defenderId = defenderId;
			battleInfo.defenderName = defenderName;
			battleInfo.defenderLevel = defenderLevel;
			battleInfo.defenderScore = defenderScore;
			battleInfo.defenderDobbles = defenderDobbles;
			battleInfo.defenderDobblesLevel = defenderDobblesLevel;
			battleInfo.defenderPowers = defenderPowers;
			battleInfo.defenderPowersLevel  = defenderPowersLevel;			
			battleInfo.defenderDuelPoint = defenderDuelPoint;
			battleInfo.defenderDuelPointVersion = defenderDuelPointVersion;
			battleInfo.startTimestamp = startTimestamp;
			battleInfo.endTimestamp = endTimestamp;
			// The rival is whichever side is not the signed-in account, so UserProfile.current
			// must be set before this runs. If the account matches neither side, the attacker is
			// taken as the rival.
			battleInfo.rivalId = battleInfo.attackerId == UserProfile.current.account.id ? battleInfo.defenderId : battleInfo.attackerId;

			// winnerId stays empty when either score is missing or the scores tie; otherwise the
			// higher score wins, so attacker 120 against defender 90 gives the attacker's id.
			if (battleInfo.defenderScore < 0 || battleInfo.attackerScore < 0) {
				battleInfo.winnerId = string.Empty;
			} else if (battleInfo.defenderScore == battleInfo.attackerScore) {
				battleInfo.winnerId = string.Empty;
			} else if (battleInfo.defenderScore < battleInfo.attackerScore) {
				battleInfo.winnerId = battleInfo.attackerId;
			} else {
				battleInfo.winnerId = battleInfo.defenderId;
			}


			return battleInfo;
		}

		/// <summary>
		/// Writes a battle under the key names ToPVPBattleInfo reads, with GameId as a string.
		/// Dobbles and powers are written as arrays of id strings. Their levels, the battle type,
		/// theme, rival and winner are not written.
		/// </summary>
		public static JsonData ToJsonData(PVPBattleInfo info) {
			JsonData data = new JsonData();

            data["Key"] = info.id;
			data["GameId"] = info.gameId.ToString();
			data["AttackerId"] = info.attackerId;
			data["AttackerName"] = info.attackerName;
			data["AttackerLevel"] = info.attackerLevel;
			data["AttackerScore"] = info.attackerScore;

			data["AttackerDuelPoint"] = info.attackerDuelPoint;
			data["AttackerDuelPointVersion"] = info.attackerDuelPointVersion;
			
			// Serialising to a JSON string and parsing it back turns the List<string> into a
			// JsonData array that can be stored under a key.
			data["AttackerDobbles"] = LitJson.JsonMapper.ToObject(LitJson.JsonMapper.ToJson(info.attackerDobbles));
			data["AttackerPowers"] = LitJson.JsonMapper.ToObject(LitJson.JsonMapper.ToJson(info.attackerPowers));

			data["DefenderId"] = info.defenderId;
			data["DefenderName"] = info.defenderName;
			data["DefenderLevel"] = info.defenderLevel;
			data["DefenderScore"] = info.defenderScore;

			data["DefenderDuelPoint"] = info.defenderDuelPoint;
			data["DefenderDuelPointVersion"] = info.defenderDuelPointVersion;

			data["DefenderDobbles"] = LitJson.JsonMapper.ToObject(LitJson.JsonMapper.ToJson(info.defenderDobbles));
			data["DefenderPowers"] = LitJson.JsonMapper.ToObject(LitJson.JsonMapper.ToJson(info.defenderPowers));
			data["StartTimestamp"] = info.startTimestamp;
			data["EndTimestamp"] = info.endTimestamp;
			return data;
		}

		/// <summary>
		/// Clears the container and stores one battle per outer key. The map is keyed by that outer
		/// key, not by the battle's own "Key" field.
		/// </summary>
		public static Dictionary<string, PVPBattleInfo> ToPVPBattleInfoDictionary(Dictionary<string, PVPBattleInfo> container, JsonData data) {
			Dictionary<string, PVPBattleInfo> r = container;
			if (r == null) {
				r = new Dictionary<string, PVPBattleInfo>();
			} else {
				r.Clear();
			}
			
			IDictionary dict = data;
			foreach (DictionaryEntry entry in dict) {
				string key = (string)entry.Key;
				JsonData entryValue = entry.Value as JsonData;
				PVPBattleInfo battleInfo = null;
				if (!r.TryGetValue(key, out battleInfo)) {
					battleInfo = new PVPBattleInfo();
					r[key] = battleInfo;
				}
				ToPVPBattleInfo(battleInfo, entryValue);
			}
			return r;
		}
		
		/// <summary>
		/// Fills one mail. uniqueKey, emailType, sender, title and timestamp are required; content
		/// defaults to empty; picked keeps its previous value when absent. Attachments on a reused
		/// mail are cleared and rebuilt from the optional array. Each element needs a string "id"
		/// and an int "count", and its item type is derived from the id.
		/// </summary>
		public static MailInfo ToMailInfo(MailInfo info, JsonData data) {
			MailInfo mail = info;
			if (mail == null) {
				mail = new MailInfo();
			} else {
				mail.attachements.Clear();
			}
			mail.uniqueKey = (string)data["uniqueKey"];
			mail.type = (int)data["emailType"];
			mail.sender = (string)data["sender"];
			mail.title = (string)data["title"];
			mail.time = (long)data["timestamp"];
			if (data.Keys.Contains("picked")) {
				mail.picked = (bool)data["picked"];
			}
			if (data.Keys.Contains("content")) {
				mail.content = (string)data["content"];
			} else {
				mail.content = string.Empty;
			}
			if (data.Keys.Contains("attachements")) {
				IList attachements = data["attachements"] as IList;
				if (attachements != null) {
					for (int index = 0; index < attachements.Count; index++) {
						JsonData entryValue = attachements[index] as JsonData;
						ItemInfo item = new ItemInfo();
						item.id = (string)entryValue["id"];
						item.count = (int)entryValue["count"];
						item.type = ItemTypeUtilty.GetType(item.id);
						mail.attachements.Add(item);
					}
				}
			}
			return mail;
		}
		
		/// <summary>
		/// Scores, dobbles and powers are cleared and refilled. GameScores is optional with int
		/// values; FloatScore, LorvelinIds and PowerIds are required.
		/// </summary>
		public static BotInfo ToBotInfo(BotInfo container, JsonData data) {
			// BotId, Name, DuelPoint and MMR are required as well, so a bot missing any of them
			// throws before its lists are touched.
			BotInfo r = container;
			if (r == null) {
				r = new BotInfo();
			}
			r.id = (string)data["BotId"];
			r.nickName = (string)data["Name"];
			r.duelPoint = (int)data["DuelPoint"];
			r.mmr = (int)data["MMR"];
			r.scores.Clear();
			if (data.Keys.Contains("GameScores")) {
				IDictionary dict = data["GameScores"] as IDictionary;
				if (dict != null) {
					foreach (DictionaryEntry entry in dict) {
						string key = (string)entry.Key;
						// Each GameScores value must be an int; its key is stored unchanged.
						int score = (int)(entry.Value as JsonData);
						r.scores[key] = score;
					}
				}
			}
			r.floatScore = (int)data["FloatScore"];
			r.dobbles.Clear();
			r.powers.Clear();
			// Ids are taken with ToString, so a numeric id is stored as its decimal text.
			IList dobbles = data["LorvelinIds"] as IList;
			for (int index = 0; index < dobbles.Count; index++) {
				var value = System.Convert.ToString(dobbles[index].ToString());
				r.dobbles.Add(value);
			}


			dobbles = data["PowerIds"] as IList;
			for (int index = 0; index < dobbles.Count; index++) {
				var value = System.Convert.ToString(dobbles[index].ToString());
				r.powers.Add(value);
			}
			return r;
		}

		/// <summary>
		/// Both fields are optional; a missing one keeps the container's current value, or the new
		/// object's default.
		/// </summary>
		public static GiftSendInfo ToGiftSendInfo(GiftSendInfo container, JsonData data) {
			GiftSendInfo info = container;
			if (info == null) {
				info = new GiftSendInfo();
			}
			if (data.Keys.Contains("count")) {
				info.count = (int)data["count"];
			}
			
			if (data.Keys.Contains("lasttimestamp")) {
				info.lastTime = (long)data["lasttimestamp"];
			}
			return info;
		}
		
		/// <summary>
		/// Same rules as ToGiftSendInfo.
		/// </summary>
		public static GiftReceiveInfo ToGiftReceiveInfo(GiftReceiveInfo container, JsonData data) {
			GiftReceiveInfo info = container;
			if (info == null) {
				info = new GiftReceiveInfo();
			}
			if (data.Keys.Contains("count")) {
				info.count = (int)data["count"];
			}
			
			if (data.Keys.Contains("lasttimestamp")) {
				info.lastTime = (long)data["lasttimestamp"];
			}
			return info;
		}

		/// <summary>
		/// Same rules as ToGiftSendInfo.
		/// </summary>
		public static GiftSendRecordInfo ToGiftSendRecordInfo(GiftSendRecordInfo container, JsonData data) {
			GiftSendRecordInfo info = container;
			if (info == null) {
				info = new GiftSendRecordInfo();
			}
			if (data.Keys.Contains("count")) {
				info.count = (int)data["count"];
			}
			
			if (data.Keys.Contains("lasttimestamp")) {
				info.lastTime = (long)data["lasttimestamp"];
			}
			return info;
		}

		/// <summary>
		/// Keyed by user id, which is also copied into each record's userId. An empty object leaves
		/// the dictionary cleared and empty.
		/// </summary>
		public static Dictionary<string, GiftSendRecordInfo> ToGiftSendRecordInfoDictionary(Dictionary<string, GiftSendRecordInfo> container, JsonData data) {
			Dictionary<string, GiftSendRecordInfo> r = container;
			if (r == null) {
				r = new Dictionary<string, GiftSendRecordInfo>();
			} else {
				r.Clear();
			}
			IDictionary dict = data;
			if (dict != null && dict.Count > 0) {
				foreach (DictionaryEntry entry in dict) {
					string key = (string)entry.Key;
					JsonData entryValue = entry.Value as JsonData;
					// Passing null makes each entry a new record instead of reusing one from
					// before the clear.
					GiftSendRecordInfo info = ToGiftSendRecordInfo(null, entryValue);
					info.userId = key;
					r[info.userId] = info;
				}
			}
			return r;
		}

		/// <summary>
		/// Maps a PlayFab ItemInstance; count is -1 when RemainingUses is null, so -1 means there
		/// is no use count.
		/// </summary>
		public static InventoryItem ToInventoryItem(ItemInstance inst) {
			var r = new InventoryItem();
			r.uid = inst.ItemInstanceId;
			r.id = inst.ItemId;
			r.count = inst.RemainingUses != null ? (int)inst.RemainingUses : -1;
			return r;
		}


		/// <summary>
		/// Reads one leaderboard entry in which every field is optional. Position is zero-based in
		/// the data and stored one-based, so Position 0 gives rank 1.
		/// </summary>
		public static UserEventRankInfo ToUserEventRankInfo(UserEventRankInfo container, JsonData data) {
			UserEventRankInfo r = container;
			if (r == null) {
				r = new UserEventRankInfo();
			}

			// An empty object returns null even when a container was passed, so callers must check
			// the result.
			if (data.Keys.Count ==0) {
				return null;
			}
			if (data.Keys.Contains("PlayFabId")) {
				r.userId = (string)data["PlayFabId"];
			}

			if (data.Keys.Contains("DisplayName")) {
				r.nickName = (string)data["DisplayName"];
			}

			if (data.Keys.Contains("StatValue")) {
				r.score = (int)data["StatValue"];
			}

			if (data.Keys.Contains("Position")) {
				r.rank = (int)data["Position"]+1;
			}
			return r;
		}
	}
}
