/*
 * Handles a tap on one avatar button. An unlocked avatar becomes the selected one, a locked one
 * whose configured condition is advertising starts a reward ad through GameManager, and any other
 * locked one shows a tip.
 */
using UnityEngine;
using UnityEngine.UI;

public class AvatarClickHandler : MonoBehaviour
{
    public Avatar avatar;

    [SerializeField]
    public Image avatarImage; // 获取对Image组件的引用

    //头像按钮触发的事件
    public void OnClick()
    {
        if (avatar.unlock)
        {
            //如果头像已解锁
            UpdateCurrentAvatar();
        }
        else
        {
            AvatarConfig avatarConfig = ConfigInstance.Instance.Avatars[avatar.UUID];
            if (avatarConfig.Condition.Type == AvatarConditionEnum.ADVERTISING)
            {
                //激励视频解锁
                GameManager.Instance.UnlockAvatarByRewardAd(avatarConfig, avatar.avatarIndex, gameObject);
            }
            else
            {
                Debug.Log("头像未解锁");
                GameObject.Find("TipUtil").GetComponent<TipsAnimation>().InitTip("头像未解锁");
            }
        }
    }

    /// <summary>
    /// Selects the avatar.
    /// </summary>
    public void UpdateCurrentAvatar(){
        //选中头像
        GameManager.Instance.SelectAvatar(avatar.UUID);
        // The index is stored first because it is used below to pick this avatar's entry in
        // avatarGameObjects, which then gets the selected mark.
        GameManager.Instance.avatarManager.currentAvatarIndex = avatar.avatarIndex;
        Sprite spriteAvatar = avatarImage.sprite;
        // The shared current-avatar image takes this button's sprite.
        AvatarController.currentAvatarGameObject.GetComponent<Image>().sprite = spriteAvatar;
        //更新头像选中状态
        GameObject selectedAvatarPrefab = AvatarController.avatarGameObjects[GameManager.Instance.avatarManager.currentAvatarIndex];
        GameObject.FindGameObjectWithTag(Tags.GameController).GetComponent<AvatarController>().GenerateCurrentAvatarSign(selectedAvatarPrefab);
    }
}
