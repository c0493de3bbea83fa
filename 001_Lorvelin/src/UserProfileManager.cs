using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// Keeps profiles as files under persistentDataPath/&lt;titleId&gt;/, one per account id, plus the
/// device profile used offline. Item changes raise GoldChanged, GemChanged, EnergyChanged,
/// DuelPointChanged, LorvelinUnlocked and PowerUnlocked.
/// </summary>
public class UserProfileManager
{
    public static readonly UserProfileManager instance = new UserProfileManager();

    private const string DeviceKey = "device";
    private string titleId = string.Empty;

    public UserProfile deviceProfile { get; private set; }

    public int energy { get { return UserProfile.current.gameInfo.energy; } }

    public int gold
    {
        get { return UserProfile.current.gameInfo.gold; }
        set { SetValue(ItemType.Gold, value); }
    }

    private string Folder { get { return Path.Combine(Application.persistentDataPath, titleId); } }

    public void Initialize(string titleId)
    {
        this.titleId = titleId ?? string.Empty;
        deviceProfile = Load(DeviceKey) ?? CreateDefaultProfile();
    }

    /// <summary>
    /// A new player's profile: every mission of the game's chapters, the first open and the rest locked, and full energy from now.
    /// </summary>
    public UserProfile CreateDefaultProfile()
    {
        UserProfile profile = new UserProfile();
        if (PVEDataManager.instance.chapterList.Count == 0)
            PVEDataManager.instance.LoadXml();
        foreach (BattleData data in PVEDataManager.instance.chapterList.SelectMany(chapter => chapter))
            profile.gameInfo.pveProgressInfos[data.missionId] = new PVEProgressInfo { missionId = data.missionId, chapter = data.chapter, level = data.level, locked = profile.gameInfo.pveProgressInfos.Count > 0 };
        GameConfig.LoadXml();
        profile.gameInfo.energy = GameConfig.GetValue<int>("EnergyMax");
        profile.gameInfo.lastEnergyRechargeTime = TimeUtility.timeStampUTC;
        return profile;
    }

    /// <summary>
    /// Null when no profile is stored for this id or the file cannot be read.
    /// </summary>
    public UserProfile Load(string id)
    {
        UserProfile profile = new UserProfile();
        return LoginRecordManager.ReadFile(ProfilePath(id), profile) ? profile : null;
    }

    public void Save()
    {
        if (UserProfile.current != null && UserProfile.current != deviceProfile)
        {
            LoginRecordManager.WriteFile(ProfilePath(UserProfile.current.account.id), UserProfile.current);
        }
        if (deviceProfile != null)
        {
            LoginRecordManager.WriteFile(ProfilePath(DeviceKey), deviceProfile);
        }
    }

    public void UpdateGem(int gem) { SetValue(ItemType.Gem, gem); }
    public void ModifyGem(int delta) { SetValue(ItemType.Gem, UserProfile.current.gameInfo.gem + delta); }
    public void UpdateEnergy(int energy) { SetValue(ItemType.Energy, energy); }
    public void ModifyEnergy(int delta) { SetValue(ItemType.Energy, UserProfile.current.gameInfo.energy + delta); }

    /// <summary>
    /// Server grants: currency counts are the new totals.
    /// </summary>
    public void UpdateItems(List<ItemInfo> items) { ApplyItems(items, false); }

    /// <summary>
    /// Local grants: currency counts are added.
    /// </summary>
    public void ModifyItems(List<ItemInfo> items) { ApplyItems(items, true); }

    /// <summary>
    /// Each item replaces the entry of its uid; a count of zero or less removes it.
    /// </summary>
    public void UpdateInventory(List<InventoryItem> items)
    {
        foreach (InventoryItem item in items)
        {
            // The server's stack replaces one granted on the device (keyed by the item's id, as ModifyItems keys it).
            if (item.uid != item.id) UserProfile.current.gameInfo.inventoryItems.Remove(item.id);
            if (item.count > 0)
                UserProfile.current.gameInfo.inventoryItems[item.uid] = item;
            else
                UserProfile.current.gameInfo.inventoryItems.Remove(item.uid);
        }
    }

    private void ApplyItems(List<ItemInfo> items, bool add)
    {
        GameInfo info = UserProfile.current.gameInfo;
        foreach (ItemInfo item in items)
        {
            switch (item.type)
            {
                case ItemType.Lorvelin:
                    if (!info.lorvelinInfos.ContainsKey(item.id))
                    {
                        info.lorvelinInfos[item.id] = new LorvelinInfo(item.id, 1);
                        info.hasNewLorvelin = true;
                        EventDispatcher.Instance.DispatchEvent("LorvelinUnlocked", item.id);
                    }
                    break;
                case ItemType.Power:
                    if (!info.powerInfos.ContainsKey(item.id))
                    {
                        info.powerInfos[item.id] = new PowerInfo(item.id, 1);
                        info.hasNewPower = true;
                        EventDispatcher.Instance.DispatchEvent("PowerUnlocked", item.id);
                    }
                    break;
                case ItemType.Symbol:
                    if (!info.symbolInfos.ContainsKey(item.id))
                        info.symbolInfos[item.id] = new SymbolInfo { id = item.id };
                    break;
                case ItemType.LorvelinCard:
                case ItemType.PowerCard:
                    // A card joins the held stack of its kind, or a new one under the card's id.
                    InventoryItem held = info.inventoryItems.Values.FirstOrDefault(i => i.id == item.id);
                    if (held == null)
                        info.inventoryItems[item.id] = held = new InventoryItem { uid = item.id, id = item.id };
                    held.count = add ? held.count + item.count : item.count;
                    break;
                default:
                    int? current = GetValue(item.type);
                    if (current != null)
                        SetValue(item.type, add ? current.Value + item.count : item.count);
                    break;
            }
        }
    }

    private int? GetValue(ItemType type)
    {
        GameInfo info = UserProfile.current.gameInfo;
        switch (type)
        {
            case ItemType.Gold: return info.gold;
            case ItemType.Gem: return info.gem;
            case ItemType.Energy: return info.energy;
            case ItemType.OnlineEnergy: return info.onlineEnergy;
            case ItemType.Experience: return info.experience;
            case ItemType.DuelPoint: return info.duelpoint;
            default: return null;
        }
    }

    private void SetValue(ItemType type, int value)
    {
        GameInfo info = UserProfile.current.gameInfo;
        switch (type)
        {
            case ItemType.Gold: info.gold = value; break;
            case ItemType.Gem: info.gem = value; break;
            case ItemType.Energy: info.energy = value; break;
            case ItemType.OnlineEnergy: info.onlineEnergy = value; return;
            case ItemType.Experience: info.experience = value; return;
            case ItemType.DuelPoint: info.duelpoint = value; break;
        }
        EventDispatcher.Instance.DispatchEvent(type + "Changed", value);
    }

    private string ProfilePath(string id)
    {
        return Path.Combine(Folder, "profile_" + MD5Helper.GetHash(id ?? string.Empty) + ".dat");
    }
}
