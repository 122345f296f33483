/// <summary>
/// Holds the string keys, mostly tag names, that code passes to lookups such as
/// FindGameObjectWithTag, so each spelling is kept in one place. SignInController uses SignIn to
/// find the parent for its panel. The fields are static but not readonly, so any code can reassign
/// them.
/// </summary>
public class Tags
{
    // 当前头像
    public static string CurrentAvatar = "CurrentAvatar";
    // 充值首页
    public static string Page0 = "Page0";
    // 充值货币
    public static string Page1 = "Page1";
    // 充值等级
    public static string Page2 = "Page2";
    // 充值头像
    public static string Page3 = "Page3";
    // 好友内容
    public static string FriendContent = "FriendContent";
    // 菜单
    public static string Menu = "Menu";
    // 充值页面
    public static string Charge = "Charge";
    // 背景音乐
    public static string BGM = "BGM";
    // 中间变换的那个圆形
    public static string CircleCenter = "CircleCenter";
    // 游戏控制器
    public static string GameController = "GameController";
    // 头像列表
    public static string AvatarList = "AvatarList";
    // 签到
    public static string SignIn = "SignIn";
    // 昵称
    public static string NickName = "NickName";
    // 好友标识 跳转到选中的那个
    public static string FriendTarget = "FriendTarget";
    // 爱心
    public static string favor = "favor";
    // 爱心文本
    public static string favorText = "favorText";
    // 签到头像
    public static string signAvatar = "signAvatar";
}
