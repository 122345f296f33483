/// <summary>
/// 游戏常量。前面一组由 ConfigInstance 从 const 配置读入
/// </summary>
public class Const
{
    // 配置读入
    public static int ENERGY_MAX;
    /// <summary>
    /// Favor gain per friend dialogue. FriendClickHandler also uses its Length as the count of
    /// dialogues after which an advertising-condition friend is finished.
    /// </summary>
    public static int[] FAVOR_ADDS;
    public static int RANDOM_UNLOCK_AVATAR_CHARM;
    public static int RANDOM_UNLOCK_AVATAR_ADD_CHARM;
    public static int RECOVER_ENERGY;
    public static long CHAT_WAIT_TIME;
    public static int LEVEL_REWARD_CHARM;
    public static int LEVEL_BAD_END_AD_REWARD;
    public static int LEVEL_NEED_ENERGY;
    public static int LOCKAVATAR_NEED_LEVEL;
    public static int ADV_NEED_LEVELNUM;

    // 第一次回到主页时开放好友系统，并引导
    public static int UNLOCK_FRIEND_SYSTEM_LEVEL = 2;

    public static string PRIVACY_POLICY = "https://game.example/privacy.html";
    public static string TERMS_OF_USE = "https://game.example/terms.html";

    // 激励视频的广告位标签
    public static string AD_LABEL_UNLOCK_AVATAR = "unlock_avatar";
    /// <summary>
    /// Each label is a distinct fixed string naming one rewarded-video placement, like
    /// AD_LABEL_UNLOCK_AVATAR above.
    /// </summary>
    public static string AD_LABEL_UNLOCK_FRIEND = "unlock_friend";
    public static string AD_LABEL_TALK_TO_FRIEND = "talk_to_friend";
    public static string AD_LABEL_LEVEL_TREASURE = "level_treasure";
    public static string AD_LABEL_DIALOG_IMAGE = "dialog_image";
    public static string AD_LABEL_DIALOG_END_UNLOCK_AVATAR = "dialog_end_unlock_avatar";
    public static string AD_LABEL_DIALOG_GOOD_END_REWARD = "dialog_good_end_reward";
    public static string AD_LABEL_DIALOG_BAD_END_REWARD = "dialog_bad_end_reward";
}
