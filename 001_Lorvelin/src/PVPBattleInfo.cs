/*
 * Holds the record of one PVP match between an attacker and a defender, and saves it to or
 * restores it from a local binary stream through ILocalSerializable. Serialize and Deserialize
 * must walk the same fields in the same order: match identity, the attacker block, the defender
 * block, timestamps and ids, then four level lists. Each list is written as an Int32 count
 * followed by its items. On reading, winnerId is worked out from the two scores rather than kept
 * from the stream.
 */
using System.Collections.Generic;

public class PVPBattleInfo : ILocalSerializable {

    /// <summary>
    /// The portraits, rewardItems, rewardDuelPoint and themeId are not written or read by the
    /// serializer, so after Deserialize they keep whatever the instance already held.
    /// </summary>
    public string attackerPortrait { get; set; }

    public string defenderPortrait { get; set; }
    
    public List<ItemInfo> rewardItems { get; set; }

    public int rewardDuelPoint { get; set; }

    public List<int> attackerDobblesLevel { get; set; }

    public List<int> attackerPowersLevel { get; set; }

    public List<int> defenderDobblesLevel { get; set; }

    public List<int> defenderPowersLevel { get; set; }

    public int themeId { get; set; }

    public string id { get; set; }

    public int gameId { get; set; }

    public PVPBattleType BattleType { get; set; }

    public string attackerId { get; set; }

    public string attackerName { get; set; }

    public int attackerLevel { get; set; }

    public int attackerScore { get; set; }

    public List<string> attackerDobbles { get; set; }

    public List<string> attackerPowers { get; set; }

    public int attackerDuelPointVersion { get; set; }

    // 攻击方段位分
    public int attackerDuelPoint { get; set; }

    public string defenderId { get; set; }

    public string defenderName { get; set; }

    public int defenderLevel { get; set; }

    public int defenderScore { get; set; }

    public List<string> defenderDobbles { get; set; }

    public List<string> defenderPowers { get; set; }

    public int defenderDuelPointVersion { get; set; }

    // 防守方段位分
    public int defenderDuelPoint { get; set; }

    public long startTimestamp { get; set; }

    public long endTimestamp { get; set; }

    /// <summary>
    /// After Deserialize this holds the id derived from the scores, or empty for a draw or an unset
    /// score.
    /// </summary>
    public string winnerId { get; set; }

    public string rivalId { get; set; }

    /// <summary>
    /// Every list starts non-null, so Serialize can read Count and Deserialize can Clear without
    /// null checks. Scores start at -1, the value Deserialize treats as unset, and they then
    /// produce an empty winnerId.
    /// </summary>
    public PVPBattleInfo() {
        this.id = string.Empty;
        this.gameId = 0;
        this.BattleType = PVPBattleType.NormalBattle;

        this.attackerId = string.Empty;
        this.attackerPortrait = string.Empty;
        this.attackerName = string.Empty;
        this.attackerLevel = 0;
        this.attackerScore = -1;
        this.attackerDuelPoint = 0;
        this.attackerDuelPointVersion = 0;
        this.attackerDobbles = new List<string>();
        this.attackerPowers = new List<string>();

        this.defenderId = string.Empty;
        this.defenderPortrait = string.Empty;
        this.defenderName = string.Empty;
        this.defenderLevel = 0;
        this.defenderScore = -1;
        this.defenderDuelPoint = 0;
        this.defenderDuelPointVersion = 0;
        this.defenderDobbles = new List<string>();
        this.defenderPowers = new List<string>();

        this.startTimestamp = 0;
        this.endTimestamp = 0;
        this.winnerId = string.Empty;
        this.rivalId = string.Empty;

        this.attackerDobblesLevel = new List<int>();
        this.attackerPowersLevel = new List<int>();
        this.defenderDobblesLevel = new List<int>();
        this.defenderPowersLevel = new List<int>();

        rewardItems = new List<ItemInfo>();
        rewardDuelPoint = 0;
    }

    #region ILocalSerializable implementation

    /// <summary>
    /// Writes fields in a fixed order that Deserialize reads back one for one. Inserting, removing
    /// or reordering a write here without the matching read change shifts every later value in the
    /// stream.
    /// </summary>
    public void Serialize(LocalSerializationContext context) {
        var count = 0;

        context.writer.Write(this.id);
        context.writer.Write(this.gameId);
        // The enum goes out as its Int32 value. Reading casts it back without a range check, so an
        // unknown number becomes an undefined PVPBattleType value rather than an error.
        context.writer.Write((int)this.BattleType);

        context.writer.Write(attackerId);
        context.writer.Write(attackerName);
        context.writer.Write(attackerLevel);
        context.writer.Write(attackerScore);
        context.writer.Write(attackerDuelPoint);
        context.writer.Write(attackerDuelPointVersion);

        // Each list is preceded by its Int32 count, so an empty list writes only a 0 and reading
        // it back yields an empty list.
        count = attackerDobbles.Count;
        context.writer.Write(count);
        for (int i = 0; i < count; i++) {
            context.writer.Write(attackerDobbles[i]);
        }

        count = attackerPowers.Count;
        context.writer.Write(count);
        for (int i = 0; i < count; i++) {
            context.writer.Write(attackerPowers[i]);
        }

        context.writer.Write(defenderId);
        context.writer.Write(defenderName);
        context.writer.Write(defenderLevel);
        context.writer.Write(defenderScore);
        context.writer.Write(defenderDuelPoint);
        context.writer.Write(defenderDuelPointVersion);

        count = defenderDobbles.Count;
        context.writer.Write(count);
        for (int i = 0; i < count; i++) {
            context.writer.Write(defenderDobbles[i]);
        }

        count = defenderPowers.Count;
        context.writer.Write(count);
        for (int i = 0; i < count; i++) {
            context.writer.Write(defenderPowers[i]);
        }

        // The timestamps are written as Int64, so the reader must use ReadInt64 for them, not
        // ReadInt32.
        context.writer.Write(startTimestamp);
        context.writer.Write(endTimestamp);
        context.writer.Write(winnerId);
        context.writer.Write(rivalId);

        count = attackerDobblesLevel.Count;
        context.writer.Write(count);
        for (int i = 0; i < count; i++) {
            context.writer.Write(attackerDobblesLevel[i]);
        }

        count = attackerPowersLevel.Count;
        context.writer.Write(count);
        for (int i = 0; i < count; i++) {
            context.writer.Write(attackerPowersLevel[i]);
        }

        count = defenderDobblesLevel.Count;
        context.writer.Write(count);
        for (int i = 0; i < count; i++) {
            context.writer.Write(defenderDobblesLevel[i]);
        }

        count = defenderPowersLevel.Count;
        context.writer.Write(count);
        for (int i = 0; i < count; i++) {
            context.writer.Write(defenderPowersLevel[i]);
        }
    }

    /// <summary>
    /// Reads into this existing instance in the exact order Serialize wrote. A stream that ends
    /// early makes the reader throw and leaves the object partly filled.
    /// </summary>
    public void Deserialize(LocalSerializationContext context) {
        var count = 0;

        id = context.reader.ReadString();
        gameId = context.reader.ReadInt32();
        BattleType = (PVPBattleType)context.reader.ReadInt32();

        attackerId = context.reader.ReadString();
        attackerName = context.reader.ReadString();
        attackerLevel = context.reader.ReadInt32();
        attackerScore = context.reader.ReadInt32();
        attackerDuelPoint = context.reader.ReadInt32();
        attackerDuelPointVersion = context.reader.ReadInt32();

        count = context.reader.ReadInt32();
        // Each list is cleared before filling, so deserializing into a reused instance replaces
        // its items instead of appending to them.
        attackerDobbles.Clear();
        for (int i = 0; i < count; i++) {
            attackerDobbles.Add(context.reader.ReadString());
        }

        count = context.reader.ReadInt32();
        attackerPowers.Clear();
        for (int i = 0; i < count; i++) {
            attackerPowers.Add(context.reader.ReadString());
        }

        defenderId = context.reader.ReadString();
        defenderName = context.reader.ReadString();
        defenderLevel = context.reader.ReadInt32();
        defenderScore = context.reader.ReadInt32();
        defenderDuelPoint = context.reader.ReadInt32();
        defenderDuelPointVersion = context.reader.ReadInt32();

        count = context.reader.ReadInt32();
        defenderDobbles.Clear();
        for (int i = 0; i < count; i++) {
            defenderDobbles.Add(context.reader.ReadString());
        }

        count = context.reader.ReadInt32();
        defenderPowers.Clear();
        for (int i = 0; i < count; i++) {
            defenderPowers.Add(context.reader.ReadString());
        }

        startTimestamp = context.reader.ReadInt64();

        endTimestamp = context.reader.ReadInt64();
        winnerId = context.reader.ReadString();
        // winnerId is read here only to keep the stream position in step. The block below then
        // overwrites it.
        rivalId = context.reader.ReadString();

        // The winner is derived from the scores. Any negative score, which covers the -1 default,
        // gives no winner, and so do equal scores; otherwise the higher score wins. For example,
        // attacker 3 and defender 1 gives attackerId, 2 and 2 gives empty, and -1 and 5 gives
        // empty.
        if (defenderScore < 0 || attackerScore < 0) {
            winnerId = string.Empty;
        }
        else if (defenderScore == attackerScore) {
            winnerId = string.Empty;
        }
        else if (defenderScore < attackerScore) {
            winnerId = attackerId;
        }
        else {
            winnerId = defenderId;
        }

        // The level lists follow the ids in the stream, matching the last four blocks of
        // Serialize.
        count = context.reader.ReadInt32();
        attackerDobblesLevel.Clear();
        for (int i = 0; i < count; i++) {
            attackerDobblesLevel.Add(context.reader.ReadInt32());
        }

        count = context.reader.ReadInt32();
        attackerPowersLevel.Clear();
        for (int i = 0; i < count; i++) {
            attackerPowersLevel.Add(context.reader.ReadInt32());
        }

        count = context.reader.ReadInt32();
        defenderDobblesLevel.Clear();
        for (int i = 0; i < count; i++) {
            defenderDobblesLevel.Add(context.reader.ReadInt32());
        }

        count = context.reader.ReadInt32();
        defenderPowersLevel.Clear();
        for (int i = 0; i < count; i++) {
            defenderPowersLevel.Add(context.reader.ReadInt32());
        }

    }

    #endregion
}
