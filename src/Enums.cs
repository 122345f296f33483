/// <summary>
/// 好友解锁条件，配置里的 ConditionType 按这个顺序取值，FriendController 的 friendBtns[0..4] 也按这个顺序
/// </summary>
public enum FriendConditionEnum
{
    CHARM,          // 魅力值
    ADVERTISING,    // 观看视频
    MAIN_LEVEL,     // 主线关卡数
    FAVOR,          // 其他好友的好感度
    AVATAR_VALUE    // 头像数量
}

/// <summary>
/// 头像解锁条件
/// </summary>
public enum AvatarConditionEnum
{
    CHARM,          // 魅力值随机解锁
    ADVERTISING,    // 观看视频
    MAIN_LEVEL,     // 主线关卡奖励
    ACTIVITY        // 签到等活动
}

/// <summary>
/// 对话类型
/// </summary>
public enum DialogueEnum
{
    UNKNOWN,
    NONE,
    FRIEND_DIALOGUE,
    MAINLEVEL_DIALOGUE
}

/// <summary>
/// EventDispatcher 派发的事件
/// </summary>
public enum GameEventEnum
{
    UPDATE_CHARM,
    UPDATE_ENERGY,
    UPDATE_UNLOCKED_FRIENDS,
    UPDATE_FRIEND_FAVOR,
    UPDATE_UNLOCKED_AVATARS,
    UPDATE_CURRENT_AVATAR,
    UPDATE_RANDOM_UNLOCK_AVATAR_COUNT
}

/// <summary>
/// 聊天消息类型：回答在右边，提问在左边
/// </summary>
public enum MsgType
{
    ANSWER,
    QUESTION
}

/// <summary>
/// 资源类型
/// </summary>
public enum ResourceEnum
{
    ASSETBUNDLE,
    TEXT
}
