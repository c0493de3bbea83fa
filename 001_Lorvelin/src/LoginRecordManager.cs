using System.IO;
using UnityEngine;

/// <summary>
/// The last login, kept as one file; WriteFile and ReadFile also store the profiles.
/// </summary>
public class LoginRecordManager
{
    public static readonly LoginRecordManager instance = new LoginRecordManager();

    private const int Version = 1;

    private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "login.dat"); } }

    /// <summary>
    /// Null when no record is stored.
    /// </summary>
    public LoginRecord Load()
    {
        LoginRecord record = new LoginRecord();
        return ReadFile(FilePath, record) ? record : null;
    }

    public void Save(LoginRecord record)
    {
        WriteFile(FilePath, record);
    }

    public void Delete()
    {
        File.Delete(FilePath);
    }

    public static void WriteFile(string path, ILocalSerializable data)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        using (BinaryWriter writer = new BinaryWriter(File.Create(path)))
        {
            writer.Write(Version);
            data.Serialize(new LocalSerializationContext { writer = writer, version = Version });
        }
    }

    /// <summary>
    /// False when the file is missing or cannot be read back.
    /// </summary>
    public static bool ReadFile(string path, ILocalSerializable data)
    {
        if (!File.Exists(path))
            return false;
        try
        {
            using (BinaryReader reader = new BinaryReader(File.OpenRead(path)))
            {
                data.Deserialize(new LocalSerializationContext { reader = reader, version = reader.ReadInt32() });
            }
            return true;
        }
        catch (IOException) { return false; }
        catch (System.FormatException) { return false; }
    }
}
