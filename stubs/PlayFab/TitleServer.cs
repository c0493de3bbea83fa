// Stand-in for the PlayFab title server: accounts, data, statistics, currencies, items, friends and shared groups, kept in one file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using PlayFab.ClientModels;

namespace PlayFab.Internal
{
    public class PlayerRecord
    {
        public string Id, Username, Password, Email, DisplayName;
        public long Created, LastLogin;
        public List<string> Links = new List<string>();   // "kind:value": android, ios, custom, facebook, generic
        public Dictionary<string, string> Data = new Dictionary<string, string>(), ReadOnly = new Dictionary<string, string>();
        public Dictionary<string, int> Stats = new Dictionary<string, int>(), VC = new Dictionary<string, int>();
        public Dictionary<string, long> RechargeFrom = new Dictionary<string, long>();
        public List<ItemRecord> Items = new List<ItemRecord>();
        public List<string> Friends = new List<string>();
        public string Link(string kind) { var l = Links.FirstOrDefault(x => x.StartsWith(kind + ":")); return l == null ? null : l.Substring(kind.Length + 1); }
    }

    public class ItemRecord { public string ItemId, InstanceId; public int? Uses; }

    public class ServerState
    {
        public Dictionary<string, PlayerRecord> Players = new Dictionary<string, PlayerRecord>();
        public Dictionary<string, Dictionary<string, string>> Groups = new Dictionary<string, Dictionary<string, string>>();
        public Dictionary<string, string> TitleData = new Dictionary<string, string>();
        public long NextId = 1;
    }

    public class CurrencySeed { public int Initial, Max, Seconds; }
    public class SeedData
    {
        public Dictionary<string, string> TitleData;
        public Dictionary<string, CurrencySeed> Currencies;
        public List<CatalogItem> Catalog;
        public Dictionary<string, List<StoreItem>> Stores;
    }

    public static class TitleServer
    {
        static readonly JsonSerializerOptions Json = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };
        static string path;
        static DateTime loadedStamp;
        static SeedData seed;
        public static ServerState State;
        public static string Session;
        // Server clock in epoch ms; tests may move it (Reset puts the real one back).
        static readonly Func<long> RealClock = () => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        public static Func<long> Clock = RealClock;
        public static long Now { get { return Clock(); } }

        public static string FilePath { get { return path ?? (path = Path.GetFullPath(Environment.GetEnvironmentVariable("LORVELIN_SERVER_FILE") ?? "playfab-server.json")); } }

        static string seedText;
        public static string SeedText
        {
            get
            {
                if (seedText != null) return seedText;
                using (var s = new StreamReader(typeof(TitleServer).Assembly.GetManifestResourceStream("PlayFab.seed.json"))) return seedText = s.ReadToEnd();
            }
        }
        public static SeedData Seed { get { return seed ?? (seed = JsonSerializer.Deserialize<SeedData>(SeedText, Json)); } }

        // Points the server at a fresh, empty state file (tests), on the real clock, and forgets the session.
        public static void Reset(string file)
        {
            path = Path.GetFullPath(file);
            Clock = RealClock;
            State = new ServerState();
            Session = null;
            Save();
        }

        public static void SetTitleData(string key, string value) { Run(() => State.TitleData[key] = value); }

        public static T Run<T>(Func<T> call)
        {
            if (State == null || (File.Exists(FilePath) && File.GetLastWriteTimeUtc(FilePath) != loadedStamp))
            {
                State = File.Exists(FilePath) ? JsonSerializer.Deserialize<ServerState>(File.ReadAllText(FilePath), Json) : new ServerState();
                loadedStamp = File.Exists(FilePath) ? File.GetLastWriteTimeUtc(FilePath) : default(DateTime);
            }
            try { return call(); }
            finally { Save(); }
        }

        static void Save()
        {
            File.WriteAllText(FilePath, JsonSerializer.Serialize(State, Json));
            loadedStamp = File.GetLastWriteTimeUtc(FilePath);
        }

        public static PlayFabException Fail(PlayFabErrorCode code, string message = null) { return new PlayFabException(code, message ?? code.ToString()); }

        public static PlayerRecord Me { get { return Player(Session); } }

        public static PlayerRecord Player(string id)
        {
            PlayerRecord p;
            if (id == null || !State.Players.TryGetValue(id, out p)) throw Fail(PlayFabErrorCode.AccountNotFound, "User not found");
            return p;
        }

        static PlayerRecord ByLink(string link) { return State.Players.Values.FirstOrDefault(p => p.Links.Contains(link)); }

        public static string NewId() { return (State.NextId++).ToString("X4") + Guid.NewGuid().ToString("N").Substring(0, 12).ToUpperInvariant(); }

        // ---- accounts

        static LoginResult LoggedIn(PlayerRecord p, bool created, GetPlayerCombinedInfoRequestParams info)
        {
            Session = p.Id;
            p.LastLogin = Now;
            // The session ticket is just the player id plus a random suffix, with nothing signed,
            // unlike a PlayFab ticket.
            return new LoginResult { PlayFabId = p.Id, SessionTicket = p.Id + "-" + Guid.NewGuid().ToString("N"), NewlyCreated = created,
                InfoResultPayload = info != null && info.GetUserAccountInfo ? new GetPlayerCombinedInfoResultPayload { AccountInfo = AccountInfo(p) } : null };
        }

        static PlayerRecord Create()
        {
            var p = new PlayerRecord { Id = NewId(), Created = Now };
            foreach (var c in Seed.Currencies) p.VC[c.Key] = c.Value.Initial;
            State.Players[p.Id] = p;
            return p;
        }

        public static LoginResult Login(string kind, string value, bool create, GetPlayerCombinedInfoRequestParams info)
        {
            if (string.IsNullOrEmpty(value)) throw Fail(kind == "facebook" ? PlayFabErrorCode.InvalidFacebookToken : PlayFabErrorCode.InvalidParams);
            var p = ByLink(kind + ":" + value);
            bool created = p == null;
            if (p == null)
            {
                if (!create) throw Fail(PlayFabErrorCode.AccountNotFound, "User not found");
                p = Create();
                p.Links.Add(kind + ":" + value);
            }
            return LoggedIn(p, created, info);
        }

        public static LoginResult LoginWithPlayFab(LoginWithPlayFabRequest r)
        {
            var p = State.Players.Values.FirstOrDefault(x => x.Username != null && x.Username == r.Username);
            if (p == null) throw Fail(PlayFabErrorCode.AccountNotFound, "User not found");
            if (p.Password != r.Password) throw Fail(PlayFabErrorCode.InvalidUsernameOrPassword, "Invalid username or password");
            return LoggedIn(p, false, r.InfoRequestParameters);
        }

        public static RegisterPlayFabUserResult Register(RegisterPlayFabUserRequest r)
        {
            if (r.Username == null || r.Username.Length < 3 || r.Username.Length > 20) throw Fail(PlayFabErrorCode.InvalidUsername);
            if (r.Password == null || r.Password.Length < 6 || r.Password.Length > 100) throw Fail(PlayFabErrorCode.InvalidPassword);
            if (r.Email != null && !r.Email.Contains("@")) throw Fail(PlayFabErrorCode.InvalidEmailAddress);
            if (State.Players.Values.Any(x => x.Username == r.Username)) throw Fail(PlayFabErrorCode.UsernameNotAvailable);
            if (r.Email != null && State.Players.Values.Any(x => x.Email == r.Email)) throw Fail(PlayFabErrorCode.EmailAddressNotAvailable);
            var p = Create();
            p.Username = r.Username; p.Password = r.Password; p.Email = r.Email;
            LoggedIn(p, true, null);
            return new RegisterPlayFabUserResult { PlayFabId = p.Id, Username = p.Username };
        }

        public static void Link(string kind, string value, bool link)
        {
            var me = Me;
            if (link)
            {
                if (string.IsNullOrEmpty(value)) throw Fail(PlayFabErrorCode.InvalidParams);
                var other = ByLink(kind + ":" + value);
                if (other != null && other != me) throw Fail(kind == "android" ? PlayFabErrorCode.LinkedDeviceAlreadyClaimed : PlayFabErrorCode.LinkedAccountAlreadyClaimed);
                if (other == null && kind != "generic" && me.Link(kind) != null) throw Fail(kind == "android" ? PlayFabErrorCode.DeviceAlreadyLinked : PlayFabErrorCode.AccountAlreadyLinked);
                if (other == null) me.Links.Add(kind + ":" + value);
                return;
            }
            string held = kind == "generic" || value != null ? value : me.Link(kind);
            if (held == null || !me.Links.Remove(kind + ":" + held))
                throw Fail(kind == "android" ? PlayFabErrorCode.DeviceNotLinked : kind == "custom" ? PlayFabErrorCode.CustomIdNotLinked : PlayFabErrorCode.AccountNotLinked);
        }

        public static UserAccountInfo AccountInfo(PlayerRecord p)
        {
            // The Facebook full name is filled with the linked Facebook id in this stub, whereas
            // PlayFab reports the user's name from Facebook.
            string fb = p.Link("facebook"), custom = p.Link("custom"), android = p.Link("android"), ios = p.Link("ios");
            return new UserAccountInfo
            {
                PlayFabId = p.Id, Username = p.Username,
                TitleInfo = new UserTitleInfo { DisplayName = p.DisplayName },
                FacebookInfo = fb == null ? null : new UserFacebookInfo { FacebookId = fb, FullName = fb },
                CustomIdInfo = custom == null ? null : new UserCustomIdInfo { CustomId = custom },
                AndroidDeviceInfo = android == null ? null : new UserAndroidDeviceInfo { AndroidDeviceId = android },
                IosDeviceInfo = ios == null ? null : new UserIosDeviceInfo { IosDeviceId = ios },
            };
        }

        public static GetAccountInfoResult GetAccountInfo(GetAccountInfoRequest r)
        {
            PlayerRecord p = !string.IsNullOrEmpty(r.PlayFabId) ? Player(r.PlayFabId)
                : !string.IsNullOrEmpty(r.TitleDisplayName) ? State.Players.Values.FirstOrDefault(x => x.DisplayName == r.TitleDisplayName)
                : !string.IsNullOrEmpty(r.Username) ? State.Players.Values.FirstOrDefault(x => x.Username == r.Username) : Me;
            if (p == null) throw Fail(PlayFabErrorCode.AccountNotFound, "User not found");
            return new GetAccountInfoResult { AccountInfo = AccountInfo(p) };
        }

        public static UpdateUserTitleDisplayNameResult UpdateDisplayName(UpdateUserTitleDisplayNameRequest r)
        {
            if (r.DisplayName == null || r.DisplayName.Length < 3 || r.DisplayName.Length > 25) throw Fail(PlayFabErrorCode.InvalidParams, "DisplayName must be 3 to 25 characters");
            if (State.Players.Values.Any(x => x.DisplayName == r.DisplayName && x.Id != Session)) throw Fail(PlayFabErrorCode.NameNotAvailable);
            Me.DisplayName = r.DisplayName;
            return new UpdateUserTitleDisplayNameResult { DisplayName = r.DisplayName };
        }

        public static GetPlayFabIDsFromFacebookIDsResult GetIdsFromFacebook(GetPlayFabIDsFromFacebookIDsRequest r)
        {
            return new GetPlayFabIDsFromFacebookIDsResult { Data = (r.FacebookIDs ?? new List<string>()).Select(f => new FacebookPlayFabIdPair { FacebookId = f, PlayFabId = Id(ByLink("facebook:" + f)) }).ToList() };
        }

        public static GetPlayFabIDsFromGenericIDsResult GetIdsFromGeneric(GetPlayFabIDsFromGenericIDsRequest r)
        {
            return new GetPlayFabIDsFromGenericIDsResult { Data = (r.GenericIDs ?? new List<GenericServiceId>()).Select(g => new GenericPlayFabIdPair { GenericId = g, PlayFabId = Id(ByLink("generic:" + g.ServiceName + "/" + g.UserId)) }).ToList() };
        }

        static string Id(PlayerRecord p) { return p == null ? null : p.Id; }

        // ---- data

        public static GetUserDataResult GetUserData(GetUserDataRequest r, bool readOnly)
        {
            var p = string.IsNullOrEmpty(r.PlayFabId) ? Me : Player(r.PlayFabId);
            var d = readOnly ? p.ReadOnly : p.Data;
            return new GetUserDataResult { Data = d.Where(kv => r.Keys == null || r.Keys.Count == 0 || r.Keys.Contains(kv.Key)).ToDictionary(kv => kv.Key, kv => new UserDataRecord { Value = kv.Value }) };
        }

        public static UpdateUserDataResult UpdateUserData(UpdateUserDataRequest r)
        {
            var me = Me;
            if (r.Data != null) foreach (var kv in r.Data) { if (kv.Value == null) me.Data.Remove(kv.Key); else me.Data[kv.Key] = kv.Value; }
            if (r.KeysToRemove != null) foreach (var k in r.KeysToRemove) me.Data.Remove(k);
            return new UpdateUserDataResult();
        }

        public static GetUserCombinedInfoResult GetUserCombinedInfo(GetUserCombinedInfoRequest r)
        {
            var p = string.IsNullOrEmpty(r.PlayFabId) ? Me : Player(r.PlayFabId);
            Recharge(p);
            return new GetUserCombinedInfoResult
            {
                PlayFabId = p.Id,
                AccountInfo = r.GetAccountInfo == true ? AccountInfo(p) : null,
                Data = r.GetUserData == true ? p.Data.ToDictionary(kv => kv.Key, kv => new UserDataRecord { Value = kv.Value }) : null,
                VirtualCurrency = r.GetVirtualCurrency == true ? new Dictionary<string, int>(p.VC) : null,
            };
        }

        public static GetTitleDataResult GetTitleData(GetTitleDataRequest r)
        {
            var all = new Dictionary<string, string>(Seed.TitleData);
            foreach (var kv in State.TitleData) all[kv.Key] = kv.Value;
            return new GetTitleDataResult { Data = all.Where(kv => r.Keys == null || r.Keys.Count == 0 || r.Keys.Contains(kv.Key)).ToDictionary(kv => kv.Key, kv => kv.Value) };
        }

        // Shared groups: a group that does not exist yet reads as empty.
        public static Dictionary<string, string> Group(string id)
        {
            Dictionary<string, string> g;
            if (!State.Groups.TryGetValue(id, out g)) State.Groups[id] = g = new Dictionary<string, string>();
            return g;
        }

        public static GetSharedGroupDataResult GetSharedGroupData(GetSharedGroupDataRequest r)
        {
            if (string.IsNullOrEmpty(r.SharedGroupId)) throw Fail(PlayFabErrorCode.InvalidSharedGroupId);
            Dictionary<string, string> g;
            State.Groups.TryGetValue(r.SharedGroupId, out g);
            g = g ?? new Dictionary<string, string>();
            // Members here is only the text after the first underscore in the group id, unlike
            // PlayFab, which returns the members added to the group.
            string owner = r.SharedGroupId.Substring(r.SharedGroupId.IndexOf('_') + 1);
            return new GetSharedGroupDataResult
            {
                Data = g.Where(kv => r.Keys == null || r.Keys.Contains(kv.Key)).ToDictionary(kv => kv.Key, kv => new SharedGroupDataRecord { Value = kv.Value }),
                Members = r.GetMembers == true ? new List<string> { owner } : null,
            };
        }

        public static UpdateSharedGroupDataResult UpdateSharedGroupData(UpdateSharedGroupDataRequest r)
        {
            if (string.IsNullOrEmpty(r.SharedGroupId)) throw Fail(PlayFabErrorCode.InvalidSharedGroupId);
            var g = Group(r.SharedGroupId);
            if (r.Data != null) foreach (var kv in r.Data) g[kv.Key] = kv.Value;
            if (r.KeysToRemove != null) foreach (var k in r.KeysToRemove) g.Remove(k);
            return new UpdateSharedGroupDataResult();
        }

        // ---- statistics

        public static List<PlayerLeaderboardEntry> Leaderboard(string stat, int start, int max, string around)
        {
            if (string.IsNullOrEmpty(stat) || start < 0 || max < 0 || max > 100) throw Fail(PlayFabErrorCode.InvalidParams);
            var rows = State.Players.Values.Where(p => p.Stats.ContainsKey(stat) || p.Id == around)
                .OrderByDescending(p => p.Stats.TryGetValue(stat, out int v) ? v : 0).ToList();
            if (around != null) start = Math.Max(0, Math.Min(rows.FindIndex(p => p.Id == around) - (max - 1) / 2, rows.Count - max));
            return rows.Skip(start).Take(max).Select((p, i) => new PlayerLeaderboardEntry
            {
                PlayFabId = p.Id, DisplayName = p.DisplayName, Position = start + i,
                StatValue = p.Stats.TryGetValue(stat, out int v) ? v : 0,
            }).ToList();
        }

        // ---- currencies and items

        public static void Recharge(PlayerRecord p)
        {
            foreach (var c in Seed.Currencies.Where(c => c.Value.Seconds > 0))
            {
                long from, step = c.Value.Seconds * 1000L;
                int bal = p.VC[c.Key] = p.VC.TryGetValue(c.Key, out bal) ? bal : c.Value.Initial;
                if (!p.RechargeFrom.TryGetValue(c.Key, out from) || bal >= c.Value.Max) { p.RechargeFrom[c.Key] = Now; continue; }
                long n = (Now - from) / step;
                if (bal + n >= c.Value.Max) { p.VC[c.Key] = c.Value.Max; p.RechargeFrom[c.Key] = Now; }
                else { p.VC[c.Key] = bal + (int)n; p.RechargeFrom[c.Key] = from + n * step; }
            }
        }

        public static int Balance(PlayerRecord p, string code) { Recharge(p); return p.VC.TryGetValue(code, out int b) ? b : 0; }

        // Adds (or subtracts) currency; a balance never goes below zero.
        public static int AddCurrency(PlayerRecord p, string code, int amount)
        {
            if (string.IsNullOrEmpty(code) || !Seed.Currencies.ContainsKey(code)) throw Fail(PlayFabErrorCode.InvalidParams, "Unknown virtual currency " + code);
            int bal = Balance(p, code) + amount;
            if (bal < 0) throw Fail(PlayFabErrorCode.InsufficientFunds, "Insufficient " + code);
            p.VC[code] = bal;
            Recharge(p);
            return p.VC[code];
        }

        public static ModifyUserVirtualCurrencyResult ModifyCurrency(string code, int amount, bool subtract)
        {
            if (amount < 0) throw Fail(PlayFabErrorCode.InvalidParams, "Amount must be positive");
            int bal = AddCurrency(Me, code, subtract ? -amount : amount);
            return new ModifyUserVirtualCurrencyResult { PlayFabId = Session, VirtualCurrency = code, BalanceChange = subtract ? -amount : amount, Balance = bal };
        }

        public static GetUserInventoryResult GetUserInventory()
        {
            var me = Me;
            Recharge(me);
            var times = new Dictionary<string, VirtualCurrencyRechargeTime>();
            foreach (var c in Seed.Currencies.Where(c => c.Value.Seconds > 0))
            {
                bool full = me.VC[c.Key] >= c.Value.Max;
                times[c.Key] = new VirtualCurrencyRechargeTime { RechargeMax = c.Value.Max, SecondsToRecharge = full ? 0 : (int)((me.RechargeFrom[c.Key] + c.Value.Seconds * 1000L - Now + 999) / 1000) };
            }
            return new GetUserInventoryResult { Inventory = me.Items.Select(Instance).ToList(), VirtualCurrency = new Dictionary<string, int>(me.VC), VirtualCurrencyRechargeTimes = times };
        }

        public static ItemInstance Instance(ItemRecord i)
        {
            var c = CatalogItem(i.ItemId);
            return new ItemInstance { ItemId = i.ItemId, ItemInstanceId = i.InstanceId, RemainingUses = i.Uses, ItemClass = c == null ? null : c.ItemClass, DisplayName = c == null ? null : c.DisplayName };
        }

        public static List<CatalogItem> Catalog() { return Seed.Catalog; }
        public static CatalogItem CatalogItem(string id) { return Seed.Catalog.FirstOrDefault(c => c.ItemId == id); }

        public static List<StoreItem> Store(string id)
        {
            List<StoreItem> s;
            if (id == null || !Seed.Stores.TryGetValue(id, out s)) throw Fail(PlayFabErrorCode.InvalidParams, "Store not found");
            return s;
        }

        // Puts an item in the inventory; a stackable one (and any item outside the catalog, such as a card)
        // stacks its uses on the instance already held.
        public static ItemRecord GrantItem(PlayerRecord p, string itemId, int count = 1)
        {
            var c = CatalogItem(itemId);
            uint uses = c == null ? 1 : c.Consumable != null && c.Consumable.UsageCount.HasValue ? c.Consumable.UsageCount.Value : 0;
            var held = c == null || c.IsStackable ? p.Items.FirstOrDefault(i => i.ItemId == itemId) : null;
            if (held != null) held.Uses = (held.Uses ?? 0) + (int)uses * count;
            else p.Items.Add(held = new ItemRecord { ItemId = itemId, InstanceId = NewId(), Uses = uses > 0 ? (int?)(uses * count) : null });
            return held;
        }

        public static PurchaseItemResult PurchaseItem(PurchaseItemRequest r)
        {
            var me = Me;
            var c = CatalogItem(r.ItemId);
            var price = Seed.Stores.Values.SelectMany(s => s).Where(s => s.ItemId == r.ItemId).Select(s => s.VirtualCurrencyPrices).FirstOrDefault() ?? (c == null ? null : c.VirtualCurrencyPrices);
            if (c == null || price == null) throw Fail(PlayFabErrorCode.ItemNotFound, "Item not found: " + r.ItemId);
            string code = r.VirtualCurrency ?? price.Keys.FirstOrDefault();
            if (code == null || !price.ContainsKey(code)) throw Fail(PlayFabErrorCode.WrongVirtualCurrency);
            if (price[code] != r.Price) throw Fail(PlayFabErrorCode.WrongPrice);
            AddCurrency(me, code, -(int)price[code]);
            return new PurchaseItemResult { Items = new List<ItemInstance> { Instance(GrantBundle(me, c)) } };
        }

        // Grants a catalogue item with the currencies it bundles.
        static ItemRecord GrantBundle(PlayerRecord me, CatalogItem c)
        {
            if (c.Bundle != null && c.Bundle.BundledVirtualCurrencies != null)
                foreach (var kv in c.Bundle.BundledVirtualCurrencies) AddCurrency(me, kv.Key, (int)kv.Value);
            return GrantItem(me, c.ItemId);
        }

        public static ConsumeItemResult ConsumeItem(ConsumeItemRequest r)
        {
            var me = Me;
            var i = me.Items.FirstOrDefault(x => x.InstanceId == r.ItemInstanceId);
            if (i == null) throw Fail(PlayFabErrorCode.ItemNotOwned, "Item not owned: " + r.ItemInstanceId);
            if (r.ConsumeCount <= 0) throw Fail(PlayFabErrorCode.InvalidParams);
            if (i.Uses == null || i.Uses < r.ConsumeCount) throw Fail(PlayFabErrorCode.NoRemainingUses);
            i.Uses -= r.ConsumeCount;
            if (i.Uses == 0) me.Items.Remove(i);
            return new ConsumeItemResult { ItemInstanceId = i.InstanceId, RemainingUses = i.Uses.Value };
        }

        // A receipt is taken when it is well formed (Google: JSON with a signature; Apple: any data); a Google one grants the
        // catalogue item its productId names, with the currencies that item bundles.
        public static void ValidateReceipt(string receipt, string signature, bool google)
        {
            // Any non-empty Apple receipt and any Google receipt that is a JSON object with a
            // non-empty signature pass here; PlayFab checks receipts with the store itself, and
            // this stub does no such check.
            bool ok = !string.IsNullOrEmpty(receipt);
            JsonElement root = default;
            try { ok = ok && (!google || !string.IsNullOrEmpty(signature) && (root = JsonDocument.Parse(receipt).RootElement).ValueKind == JsonValueKind.Object); }
            catch (JsonException) { ok = false; }
            if (!ok) throw Fail(PlayFabErrorCode.InvalidParams, "Invalid receipt");
            if (!google) return;
            var c = CatalogItem(root.TryGetProperty("productId", out var id) ? id.ToString() : null);
            if (c == null) throw Fail(PlayFabErrorCode.ItemNotFound, "Item not found");
            GrantBundle(Me, c);
        }

        // ---- PlayFab friends

        public static AddFriendResult AddFriend(string id)
        {
            var me = Me;
            Player(id);
            if (id == me.Id) throw Fail(PlayFabErrorCode.InvalidParams, "Cannot add oneself");
            if (me.Friends.Contains(id)) throw Fail(PlayFabErrorCode.UsersAlreadyFriends);
            me.Friends.Add(id);
            return new AddFriendResult { Created = true };
        }

        public static GetFriendsListResult GetFriendsList()
        {
            return new GetFriendsListResult { Friends = Me.Friends.Where(State.Players.ContainsKey).Select(f =>
            {
                var a = AccountInfo(State.Players[f]);
                return new FriendInfo { FriendPlayFabId = f, Username = a.Username, TitleDisplayName = a.TitleInfo.DisplayName, FacebookInfo = a.FacebookInfo };
            }).ToList() };
        }
    }
}
