/*
 * Writes the player's state to a binary stream and reads it back in the same order: eight ints,
 * the recharge time, three flags, then each map as a count followed by its entries, the equipped
 * powers and the two battle maps. Nothing in the stream names a field, so Deserialize must read
 * exactly what Serialize writes. Adding, removing or reordering one value changes both methods.
 * Maps are rebuilt as new dictionaries on read.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// The player's game state. Mails, inventory, chapter box records and the login reward are read
/// from the server at every login and are not stored.
/// </summary>
public class GameInfo : ILocalSerializable
{
    public int gold;
    public int gem;
    public int energy;
    public int onlineEnergy;
    public int experience;
    public int level;
    public int duelpoint;
    public int eventDailySoloPoint;
    public long lastEnergyRechargeTime;
    public bool hasNewLorvelin;
    public bool hasNewPower;
    public bool hasRatedGame;

    public Dictionary<int, PVEProgressInfo> pveProgressInfos = new Dictionary<int, PVEProgressInfo>();
    public Dictionary<string, LorvelinInfo> lorvelinInfos = new Dictionary<string, LorvelinInfo>();
    public Dictionary<string, PowerInfo> powerInfos = new Dictionary<string, PowerInfo>();
    public Dictionary<string, SymbolInfo> symbolInfos = new Dictionary<string, SymbolInfo>();
    public PowerEquipedInfo powerEquipedInfos = new PowerEquipedInfo();
    public Dictionary<string, PVPBattleInfo> pvpBattleInfos = new Dictionary<string, PVPBattleInfo>();
    public Dictionary<string, PVPBattleInfo> pvpBattleRecords = new Dictionary<string, PVPBattleInfo>();

    public Dictionary<string, MailInfo> mailInfos = new Dictionary<string, MailInfo>();
    public Dictionary<string, InventoryItem> inventoryItems = new Dictionary<string, InventoryItem>();
    public Dictionary<int, PVEChapterRewardRecordInfo> pveChapterRewardRecords = new Dictionary<int, PVEChapterRewardRecordInfo>();
    public LoginRewardInfo loginRewardInfo = new LoginRewardInfo();

    public void Serialize(LocalSerializationContext context)
    {
        var w = context.writer;
        // This order must match the eight reads in Deserialize.
        foreach (int v in new[] { gold, gem, energy, onlineEnergy, experience, level, duelpoint, eventDailySoloPoint })
            w.Write(v);
        w.Write(lastEnergyRechargeTime);
        w.Write(hasNewLorvelin);
        w.Write(hasNewPower);
        w.Write(hasRatedGame);
        // Each progress entry writes its key, eight ints and then locked; the reader takes the key
        // first and then the value.
        WriteMap(context, pveProgressInfos, (k, p) =>
        {
            foreach (int v in new[] { k, p.chapter, p.level, p.missionId, p.score, p.star, p.starRecord, p.itemCount, p.comboCount })
                w.Write(v);
            w.Write(p.locked);
        });
        // Only id and level are written, not the key, so on read an entry is stored under its id.
        WriteMap(context, lorvelinInfos, (k, l) => { w.Write(l.id); w.Write(l.level); });
        WriteMap(context, powerInfos, (k, p) => p.Serialize(context));
        WriteMap(context, symbolInfos, (k, s) => s.Serialize(context));
        powerEquipedInfos.Serialize(context);
        // The key is written before the value, because on read it is not taken from the value.
        WriteMap(context, pvpBattleInfos, (k, b) => { w.Write(k); b.Serialize(context); });
        WriteMap(context, pvpBattleRecords, (k, b) => { w.Write(k); b.Serialize(context); });
    }

    public void Deserialize(LocalSerializationContext context)
    {
        var r = context.reader;
        gold = r.ReadInt32(); gem = r.ReadInt32(); energy = r.ReadInt32(); onlineEnergy = r.ReadInt32();
        experience = r.ReadInt32(); level = r.ReadInt32(); duelpoint = r.ReadInt32(); eventDailySoloPoint = r.ReadInt32();
        lastEnergyRechargeTime = r.ReadInt64();
        hasNewLorvelin = r.ReadBoolean();
        hasNewPower = r.ReadBoolean();
        hasRatedGame = r.ReadBoolean();
        pveProgressInfos = ReadMap(context, () =>
        {
            int key = r.ReadInt32();
            var p = new PVEProgressInfo
            {
                chapter = r.ReadInt32(), level = r.ReadInt32(), missionId = r.ReadInt32(), score = r.ReadInt32(),
                star = r.ReadInt32(), starRecord = r.ReadInt32(), itemCount = r.ReadInt32(), comboCount = r.ReadInt32(),
                locked = r.ReadBoolean()
            };
            return new KeyValuePair<int, PVEProgressInfo>(key, p);
        });
        lorvelinInfos = ReadMap(context, () =>
        {
            // C# evaluates arguments left to right, so the string id is read before the int level,
            // as they were written.
            var l = new LorvelinInfo(r.ReadString(), r.ReadInt32());
            return new KeyValuePair<string, LorvelinInfo>(l.id, l);
        });
        powerInfos = ReadMap(context, () => Read(context, new PowerInfo(), p => p.id));
        symbolInfos = ReadMap(context, () => Read(context, new SymbolInfo(), s => s.id));
        powerEquipedInfos.Deserialize(context);
        // The key is read first and captured, then the value is read after it.
        pvpBattleInfos = ReadMap(context, () => { string k = r.ReadString(); return Read(context, new PVPBattleInfo(), b => k); });
        pvpBattleRecords = ReadMap(context, () => { string k = r.ReadString(); return Read(context, new PVPBattleInfo(), b => k); });
    }

    private static void WriteMap<K, V>(LocalSerializationContext context, Dictionary<K, V> map, Action<K, V> write)
    {
        context.writer.Write(map.Count);
        foreach (var pair in map)
            write(pair.Key, pair.Value);
    }

    private static Dictionary<K, V> ReadMap<K, V>(LocalSerializationContext context, Func<KeyValuePair<K, V>> read)
    {
        var map = new Dictionary<K, V>();
        // The count comes first; zero or a negative count gives an empty map.
        for (int i = context.reader.ReadInt32(); i > 0; i--)
        {
            var pair = read();
            // A repeated key keeps the last value read.
            map[pair.Key] = pair.Value;
        }
        return map;
    }

    /// <summary>
    /// The value is deserialized first, and its key is then taken from the filled value.
    /// </summary>
    private static KeyValuePair<string, V> Read<V>(LocalSerializationContext context, V value, Func<V, string> key) where V : ILocalSerializable
    {
        value.Deserialize(context);
        return new KeyValuePair<string, V>(key(value), value);
    }
}
