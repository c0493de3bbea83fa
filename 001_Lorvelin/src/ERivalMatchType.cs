/// <summary>
/// Rival match kinds; Bot is the only value and the default.
/// </summary>
public enum ERivalMatchType
{
    Bot,
}
