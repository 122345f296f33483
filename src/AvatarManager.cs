/*
 * Holds the in-memory avatar list built from config and the player's save, and keeps it current
 * through events. ReadAvatarData must run once before the list is used. It numbers avatars in
 * config order, marks those in the player's Avatars as unlocked, records the current one, and
 * subscribes to the unlock and current-avatar events. Unlocking itself is passed on to
 * GameManager, and the event callbacks then update the flags.
 */
using System.Collections.Generic;

public class AvatarManager
{
    public List<Avatar> avatars = new List<Avatar>();
    public int currentAvatarIndex;
    public AvatarConfig avatarConfigToUnlock;

    /// <summary>
    /// 按配置顺序读取头像，玩家已有的为解锁
    /// </summary>
    public void ReadAvatarData()
    {
        Player player = GameManager.Instance.player;
        foreach (var item in ConfigInstance.Instance.Avatars)
        {
            // avatarIndex is read before Add, so it equals the list position; for example, the
            // third config entry gets 2.
            Avatar avatar = new Avatar
            {
                UUID = item.Key,
                avatarIndex = avatars.Count,
                unlock = player.Avatars.Contains(item.Key)
            };
            // If no key matches CurrentAvatar, currentAvatarIndex keeps its earlier value, which
            // is 0 by default.
            if (item.Key == player.CurrentAvatar)
            {
                currentAvatarIndex = avatar.avatarIndex;
            }
            avatars.Add(avatar);
        }
        EventDispatcher eventDispatcher = GameManager.Instance.eventDispatcher;
        eventDispatcher.AddListener(GameEventEnum.UPDATE_UNLOCKED_AVATARS, UnlockedAvatarsUpdate, this, false);
        eventDispatcher.AddListener(GameEventEnum.UPDATE_CURRENT_AVATAR, CurrentAvatarUpdate, this, false);
    }

    public void UnlockAvatarByAvatarConfig(AvatarConfig avatarConfig)
    {
        if (avatarConfig == null)
        {
            UnityEngine.Debug.Log("该关卡没有可解锁的头像");
            return;
        }
        GameManager.Instance.UnlockLevelAvatar(avatarConfig);
    }

    void UnlockedAvatarsUpdate(object data)
    {
        int index = AvatarAndFriendUtil.GetAvatarIndexByUUID(((AvatarConfig)data).UUID);
        if (index >= 0)
        {
            avatars[index].unlock = true;
        }
    }

    void CurrentAvatarUpdate(object data)
    {
        // This event carries the avatar UUID itself as data, while the unlock event carries an
        // AvatarConfig.
        int index = AvatarAndFriendUtil.GetAvatarIndexByUUID(data.ToString());
        if (index >= 0)
        {
            currentAvatarIndex = index;
        }
    }
}
