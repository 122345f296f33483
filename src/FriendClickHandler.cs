/*
 * Click handler on a friend button. A locked friend goes to GameManager.UnlockFriend. An unlocked
 * friend talks, going through a rewarded ad if it has the advertising condition, until its
 * dialogue count reaches FAVOR_ADDS.Length. ChangeFriendButton, used after an unlock, asks
 * FriendController for a talk button at the same index, stores it in the static button list and
 * destroys this button.
 */
using UnityEngine;

/// <summary>
/// 好友按钮：未解锁的去解锁，已解锁的去对话(看视频好友未攻略完时看视频对话)
/// </summary>
public class FriendClickHandler : MonoBehaviour
{
    public Friend friend;

    public void OnClick()
    {
        GameManager gm = GameManager.Instance;
        if (!friend.Unlocked)
        {
            gm.UnlockFriend(friend.UUID);
            return;
        }
        FriendInfoConfig friendInfoConfig = ConfigInstance.Instance.GetFriendInfoConfigByUUID(friend.UUID);
        // With FAVOR_ADDS of length 5, a Dialogue count of 5 or more counts as finished, and
        // talking no longer needs an ad.
        bool isFinished = gm.player.relations[friend.UUID].Dialogue >= Const.FAVOR_ADDS.Length;
        if (friendInfoConfig.Condition.type == FriendConditionEnum.ADVERTISING && !isFinished)
        {
            gm.TalkWithFriendByRewardAd(friendInfoConfig);
        }
        else
        {
            gm.TalkWithFriend(friend.UUID);
        }
    }

    /// <summary>
    /// 解锁后把解锁按钮换成对话按钮
    /// </summary>
    public void ChangeFriendButton(object uuid)
    {
        int index = AvatarAndFriendUtil.GetFriendIndexByUUID(uuid.ToString());
        bool isAdFriend = ConfigInstance.Instance.GetFriendInfoConfigByUUID(uuid.ToString()).Condition.type == FriendConditionEnum.ADVERTISING;
        FriendController friendController = FindObjectOfType<FriendController>();
        FriendController.friendButtons[index] = friendController.GenerateTalkButton(index, isAdFriend, friend);
        // Runs after the replacement is stored, so the list slot already holds the new button when
        // this one goes.
        Destroy(gameObject);
    }
}
