/// <summary>
/// Plain data holder with public fields only; nothing here sets, checks or updates them.
/// </summary>
public class Friend
{
    public string UUID;
    public int    FriendIndex;
    public string NickName;

    public string Source; // 触发来源

    public bool Unlocked; // 解锁

    public int FavorValue; // 友好值

    public FriendCondition Condition; // 解锁条件

    public int Visible;
}
