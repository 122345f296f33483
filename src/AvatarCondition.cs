/// <summary>
/// 头像解锁条件
/// </summary>
public class AvatarCondition
{
    public AvatarConditionEnum Type;
    public string Value;
}
