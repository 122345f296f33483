/// <summary>
/// 好友配置
/// </summary>
public class FriendInfoConfig
{
    public string UUID;
    public string NickName;
    public string Source;
    public int Visible;
    public string[] Dialogues;
    public FriendCondition Condition;
}

/// <summary>
/// 好友解锁条件。FAVOR 的 value 是 "好友UUID|好感度"
/// </summary>
public class FriendCondition
{
    public FriendConditionEnum type;
    public string value;
}
