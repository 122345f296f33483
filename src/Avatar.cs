/// <summary>
/// 头像数据，avatarIndex 是它在 AvatarManager.avatars 里的位置
/// </summary>
public class Avatar
{
    public string UUID;
    public int avatarIndex;
    public bool unlock;
}
