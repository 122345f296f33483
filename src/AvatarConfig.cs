/// <summary>
/// Parsed avatar entry holding its UUID, image source and attached condition.
/// </summary>
public class AvatarConfig
{
    public string UUID;
    public AvatarCondition Condition;
    public string Source;
}
