// Stand-in for the title's CloudScript: each function the client calls, computed from the TitleServer state.
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using PlayFab.ClientModels;

namespace PlayFab.Internal
{
    /// <summary>
    /// The functions run in process at the moment of the call. None of the limits that PlayFab puts
    /// on CloudScript apply here, such as execution time or the number of API and HTTP requests per
    /// call.
    /// </summary>
    public static class CloudScript
    {
        // The game's own error numbers (Lorvelin.Net.ErrorCode), sent as {"Error":{...}}.
        const int FriendAlreadyExists = 2001, RequestToOwn = 2002, AlreadyRequested = 2003, FriendListFull = 2004, AmountExceeded = 2005;
        const int PickReward = 2, DailySoloMail = 3, BoxMail = 4, LoginRewardMail = 6, FriendRequestMail = 10, PvpRewardMail = 1;
        const long Day = 86400000L;
        static readonly Random Rng = new Random();
        static JsonData rules;

        class GameError : Exception
        {
            public readonly int Code;
            public GameError(int code, string message) : base(message) { Code = code; }
        }

        static JsonData Rules { get { return rules ?? (rules = JsonMapper.ToObject(TitleServer.SeedText)["Rules"]); } }
        static long Now { get { return TitleServer.Now; } }
        static PlayerRecord Me { get { return TitleServer.Me; } }

        static readonly Dictionary<string, Func<JsonData, JsonData>> Functions = new Dictionary<string, Func<JsonData, JsonData>>
        {
            { "initPlayer", InitPlayer }, { "syncData", p => { Sync(Me, p); return Time(); } }, { "regularDataUpdate", p => { Seasons(); return Battles(Me); } },
            { "getReward", GetReward }, { "openBoxReward", OpenBox }, { "modifyItems", p => Grant(Me, Items(Parse(S(p, "mailContent"), "[]"))) },
            { "levelUp", LevelUp }, { "buyAP", BuyAP }, { "consumeAPTicket", ConsumeAPTicket }, { "getLoginReward", LoginReward },
            { "pveNormalServerReward", MissionReward }, { "pveAllStarReward", ChapterReward }, { "updateDailySolo", DailySolo }, { "eventConsume", EventConsume },
            { "matchMaking", p => { var c = Rivals(1); return c.Count > 0 ? c[0] : Obj(); } }, { "activeMatchMaking", p => Obj("MatchMakingResult", Arr(Rivals(3))) },
            { "startChallenge", StartChallenge }, { "finishChallenge", FinishChallenge }, { "startChallengeRobot", StartRobot }, { "finishChallengeRobot", FinishRobot },
            { "queryPlayersInfo", QueryPlayers }, { "getLatestBattleLorvelinInfo", LastTeam }, { "getRandomActivePlayers", RandomPlayers },
            { "AddFriendRequest", AddFriendRequest }, { "ConfirmMakeFriends", ConfirmFriend }, { "RemoveFriend", RemoveFriend },
            { "sendGiftToFriend", SendGift }, { "receiveGiftFromFriend", ReceiveGift }, { "linkdowAccount", LinkPartner }, { "getDowFriends", PartnerFriends },
            { "deletePlayers", DeletePlayers },
        };

        // Runs a function and wraps its answer as the client's ErrorHelper expects; a crash gives a null FunctionResult.
        public static ExecuteCloudScriptResult Run(string name, object parameter)
        {
            Func<JsonData, JsonData> f;
            // Here an unknown or null name fails the call itself. PlayFab's ExecuteCloudScript
            // instead completes the call and reports CloudScriptNotFound in the result's Error.
            if (name == null || !Functions.TryGetValue(name, out f)) throw TitleServer.Fail(PlayFabErrorCode.CloudScriptNotFound, "No function " + name);
            JsonData reply = new JsonData();
            try { reply["Result"] = Obj("code", 200, "status", "ok", "data", f(Normalise(parameter))); }
            catch (GameError e) { reply["Error"] = Obj("code", 400, "status", "BadRequest", "error", "GameError", "errorCode", e.Code, "errorMessage", e.Message); }
            catch (PlayFabException e) { reply["apiErrorInfo"] = Obj("apiError", Obj("errorCode", (int)e.Code, "errorMessage", e.Message)); }
            catch (Exception e) { return new ExecuteCloudScriptResult { FunctionName = name, Error = new ScriptExecutionError { Error = "JavascriptException", Message = e.Message } }; }
            // FunctionResult is handed over as JSON text. PlayFab's client SDK instead delivers it
            // as a parsed JSON object. No Logs, revision or timing figures are set on the result.
            return new ExecuteCloudScriptResult { FunctionName = name, FunctionResult = reply.ToJson() };
        }

        // ---- JSON helpers

        // One of the game's data tables (001_Lorvelin/Resources), as the game's loaders read it.
        static System.Xml.Linq.XDocument Table(string name) => System.Xml.Linq.XDocument.Parse(UnityEngine.Resources.Load<UnityEngine.TextAsset>(name).text);

        static JsonData Normalise(object parameter)
        {
            JsonData p = Parse(parameter == null ? null : parameter as string ?? JsonMapper.ToJson(parameter), "{}");
            if (p.IsObject && p.Count == 1 && p.Keys.Contains("data") && p["data"] != null && p["data"].IsObject) p = p["data"];
            return p.IsObject ? p : Obj();
        }

        static JsonData Parse(string text, string empty) { return JsonMapper.ToObject(string.IsNullOrEmpty(text) ? empty : text); }
        static JsonData Obj(params object[] kv)
        {
            var j = new JsonData();
            j.SetJsonType(JsonType.Object);
            for (int i = 0; i < kv.Length; i += 2) j[(string)kv[i]] = kv[i + 1] == null || kv[i + 1] is JsonData ? (JsonData)kv[i + 1] : new JsonData(kv[i + 1]);
            return j;
        }
        static JsonData Arr(IEnumerable<JsonData> items = null)
        {
            var j = new JsonData();
            j.SetJsonType(JsonType.Array);
            if (items != null) foreach (var i in items) j.Add(i);
            return j;
        }
        static string S(JsonData j, string key) { return j != null && j.IsObject && j.Keys.Contains(key) && j[key] != null ? (j[key].IsString ? (string)j[key] : j[key].ToJson()) : null; }
        static int I(JsonData j, string key, int def = 0) { int v; return int.TryParse(S(j, key), out v) ? v : def; }
        static long L(JsonData j, string key) { long v; return long.TryParse(S(j, key), out v) ? v : 0; }
        static List<string> Strings(string json) { var a = Parse(json, "[]"); return Enumerable.Range(0, a.IsArray ? a.Count : 0).Select(i => a[i].IsString ? (string)a[i] : a[i].ToJson()).ToList(); }

        static JsonData Get(Dictionary<string, string> d, string key) { string v; return d.TryGetValue(key, out v) ? Parse(v, "{}") : Obj(); }
        static void Put(Dictionary<string, string> d, string key, JsonData value) { d[key] = value.ToJson(); }
        static JsonData Time() { return Obj("ServerTime", Now); }

        static string Name(PlayerRecord p) { string n; return p.Data.TryGetValue("NickName", out n) ? n : p.DisplayName ?? ""; }
        static int Stat(PlayerRecord p, string s, int def = 0) { int v; return p.Stats.TryGetValue(s, out v) ? v : def; }
        static int DuelPoint(PlayerRecord p) { return Stat(p, "DuelPoint", (int)Rules["DuelPointStart"]); }
        // Duel points, then the ladders: every ranked player on gold (the whole ranking, which the own rank and the reward table read),
        // silver and bronze by the PlayerRank bands of the game's PVPReward.
        static void SetDuelPoint(PlayerRecord p, int v)
        {
            p.Stats["DuelPoint"] = Math.Max(0, v);
            var bands = Table("PVPReward").Root.Elements().Select(e => (int)e.Element("PlayerRank")).ToList();
            string[] leagues = { "PVPRankGold", "PVPRankSilver", "PVPRankBronze" };
            var ranked = TitleServer.State.Players.Values.Where(x => x.Stats.ContainsKey("DuelPoint")).OrderByDescending(x => x.Stats["DuelPoint"]).ToList();
            for (int r = 0; r < ranked.Count; r++)
                for (int i = 0; i < leagues.Length; i++)
                    if (i == 0 || i == bands.FindIndex(b => r < b)) ranked[r].Stats[leagues[i]] = ranked[r].Stats["DuelPoint"]; else ranked[r].Stats.Remove(leagues[i]);
        }
        static int Num(Dictionary<string, string> d, string key, int def = 0) { string v; int n; return d.TryGetValue(key, out v) && int.TryParse(v, out n) ? n : def; }
        static int Level(PlayerRecord p) { return Num(p.ReadOnly, "Level", 1); }

        // ---- mails and grants

        static List<KeyValuePair<string, int>> Items(JsonData list)
        {
            var r = new List<KeyValuePair<string, int>>();
            if (list.IsArray) for (int i = 0; i < list.Count; i++) r.Add(new KeyValuePair<string, int>(S(list[i], "id"), I(list[i], "count")));
            else if (list.IsObject) foreach (var k in list.Keys) r.Add(new KeyValuePair<string, int>(k, (int)list[k]));
            return r;
        }

        static JsonData Mail(PlayerRecord to, string group, int type, string sender, string title, List<KeyValuePair<string, int>> items, string content = null, string key = null)
        {
            var mail = Obj("uniqueKey", key ?? TitleServer.NewId(), "emailType", type, "sender", sender, "title", title, "timestamp", Now, "picked", false,
                "attachements", Arr(items.Select(i => Obj("id", i.Key, "count", i.Value))));
            if (content != null) mail["content"] = content;
            Put(TitleServer.Group(group + "_" + to.Id), (string)mail["uniqueKey"], mail);
            return mail;
        }

        // Hands items to a player: currencies and gold add to balances, characters, powers and symbols
        // unlock in read-only data, everything else goes to the inventory. Answers new totals.
        static JsonData Grant(PlayerRecord p, List<KeyValuePair<string, int>> items)
        {
            JsonData special = Obj(), inventory = Arr();
            foreach (var it in items)
            {
                string id = it.Key;
                if (TitleServer.Seed.Currencies.ContainsKey(id) || id.ToLower().StartsWith("gacha_gold"))
                {
                    string code = TitleServer.Seed.Currencies.ContainsKey(id) ? id : "SC";
                    special[code] = TitleServer.AddCurrency(p, code, it.Value);
                }
                else if (id == "DuelPoint") { SetDuelPoint(p, DuelPoint(p) + it.Value); special[id] = DuelPoint(p); }
                else if (id == "Experience") { int e = Num(p.ReadOnly, id) + it.Value; p.ReadOnly[id] = e.ToString(); special[id] = e; }
                else if (id.StartsWith("Lorvelin_") || id.StartsWith("Power_") || id.StartsWith("Symbol"))
                {
                    Unlock(p, id.StartsWith("Lorvelin_") ? "LorvelinCharacters" : id.StartsWith("Power_") ? "Powers" : "Symbols", id);
                    special[id] = 1;
                }
                else
                {
                    var held = TitleServer.GrantItem(p, id, it.Value);
                    inventory.Add(Obj("ItemInstanceId", held.InstanceId, "ItemId", id, "Count", held.Uses ?? 1));
                }
            }
            var r = Obj();
            if (special.Count > 0) r["SpecialItems"] = special;
            if (inventory.Count > 0) r["Inventory"] = inventory;
            return r;
        }

        static JsonData GetReward(JsonData p)
        {
            var me = Me;
            var r = Obj();
            foreach (var key in Strings(S(p, "email_tokens")))
            {
                r[key] = Obj();
                foreach (var g in new[] { "emails_", "FriendGift_" })
                {
                    var group = TitleServer.Group(g + me.Id);
                    if (!group.ContainsKey(key)) continue;
                    var mail = Get(group, key);
                    if (S(mail, "picked") == "true") break;
                    mail["picked"] = true;
                    Put(group, key, mail);
                    r[key] = Grant(me, Items(mail.Keys.Contains("attachements") ? mail["attachements"] : Arr()));
                    break;
                }
            }
            return r;
        }

        // A box drops the seed's gold and, as the game's RewardBox template (GamePlayData) says, its dropItemNum cards (else the seed's
        // count) and, at lorvelinDropRate / powerDropRate, a character / power of the card rows that the player does not own yet.
        static List<KeyValuePair<string, int>> RollBox(string boxId, PlayerRecord to = null)
        {
            var box = Rules["Boxes"].Keys.Contains(boxId) ? Rules["Boxes"][boxId] : Rules["Boxes"]["default"];
            var cards = Rules["Cards"];
            var data = Table("GamePlayData").Root.Elements().ToList();
            var template = data.FirstOrDefault(e => e.Name == "RewardBox" && (string)e.Attribute("id") == boxId);
            var items = new List<KeyValuePair<string, int>> { new KeyValuePair<string, int>("gacha_gold", Rng.Next((int)box["Gold"][0], (int)box["Gold"][1] + 1)) };
            for (int i = 0; i < (template == null ? (int)box["Cards"] : (int)template.Attribute("dropItemNum")); i++) items.Add(new KeyValuePair<string, int>((string)cards[Rng.Next(cards.Count)], 1));
            foreach (var (kind, key) in new[] { ("Lorvelin", "LorvelinCharacters"), ("Power", "Powers") })
            {
                var owned = Get((to ?? Me).ReadOnly, key);
                var lacking = data.Where(e => e.Name == kind + "Card").Select(e => (string)e.Attribute(kind.ToLower() + "Id")).Where(id => !owned.Keys.Contains(id)).ToList();
                if (template != null && lacking.Count > 0 && Rng.NextDouble() < (double)template.Attribute(kind.ToLower() + "DropRate")) items.Add(new KeyValuePair<string, int>(lacking[Rng.Next(lacking.Count)], 1));
            }
            return items.GroupBy(i => i.Key).Select(g => new KeyValuePair<string, int>(g.Key, g.Sum(i => i.Value))).ToList();
        }

        // A reward's rows as mailed: a box among them comes opened, its contents rolled as a bought box's are for the player it goes to.
        static List<KeyValuePair<string, int>> Opened(IEnumerable<KeyValuePair<string, int>> items, PlayerRecord to)
        {
            return items.SelectMany(it => it.Key.StartsWith("Bx") ? Enumerable.Range(0, it.Value).SelectMany(n => RollBox(it.Key, to)) : new[] { it }).ToList();
        }

        static JsonData OpenBox(JsonData p)
        {
            var me = Me;
            string boxId = S(p, "itemId");
            var box = me.Items.FirstOrDefault(i => i.InstanceId == S(p, "itemInstanceId") && i.ItemId == boxId);
            if (box == null) throw TitleServer.Fail(PlayFabErrorCode.ItemNotOwned, "Box not owned: " + boxId);
            TitleServer.ConsumeItem(new ConsumeItemRequest { ItemInstanceId = box.InstanceId, ConsumeCount = 1 });
            var mail = Mail(me, "emails", BoxMail, "system", boxId, RollBox(boxId));
            return Obj((string)mail["uniqueKey"], mail);
        }

        // ---- player set-up and sync (the client is authoritative for these values)

        static JsonData InitPlayer(JsonData p)
        {
            var me = Me;
            if (!me.Stats.ContainsKey("DuelPoint")) { SetDuelPoint(me, DuelPoint(me)); me.Stats["MMR"] = 0; }
            // A new player gets every mission's progress ("chapter_level", ids as the client numbers them), locked but the first.
            if (!me.ReadOnly.ContainsKey("PVEProgressInfo"))
            {
                var progress = Obj();
                for (int c = 1; c <= Rules["Chapters"].Count; c++)
                    for (int l = 1; l <= (int)Rules["Chapters"][c - 1]; l++)
                        progress[c + "_" + l] = Obj("missionId", 1000 + (c - 1) * 9 + l, "score", 0, "star", 0, "locked", c + l > 2, "starRecord", 0, "itemCount", 0, "comboCount", 0);
                Put(me.ReadOnly, "PVEProgressInfo", progress);
            }
            Sync(me, p);
            Seasons();
            var r = Battles(me);
            r["ServerTime"] = Now;
            return r;
        }

        static void Sync(PlayerRecord me, JsonData p)
        {
            var d = Parse(S(p, "syncData"), "{}");
            var vc = d.Keys.Contains("VirtualCurrency") ? d["VirtualCurrency"] : Obj();
            foreach (var code in new[] { "SC", "AP" })
                if (S(vc, code) != null) { TitleServer.Recharge(me); me.VC[code] = Math.Max(0, I(vc, code)); }
            var a = d.Keys.Contains("PlayerAttribute") ? d["PlayerAttribute"] : Obj();
            if (S(a, "NickName") != null) me.Data["NickName"] = S(a, "NickName");
            if (S(a, "TutorialProgress") != null) me.Data["TutorialProgress"] = S(a, "TutorialProgress");
            foreach (var k in new[] { "Level", "Experience" }) if (S(a, k) != null) me.ReadOnly[k] = I(a, k).ToString();
            if (a.Keys.Contains("PVEProgressInfo") && a["PVEProgressInfo"] != null)
            {
                var progress = Get(me.ReadOnly, "PVEProgressInfo");
                // Missions cleared for the first time get their first-clear items here (the client syncs its gold itself).
                var firsts = a["PVEProgressInfo"].Keys.Where(k => I(a["PVEProgressInfo"][k], "starRecord") > 0 && (!progress.Keys.Contains(k) || I(progress[k], "starRecord") == 0))
                    .Select(k => S(a["PVEProgressInfo"][k], "missionId")).ToList();
                foreach (var k in a["PVEProgressInfo"].Keys) progress[k] = a["PVEProgressInfo"][k];
                Put(me.ReadOnly, "PVEProgressInfo", progress);
                me.ReadOnly["PVEFirstClears"] = string.Join(",", firsts);
                foreach (var id in firsts) Grant(me, MissionRows(id, true).Where(i => !TitleServer.Seed.Currencies.ContainsKey(i.Key)).ToList());
            }
            var act = d.Keys.Contains("Actives") ? d["Actives"] : Obj();
            foreach (var k in new[] { "LorvelinCharacters", "Powers", "Symbols" })
                foreach (var id in Strings(S(act, k))) Unlock(me, k, id);
        }

        // Adds a character or power at level 1 (a symbol as "1") to its read-only list, once.
        static void Unlock(PlayerRecord p, string key, string id)
        {
            var owned = Get(p.ReadOnly, key);
            if (!owned.Keys.Contains(id)) owned[id] = key == "Symbols" ? new JsonData("1") : Obj("id", id, "level", 1);
            Put(p.ReadOnly, key, owned);
        }

        // ---- collection, energy, login reward, PvE

        static JsonData LevelUp(JsonData p)
        {
            var me = Me;
            string id = S(p, "lorvelinId") ?? "";
            string key = id.StartsWith("Power") ? "Powers" : "LorvelinCharacters";
            var owned = Get(me.ReadOnly, key);
            if (!owned.Keys.Contains(id)) throw new GameError((int)PlayFabErrorCode.InvalidParams, "Not owned: " + id);
            int level = (int)owned[id]["level"];
            if (level >= Rules["LevelUpGold"].Count) throw new GameError((int)PlayFabErrorCode.InvalidParams, "Max level");
            int gold = (int)Rules["LevelUpGold"][level - 1], cards = (int)Rules["LevelUpCards"][level - 1];
            string cardId = id.StartsWith("Power") ? "PowerCard_" + id.Substring(id.IndexOf('_') + 1) : "LorvelinCard_" + id.Substring(id.IndexOf('_') + 1);
            var card = me.Items.FirstOrDefault(i => i.ItemId == cardId);
            if (card == null || (card.Uses ?? 0) < cards) throw new GameError((int)PlayFabErrorCode.InsufficientFunds, "Not enough cards");
            int sc = TitleServer.AddCurrency(me, "SC", -gold);
            card.Uses -= cards;
            if (card.Uses == 0) me.Items.Remove(card);
            owned[id]["level"] = level + 1;
            Put(me.ReadOnly, key, owned);
            return Obj("SpecialItems", Obj("SC", sc), "Inventory", Arr(new[] { Obj("ItemInstanceId", card.InstanceId, "ItemId", cardId, "Count", card.Uses ?? 0) }));
        }

        static JsonData BuyAP(JsonData p)
        {
            var me = Me;
            TitleServer.AddCurrency(me, "HC", -(int)Rules["APPriceHC"]);
            int tickets = Num(me.ReadOnly, "APTicket") + 1;
            me.ReadOnly["APTicket"] = tickets.ToString();
            return Obj("APTicketCount", tickets);
        }

        static JsonData ConsumeAPTicket(JsonData p)
        {
            var me = Me;
            int tickets = Num(me.ReadOnly, "APTicket");
            if (tickets <= 0) throw new GameError((int)PlayFabErrorCode.NoRemainingUses, "No AP ticket");
            me.ReadOnly["APTicket"] = (tickets - 1).ToString();
            return Obj("status", "ok");
        }

        static JsonData LoginReward(JsonData p)
        {
            var me = Me;
            var state = Get(me.ReadOnly, "LoginReward");
            long next = L(state, "nextdate");
            if (Now < next) throw new GameError((int)PlayFabErrorCode.InvalidParams, "Login reward already taken today");
            // The day the client shows (continuedays + 1, past day 35 back by whole weeks), from the game's LoginReward table;
            // a box among its rows comes opened, its contents rolled as a bought box's are.
            int taken = I(state, "continuedays"), day = taken + 1;
            while (day > 35) day -= 7;
            long tomorrow = (Now / Day + 1) * Day;
            Put(me.ReadOnly, "LoginReward", Obj("continuedays", taken + 1, "datetime", Now, "nextdate", tomorrow));
            var items = Opened(Table("LoginReward").Root.Elements().Where(e => (int)e.Element("LoginDayNum") == day)
                .Select(row => new KeyValuePair<string, int>((string)row.Element("ItemID"), (int)row.Element("ItemNum"))), me);
            var mail = Mail(me, "emails", LoginRewardMail, "system", "LoginReward", items);
            return Obj("playerId", me.Id, "nexttime", tomorrow, "mailInfo", mail);
        }

        // A mission's reward as the game's PVEBasic table gives it (PVEDataManager.GenerateMissionReward): its chapter's
        // Reward rows, then its own, by first-clear or later amount, those above zero.
        static List<KeyValuePair<string, int>> MissionRows(string missionId, bool first)
        {
            var rows = new Dictionary<string, int>();
            var mission = Table("PVEBasic").Descendants("Mission")
                .FirstOrDefault(m => (string)m.Attribute("missionId") == missionId);
            if (mission != null) foreach (var r in mission.Parent.Elements("Reward").Concat(mission.Elements("Reward"))) rows[(string)r.Attribute("Item")] = (int)r.Attribute(first ? "First" : "Repeat");
            return rows.Where(r => r.Value > 0).ToList();
        }

        // The video's extra gold for a cleared mission: its gold, the first-clear amount when the last synced progress cleared it first.
        static JsonData MissionReward(JsonData p)
        {
            var me = Me;
            string id = S(p, "pveMissionId") ?? "";
            var progress = Get(me.ReadOnly, "PVEProgressInfo");
            if (!progress.Keys.Any(k => S(progress[k], "missionId") == id && I(progress[k], "starRecord") > 0)) throw new GameError((int)PlayFabErrorCode.InvalidParams, "Mission not cleared: " + id);
            bool first = me.ReadOnly.TryGetValue("PVEFirstClears", out string firsts) && firsts.Split(',').Contains(id);
            var mail = Mail(me, "emails", PickReward, "system", "PVE_" + S(p, "pveCompleteChapterId"), MissionRows(id, first).Where(i => i.Key == "SC").ToList());
            return Obj((string)mail["uniqueKey"], mail);
        }

        static JsonData ChapterReward(JsonData p)
        {
            var me = Me;
            string chapter = S(p, "pveChapterId") ?? "", boxId = S(p, "itemId") ?? "";
            JsonData times = Get(me.ReadOnly, "BoxRewardTrackerNextPickTimes"), tracker = Get(me.ReadOnly, "BoxRewardTracker");
            long next = times.Keys.Contains(chapter) ? L(times[chapter], "next_pick_time") : 0;
            if (Now >= next || !tracker.Keys.Contains(chapter)) { tracker[chapter] = Arr(); next = Now + (long)Rules["ChapterBoxCooldownHours"] * 3600000L; }
            for (int i = 0; i < tracker[chapter].Count; i++)
                if (S(tracker[chapter][i], "boxId") == boxId) throw new GameError((int)PlayFabErrorCode.InvalidParams, "Box already taken: " + boxId);
            tracker[chapter].Add(Obj("boxId", boxId, "pickTime", Now));
            times[chapter] = Obj("next_pick_time", next, "cooldowntrigger", true);
            Put(me.ReadOnly, "BoxRewardTracker", tracker);
            Put(me.ReadOnly, "BoxRewardTrackerNextPickTimes", times);
            var mail = Mail(me, "emails", PickReward, "system", boxId, RollBox(boxId));
            return Obj("mails", Obj((string)mail["uniqueKey"], mail), "lastPickTime", Now, "nextRefreshTime", next, "coolDownTrigger", true);
        }

        // ---- daily solo event and the periodic rank rewards

        // Closes a finished period of a ranking: each ranked player gets the reward of the first
        // row whose Rank reaches theirs, as a mail; a daily ranking (reset) starts again from nothing.
        static void Seasons()
        {
            Season("DailySolo", Day, "DailyIntervalChallengePoint", DailySoloMail, "DailySoloRewards", Rules["SoloRewards"], true);
            Season("WeeklyDuel", 7 * Day, "DuelPoint", PvpRewardMail, "PVPRewards", Rules["DuelRewards"], false);
        }

        static void Season(string name, long period, string stat, int type, string title, JsonData table, bool reset)
        {
            var g = TitleServer.Group("Seasons");
            long now = Now / period, last;
            if (g.TryGetValue(name, out string s) && long.TryParse(s, out last) && last >= now) return;
            g[name] = now.ToString();
            if (s == null) return;
            foreach (var e in TitleServer.Leaderboard(stat, 0, 100, null).Where(e => e.StatValue > 0))
            {
                int rank = e.Position + 1;
                for (int i = 0; i < table.Count; i++)
                    if (rank <= (int)table[i]["Rank"])
                    {
                        var content = (reset ? Obj("rank", rank, "rewardIndex", i) : Obj("RankIndex", rank.ToString(), "DuelPoint", e.StatValue.ToString())).ToJson();
                        var to = TitleServer.Player(e.PlayFabId);   // a box comes opened: the client shows the mail's items as its contents
                        Mail(to, "emails", type, "system", title, Opened(Items(table[i]["Items"]), to), content);
                        break;
                    }
            }
            if (reset) foreach (var pl in TitleServer.State.Players.Values) pl.Stats.Remove(stat);
        }

        static JsonData Rank(PlayerLeaderboardEntry e) { return e == null ? Obj() : Obj("PlayFabId", e.PlayFabId, "DisplayName", e.DisplayName ?? "", "StatValue", e.StatValue, "Position", e.Position); }

        static JsonData DailySolo(JsonData p)
        {
            var me = Me;
            Seasons();
            const string stat = "DailyIntervalChallengePoint";
            if (S(p, "score") != null) me.Stats[stat] = Math.Max(Stat(me, stat), I(p, "score"));
            var board = TitleServer.Leaderboard(stat, 0, 100, null);
            var ranks = Obj();
            foreach (var pos in Strings(S(p, "ranks"))) { int i; if (int.TryParse(pos, out i) && i >= 0 && i < board.Count) ranks[pos] = Rank(board[i]); }
            return Obj("endTime", (Now / Day + 1) * Day, "soloGroupId", (Now / Day).ToString(), "userRank", Rank(board.FirstOrDefault(e => e.PlayFabId == me.Id)), "ranks", ranks);
        }

        static JsonData EventConsume(JsonData p)
        {
            Seasons();
            return Obj("SpecialItems", Obj("OE", TitleServer.AddCurrency(Me, "OE", -1)));
        }

        // ---- duels

        static bool Open(JsonData b) { return I(b, "DefenderScore", -1) < 0 && L(b, "EndTimestamp") >= Now; }

        // A duel the defender left past its end goes to the history as the attacker's win (an expire reward).
        static JsonData Battles(PlayerRecord me)
        {
            JsonData current = Obj(), history = Obj();
            var group = TitleServer.Group("PVPBattles");
            foreach (var key in group.Keys.ToList())
            {
                var b = Parse(group[key], "{}");
                if (!Open(b) && I(b, "DefenderScore", -1) < 0 && S(b, "Expired") == null && TitleServer.State.Players.ContainsKey(S(b, "AttackerId")))
                {
                    b["Expired"] = true;
                    Put(group, key, b);
                    Settle(TitleServer.Player(S(b, "AttackerId")), I(b, "DefenderDuelPoint"), 1, 3, "PVP_" + key);
                }
                if (S(b, "AttackerId") == me.Id || S(b, "DefenderId") == me.Id) (Open(b) ? current : history)[key] = b;
            }
            return Obj("PVPBattleInfo", Obj("currentBattles", current, "battleHistory", history));
        }

        static JsonData Team(string json) { return Arr(Strings(json).Select(s => new JsonData(s))); }

        static JsonData StartChallenge(JsonData p)
        {
            PlayerRecord me = Me, rival = TitleServer.Player(S(p, "rival_id"));
            if (rival == me) throw new GameError((int)PlayFabErrorCode.InvalidParams, "Cannot duel oneself");
            var b = Obj("Key", TitleServer.NewId(), "GameId", S(p, "game_type") ?? "0", "battle_type", I(p, "battle_type"),
                "AttackerId", me.Id, "AttackerName", Name(me), "AttackerLevel", Level(me), "AttackerScore", I(p, "score"),
                "AttackerDobbles", Team(S(p, "dobbles")), "AttackerPowers", Team(S(p, "powers")), "AttackerDuelPoint", DuelPoint(me), "AttackerDuelPointVersion", 0,
                "DefenderId", rival.Id, "DefenderName", Name(rival), "DefenderLevel", Level(rival), "DefenderScore", -1,
                "DefenderDuelPoint", DuelPoint(rival), "DefenderDuelPointVersion", 0,
                "StartTimestamp", Now.ToString(), "EndTimestamp", (Now + (long)Rules["DuelHours"] * 3600000L).ToString());
            Put(TitleServer.Group("PVPBattles"), (string)b["Key"], b);
            var r = Obj("pvpStartBattle", b);
            if (rival.Data.TryGetValue("PushNotificationId", out string psn)) r["rivalPsnId"] = psn;
            return r;
        }

        static double Factor(int type)
        {
            var f = Rules["BattleTypeFactor"];
            return type >= 0 && type < f.Count ? double.Parse(f[type].ToJson(), System.Globalization.CultureInfo.InvariantCulture) : 1;
        }

        // Duel points and gold as the client's PVPFomula shows them: the Elo gain (K from the seed) rounded up, and the
        // game's DuelGoldMatrix row of the player's highest character level, both scaled by the battle type.
        static int Elo(int me, int rival, double score, int type)
        {
            return (int)(Math.Ceiling((int)Rules["DuelK"] * (score - 1 / (1 + Math.Pow(10, (rival - me) / 400.0)))) * Factor(type));
        }
        static int DuelGold(PlayerRecord p, bool win, int type)
        {
            var owned = Get(p.ReadOnly, "LorvelinCharacters");
            int level = Math.Max(1, owned.Keys.Select(k => I(owned[k], "level")).DefaultIfEmpty(1).Max());
            var row = Table("DuelGoldMatrix").Root.Elements()
                .FirstOrDefault(e => (int)e.Attribute("LorvelinLevel") == level);
            return row == null ? 0 : (int)((int)row.Attribute(win ? "WinGold" : "LoseGold") * Factor(type));
        }

        // Records a result for one player: duel points, wins/losses, MMR. Answers the reward mail.
        static JsonData Settle(PlayerRecord p, int rivalDp, double score, int type, string title)
        {
            int dp = DuelPoint(p), delta = Elo(dp, rivalDp, score, type);
            SetDuelPoint(p, dp + delta);
            p.Stats["MMR"] = Stat(p, "MMR") + delta;
            if (score != 0.5) p.Stats[score > 0.5 ? "PVPWinning" : "PVPLosing"] = Stat(p, score > 0.5 ? "PVPWinning" : "PVPLosing") + 1;
            return Mail(p, "emails", PickReward, "system", title, new List<KeyValuePair<string, int>> { new KeyValuePair<string, int>("SC", DuelGold(p, score > 0.5, type)) });
        }

        static JsonData WinLose(string a, string d, int sa, int sd)
        {
            return sa == sd ? Obj("tie", true, "winner", "", "loser", "") : Obj("tie", false, "winner", sa > sd ? a : d, "loser", sa > sd ? d : a);
        }

        static JsonData FinishChallenge(JsonData p)
        {
            var me = Me;
            var group = TitleServer.Group("PVPBattles");
            string key = S(p, "battle_key") ?? "";
            if (!group.ContainsKey(key)) throw new GameError((int)PlayFabErrorCode.InvalidParams, "No battle " + key);
            var b = Get(group, key);
            if (S(b, "DefenderId") != me.Id || !Open(b)) throw new GameError((int)PlayFabErrorCode.InvalidParams, "Battle not open for this player");
            var attacker = TitleServer.Player(S(b, "AttackerId"));
            int sa = I(b, "AttackerScore"), sd = I(p, "score"), type = I(b, "battle_type");
            int dpa = DuelPoint(attacker), dpd = DuelPoint(me);
            b["DefenderScore"] = sd; b["DefenderDobbles"] = Team(S(p, "dobbles")); b["DefenderPowers"] = Team(S(p, "powers")); b["EndTimestamp"] = Now.ToString();
            Put(group, key, b);
            double scoreD = sd > sa ? 1 : sd == sa ? 0.5 : 0;
            var mail = Settle(me, dpa, scoreD, type, "PVP_" + key);
            Settle(attacker, dpd, 1 - scoreD, type, "PVP_" + key);
            var r = Obj("winLose", WinLose(attacker.Id, me.Id, sa, sd), "statisticsResult", Obj("duelPoint", DuelPoint(me), "rivalDuelPoint", DuelPoint(attacker)), "rewards", mail);
            if (attacker.Data.TryGetValue("PushNotificationId", out string psn)) r["rivalPsnId"] = psn;
            return r;
        }

        static JsonData StartRobot(JsonData p)
        {
            var me = Me;
            int dp = Math.Max(0, DuelPoint(me) + Rng.Next(-50, 51));
            var names = Rules["BotNames"];
            var scores = Obj();
            foreach (var g in Strings(Rules["BotGames"].ToJson())) scores[g] = Rng.Next((int)Rules["BotScore"][0], (int)Rules["BotScore"][1] + 1);
            string id = "bot_" + TitleServer.NewId(), name = (string)names[Rng.Next(names.Count)];
            Put(TitleServer.Group("Bots"), id, Obj("data", Obj("NickName", name), "statisticsData", Obj("DuelPoint", dp)));   // queryPlayersInfo knows it
            return Obj("rivalInfo", Obj("BotId", id, "Name", name, "DuelPoint", dp, "MMR", Stat(me, "MMR"),
                "GameScores", scores, "FloatScore", 0, "LorvelinIds", Rules["BotLorvelins"], "PowerIds", Rules["BotPowers"]));
        }

        static JsonData FinishRobot(JsonData p)
        {
            var me = Me;
            var b = Parse(S(p, "battleInfo"), "{}");
            if (S(b, "AttackerId") != me.Id) throw new GameError((int)PlayFabErrorCode.InvalidParams, "Battle of another player");
            int sa = I(b, "AttackerScore"), sd = I(b, "DefenderScore");
            var mail = Settle(me, I(b, "DefenderDuelPoint"), sa > sd ? 1 : sa == sd ? 0.5 : 0, 0, "PVP_BOT");
            string key = TitleServer.NewId();   // each bot battle its own record, keeping the id the client sent (PVPManager.BOT_BATTLE_ID: no rematch)
            b["StartTimestamp"] = S(b, "StartTimestamp") ?? Now.ToString(); b["EndTimestamp"] = Now.ToString();
            Put(TitleServer.Group("PVPBattles"), key, b);
            var wl = WinLose(me.Id, S(b, "DefenderId") ?? "", sa, sd);
            return Obj("winLose", wl, "statisticsResult", Obj("duelPoint", DuelPoint(me) - 1000), "rewards", mail);
        }

        // Other players nearest the caller's duel points.
        static List<JsonData> Rivals(int count)
        {
            var me = Me;
            int dp = DuelPoint(me);
            var board = TitleServer.Leaderboard("DuelPoint", 0, 100, null);
            return board.Where(e => e.PlayFabId != me.Id).OrderBy(e => Math.Abs(e.StatValue - dp)).Take(count).Select(e =>
            {
                var rival = TitleServer.Player(e.PlayFabId);
                return Obj("PlayerLeaderboardEntry", Obj("PlayFabId", e.PlayFabId, "StatValue", e.StatValue, "Position", e.Position), "Level", Level(rival), "rivalDuelPoint", e.StatValue - 1000, "NickName", Name(rival));
            }).ToList();
        }

        static JsonData QueryPlayers(JsonData p)
        {
            var r = Obj();
            var keys = Strings(S(p, "keys"));
            var stats = Strings(S(p, "statisticskeys"));
            foreach (var id in Strings(S(p, "playerIds")))
            {
                if (!TitleServer.State.Players.TryGetValue(id, out PlayerRecord pl)) { if (TitleServer.Group("Bots").ContainsKey(id)) r[id] = Get(TitleServer.Group("Bots"), id); continue; }
                JsonData data = Obj(), st = Obj();
                foreach (var k in keys) if (pl.Data.ContainsKey(k)) data[k] = pl.Data[k];
                if (keys.Contains("NickName") && !pl.Data.ContainsKey("NickName")) data["NickName"] = Name(pl);
                foreach (var k in stats) if (pl.Stats.ContainsKey(k) || k == "DuelPoint") st[k] = k == "DuelPoint" ? DuelPoint(pl) : pl.Stats[k];
                r[id] = Obj("data", data, "statisticsData", st);
            }
            return r;
        }

        static JsonData LastTeam(JsonData p)
        {
            string id = S(p, "playfabId");
            if (TitleServer.Group("Bots").ContainsKey(id)) return Obj("dobbles", Rules["BotLorvelins"], "powers", Rules["BotPowers"]);   // the team StartRobot gave it
            var last = TitleServer.Group("PVPBattles").Values.Select(v => Parse(v, "{}"))
                .Where(b => S(b, "AttackerId") == id || (S(b, "DefenderId") == id && I(b, "DefenderScore", -1) >= 0))
                .OrderBy(b => L(b, "EndTimestamp")).LastOrDefault();
            if (last == null) return Obj();
            string side = S(last, "AttackerId") == id ? "Attacker" : "Defender";
            return Obj("dobbles", Team(S(last, side + "Dobbles")), "powers", Team(S(last, side + "Powers")));
        }

        // ---- friends and gifts

        static Dictionary<string, string> Friends(string id) { return TitleServer.Group("FriendList_" + id); }

        static JsonData RandomPlayers(JsonData p)
        {
            var me = Me;
            var friends = Friends(me.Id);
            var list = TitleServer.State.Players.Values.Where(x => x.Id != me.Id && !friends.ContainsKey(x.Id)).OrderByDescending(x => x.LastLogin).Take(I(p, "RecommendCount", 3));
            return Obj("RecommendPlayers", Arr(list.Select(x => Obj("PlayFabId", x.Id, "NickName", Name(x), "DuelPoint", DuelPoint(x),
                "IconId", x.Data.ContainsKey("IconId") ? new JsonData(x.Data["IconId"]) : null, "IconUrl", x.Data.ContainsKey("IconUrl") ? new JsonData(x.Data["IconUrl"]) : null))));
        }

        static JsonData AddFriendRequest(JsonData p)
        {
            var me = Me;
            string target = S(p, "TargetPlayFabId");
            if (target == me.Id) throw new GameError(RequestToOwn, "A request to oneself");
            var other = TitleServer.Player(target);
            if (Friends(me.Id).ContainsKey(target)) throw new GameError(FriendAlreadyExists, "Already friends");
            var inbox = TitleServer.Group("FriendsConfirm_" + target);
            if (inbox.Values.Any(m => S(Parse(m, "{}"), "sender") == me.Id)) throw new GameError(AlreadyRequested, "Request already sent");
            Mail(other, "FriendsConfirm", FriendRequestMail, me.Id, Name(me), new List<KeyValuePair<string, int>>(), Obj("RequestPlayFabId", me.Id).ToJson(), me.Id);
            return Obj();
        }

        static JsonData ConfirmFriend(JsonData p)
        {
            var me = Me;
            string from = S(p, "RequestPlayFabId") ?? "";
            var inbox = TitleServer.Group("FriendsConfirm_" + me.Id);
            if (!inbox.ContainsKey(from) && !Friends(me.Id).ContainsKey(from)) throw new GameError((int)PlayFabErrorCode.InvalidParams, "No request from " + from);
            if (S(p, "Agree") == "true" && !Friends(me.Id).ContainsKey(from))
            {
                TitleServer.Player(from);
                int max = (int)Rules["FriendMax"];
                if (Friends(me.Id).Count >= max || Friends(from).Count >= max) throw new GameError(FriendListFull, "Friend list is full");
                Friends(me.Id)[from] = Now.ToString();
                Friends(from)[me.Id] = Now.ToString();
            }
            return Obj();
        }

        static JsonData RemoveFriend(JsonData p)
        {
            string other = S(p, "TargetPlayFabId") ?? "";
            Friends(Me.Id).Remove(other);
            Friends(other).Remove(Me.Id);
            return Obj();
        }

        // A day's counter: {count, lasttimestamp}, starting again each day.
        static JsonData Counter(JsonData c) { return L(c, "lasttimestamp") / Day == Now / Day ? c : Obj("count", 0, "lasttimestamp", 0L); }

        static JsonData GiftRecords(PlayerRecord me)
        {
            var r = Obj();
            foreach (var k in new[] { "SendGiftCount", "ReceiveGiftCount", "SendGiftRecord" }) r[k] = Get(me.ReadOnly, k).ToJson();
            return r;
        }

        static JsonData SendGift(JsonData p)
        {
            var me = Me;
            string target = S(p, "TargetPlayFabId") ?? "";
            if (!Friends(me.Id).ContainsKey(target)) throw new GameError((int)PlayFabErrorCode.InvalidParams, "Not a friend");
            JsonData sent = Counter(Get(me.ReadOnly, "SendGiftCount")), records = Get(me.ReadOnly, "SendGiftRecord");
            var record = Counter(records.Keys.Contains(target) ? records[target] : Obj());
            if ((int)sent["count"] >= (int)Rules["GiftSendMax"] || (int)record["count"] >= 1) throw new GameError(AmountExceeded, "No more gifts today");
            Mail(TitleServer.Player(target), "FriendGift", PickReward, me.Id, Name(me), Items(Rules["Gift"]), null, me.Id);
            Put(me.ReadOnly, "SendGiftCount", Obj("count", (int)sent["count"] + 1, "lasttimestamp", Now));
            records[target] = Obj("count", (int)record["count"] + 1, "lasttimestamp", Now);
            Put(me.ReadOnly, "SendGiftRecord", records);
            return GiftRecords(me);
        }

        static JsonData ReceiveGift(JsonData p)
        {
            var me = Me;
            string from = S(p, "email_tokens") ?? "";
            var box = TitleServer.Group("FriendGift_" + me.Id);
            if (!box.ContainsKey(from)) throw new GameError((int)PlayFabErrorCode.InvalidParams, "No gift from " + from);
            var received = Counter(Get(me.ReadOnly, "ReceiveGiftCount"));
            if ((int)received["count"] >= (int)Rules["GiftReceiveMax"]) throw new GameError(AmountExceeded, "No more gifts today");
            var mail = Get(box, from);
            box.Remove(from);
            Grant(me, Items(mail["attachements"]));
            Put(me.ReadOnly, "ReceiveGiftCount", Obj("count", (int)received["count"] + 1, "lasttimestamp", Now));
            return GiftRecords(me);
        }

        // ---- partner accounts, reset

        static JsonData LinkPartner(JsonData p)
        {
            TitleServer.Link("generic", "dow/" + S(p, "linkAccountId"), true);
            return Obj();
        }

        static JsonData PartnerFriends(JsonData p)
        {
            var data = Obj();
            foreach (var id in Strings(S(p, "dowFriends")))
            {
                var pl = TitleServer.State.Players.Values.FirstOrDefault(x => x.Links.Contains("generic:dow/" + id));
                if (pl != null) data[id] = pl.Id;
            }
            return data;
        }

        static JsonData DeletePlayers(JsonData p)
        {
            foreach (var id in Strings(S(p, "playerIds")))
            {
                if (!TitleServer.State.Players.TryGetValue(id, out PlayerRecord pl)) continue;
                pl.Data.Clear(); pl.ReadOnly.Clear(); pl.Stats.Clear(); pl.Items.Clear(); pl.RechargeFrom.Clear(); pl.DisplayName = null;
                foreach (var c in TitleServer.Seed.Currencies) pl.VC[c.Key] = c.Value.Initial;
                // Friends on both sides go: the others' lists no longer hold the player.
                foreach (var f in Friends(id).Keys.ToList()) Friends(f).Remove(id);
                foreach (var other in TitleServer.State.Players.Values) other.Friends.Remove(id);
                pl.Friends.Clear();
                foreach (var g in new[] { "emails_", "FriendsConfirm_", "FriendGift_", "FriendList_" }) TitleServer.State.Groups.Remove(g + id);
            }
            return Obj();
        }
    }
}
