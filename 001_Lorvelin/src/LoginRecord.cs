using System;

public class LocalSerializationContext
{

    public System.IO.BinaryWriter writer;

    public System.IO.BinaryReader reader;

    public int version;
}
public class LocalDataConfig
{
}
/// <summary>
/// One stored login. Fields are written as length-prefixed strings in a fixed order, and
/// Deserialize must read them in that same order, so new fields go at the end on both sides.
/// </summary>
public class LoginRecord : ILocalSerializable
{
    #region field
    public string channel = string.Empty;

    //  internal id, unique
    public string internalId = string.Empty;

    //  userid in channel
    public string userid = string.Empty;

    //  username in channel
    public string username = string.Empty;

    // only use in offline mode
    public string password = string.Empty;

    // token in channel
    public string token = string.Empty;

    // record date
    public System.DateTime date = System.DateTime.Now;

    public string channeldata = string.Empty;
    #endregion

    #region serialization
    public void Serialize(LocalSerializationContext context)
    {
        // Null fields are written as empty strings, so they come back as empty, not null.
        context.writer.Write(channel ?? string.Empty);
        context.writer.Write(internalId ?? string.Empty);
        context.writer.Write(userid ?? string.Empty);
        context.writer.Write(username ?? string.Empty);
        context.writer.Write(password ?? string.Empty);
        context.writer.Write(token ?? string.Empty);
        // The date is stored as text and read back with DateTime.TryParse; text it cannot parse
        // leaves the date at its default.
        context.writer.Write(date.ToString());
        context.writer.Write(channeldata ?? string.Empty);
    }

    public void Deserialize(LocalSerializationContext context)
    {
        this.channel = context.reader.ReadString();
        this.internalId = context.reader.ReadString();
        this.userid = context.reader.ReadString();
        this.username = context.reader.ReadString();
        this.password = context.reader.ReadString();
        this.token = context.reader.ReadString();
        string datestr = context.reader.ReadString();
        System.DateTime.TryParse(datestr, out this.date);
        this.channeldata = context.reader.ReadString();
    }
    #endregion
}
