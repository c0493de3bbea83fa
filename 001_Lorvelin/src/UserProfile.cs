/// <summary>
/// Groups account, user, game and profile data, and persists them as one record by delegating to
/// each part in a fixed order.
/// </summary>
public class UserProfile : ILocalSerializable
{
    #region field
    public UserAccount account = new UserAccount();

    public UserInfo userInfo = new UserInfo();

    public GameInfo gameInfo = new GameInfo();

    public ProfileInfo profileInfo = new ProfileInfo();
    #endregion

    #region current
    public static UserProfile current = null;
    #endregion

    #region serialization
    public void Serialize(LocalSerializationContext context)
    {
        this.account.Serialize(context);
        this.userInfo.Serialize(context);
        this.gameInfo.Serialize(context);
        this.profileInfo.Serialize(context);
    }

    public void Deserialize(LocalSerializationContext context)
    {
        // Reads in the same order Serialize writes, since the stream carries no field markers.
        this.account.Deserialize(context);
        this.userInfo.Deserialize(context);
        this.gameInfo.Deserialize(context);
        this.profileInfo.Deserialize(context);
    }
    #endregion
}
