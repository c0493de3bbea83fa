/*
 * Defines small data holders for user, rival, ranking and equipment state. Some of them save
 * themselves to a local binary stream with paired Serialize and Deserialize methods. Each pair
 * writes and reads its fields in one fixed order, so the two methods must change together. The
 * classes without these methods are plain field holders with no stream form.
 */
using System.Collections.Generic;

public class PVPRivalInfo {
    public string rivalId;
    public int statValue;
    public int position;
    public int rivalLevel;
    public int rivalDuelPoint;
    public string rivalName;
}

public class PowerEquipedInfo {

    public string lorvelin = string.Empty;
    public Dictionary<int, int> powers = new Dictionary<int, int>();
    public bool isFirstLorvelin = true;
    public bool isFirstPower = true;
    public bool isSecondPower = true;

    /// <summary>
    /// PowerEquipedInfo is not declared ILocalSerializable but uses the same method shape. Callers
    /// must invoke these methods directly.
    /// </summary>
    public void Serialize(LocalSerializationContext context) {

        var count = 0;

        context.writer.Write(lorvelin);

        // The dictionary goes out as a count followed by key/value Int32 pairs in enumeration
        // order. The reader rebuilds it pair by pair, so the order of entries does not matter.
        count = powers.Count;
        context.writer.Write(count);
        foreach (var pi in powers) {
            context.writer.Write(pi.Key);
            context.writer.Write(pi.Value);
        }

        context.writer.Write(isFirstLorvelin);
        context.writer.Write(isFirstPower);
        context.writer.Write(isSecondPower);
    }

    public void Deserialize(LocalSerializationContext context) {

        var count = 0;

        lorvelin = context.reader.ReadString();
        count = context.reader.ReadInt32();
        powers.Clear();
        for (int i = 0; i < count; i++) {
            var k = context.reader.ReadInt32();
            var v = context.reader.ReadInt32();
            // Dictionary.Add throws if the stream holds the same key twice. A dictionary written
            // by Serialize cannot contain such a repeat.
            powers.Add(k, v);
        }

        // The three flags are read back in the order they were written, after the powers block.
        isFirstLorvelin = context.reader.ReadBoolean();
        isFirstPower = context.reader.ReadBoolean();
        isSecondPower = context.reader.ReadBoolean();
    }

}

public class PowerInfo : ILocalSerializable {
    public string id = string.Empty;
    public int level = 1;

    /// <summary>
    /// The defaults give an empty id at level 1, matching the field initializers.
    /// </summary>
    public PowerInfo(string id = "", int level = 1) {
        this.id = id;
        this.level = level;
    }

    public void Serialize(LocalSerializationContext context) {
        context.writer.Write(id);
        context.writer.Write(level);
    }

    public void Deserialize(LocalSerializationContext context) {
        id = context.reader.ReadString();
        level = context.reader.ReadInt32();
    }
}

public class ProfileInfo : ILocalSerializable {
    public bool needSync;
    public string deviceId = string.Empty;

    public ProfileInfo() {
        needSync = false;
    }

    /// <summary>
    /// needSync comes first, then deviceId. Deserialize relies on this order.
    /// </summary>
    public void Serialize(LocalSerializationContext context) {
        context.writer.Write(needSync);
        context.writer.Write(deviceId);
    }

    public void Deserialize(LocalSerializationContext context) {
        needSync = context.reader.ReadBoolean();
        deviceId = context.reader.ReadString();
    }
}

public class SimplifiedPlayerInfo {
    public string id;
    public string nickName;
    public string iconId;
    public string iconUrl;
    public int duelPoint;
}

public class SymbolInfo : ILocalSerializable {
    public string id = string.Empty;
    public int level = 1;

    public void Serialize(LocalSerializationContext context) {
        context.writer.Write(id);
        context.writer.Write(level);
    }

    public void Deserialize(LocalSerializationContext context) {
        id = context.reader.ReadString();
        level = context.reader.ReadInt32();
    }
}

public class UserAccount : ILocalSerializable {
    public bool authenticated;
    public string id = string.Empty;
    public string username = string.Empty;
    public string password = string.Empty;

    /// <summary>
    /// A new account counts as authenticated, and Deserialize replaces the flag with the stored
    /// value.
    /// </summary>
    public UserAccount() {
        id = string.Empty;
        username = string.Empty;
        password = string.Empty;
        authenticated = true;
    }

    /// <summary>
    /// The flag is written after the three strings, so a reader must take three strings before the
    /// boolean.
    /// </summary>
    public void Serialize(LocalSerializationContext context) {
        context.writer.Write(id);
        context.writer.Write(username);
        context.writer.Write(password);
        context.writer.Write(authenticated);
    }

    public void Deserialize(LocalSerializationContext context) {
        id = context.reader.ReadString();
        username = context.reader.ReadString();
        password = context.reader.ReadString();
        authenticated = context.reader.ReadBoolean();
    }
}

public class UserEventRankInfo {
    public int rank;
    public int score;
    public string userId = string.Empty;
    public string nickName = string.Empty;
}

public class UserInfo : ILocalSerializable {
    public string nickname = string.Empty;
    public string iconId = string.Empty;
    public string iconUrl = string.Empty;

    public UserInfo() {
        nickname = string.Empty;
        iconId = string.Empty;
        iconUrl = string.Empty;
    }

    /// <summary>
    /// Writes the three strings in declaration order, and Deserialize reads them back in the same
    /// order.
    /// </summary>
    public void Serialize(LocalSerializationContext context) {
        context.writer.Write(nickname);
        context.writer.Write(iconId);
        context.writer.Write(iconUrl);
    }

    public void Deserialize(LocalSerializationContext context) {
        nickname = context.reader.ReadString();
        iconId = context.reader.ReadString();
        iconUrl = context.reader.ReadString();
    }
}

public class UserLadderInfo {
    public int rank;
    public int duelPoint;
    public string userId = string.Empty;
    public string iconId = string.Empty;
    public string nickName = string.Empty;
}

public class UserMMRRankInfo {
    public int rank;
    public int mmr;
    public string userId = string.Empty;
    public string nickName = string.Empty;
}
