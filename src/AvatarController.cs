/*
 * Builds the avatar picker when its scene starts. For each entry of the avatar manager's list, in
 * list order, it creates one button that gets its Avatar, its texture from the config's Source,
 * and a Lock child that shows while the avatar is locked. The current avatar then gets the
 * selection sign, and its sprite is copied to the object tagged CurrentAvatar. An
 * UPDATE_UNLOCKED_AVATARS listener keeps the lock icons in step; OnDestroy removes it and empties
 * the static button list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 头像列表：每个头像一个按钮，未解锁的显示锁，当前头像加选中标志
/// </summary>
public class AvatarController : MonoBehaviour
{
    //头像按钮预制，子节点 Lock 为锁
    public GameObject avatarPrefab;
    //选中标志预制
    public GameObject currentAvatarSign;

    /// <summary>
    /// Static, so it outlives this component. Positions match avatarIndex because buttons are added
    /// in list order, and OnDestroy clears the list so the next build starts again at index 0.
    /// </summary>
    public static List<GameObject> avatarGameObjects = new List<GameObject>();
    public static GameObject currentAvatarGameObject;

    private GameObject sign;

    void Start()
    {
        AvatarManager avatarManager = GameManager.Instance.avatarManager;
        currentAvatarGameObject = GameObject.FindGameObjectWithTag(Tags.CurrentAvatar);
        Transform avatarList = GameObject.FindGameObjectWithTag(Tags.AvatarList).transform;
        foreach (Avatar avatar in avatarManager.avatars)
        {
            GameObject avatarGO = Instantiate(avatarPrefab);
            avatarGO.transform.SetParent(avatarList, false);
            avatarGO.name = "Avatar" + avatar.avatarIndex;
            avatarGO.GetComponent<AvatarClickHandler>().avatar = avatar;
            Texture2D tex = ResourceInstance.Instance.Load<Texture2D>(ConfigInstance.Instance.Avatars[avatar.UUID].Source);
            AvatarAndFriendUtil.AssignTextureToImage(tex, avatarGO);
            avatarGO.transform.Find("Lock").gameObject.SetActive(!avatar.unlock);
            avatarGameObjects.Add(avatarGO);
        }
        // Runs only after every button exists, because ShowUnlockAvatarByIndex indexes
        // avatarGameObjects.
        ShowUnlockAvatarByIndex(avatarManager.currentAvatarIndex);
        GameManager.Instance.eventDispatcher.AddListener(GameEventEnum.UPDATE_UNLOCKED_AVATARS, UnlockedAvatarsUpdate, this, false);
    }

    void OnDestroy()
    {
        avatarGameObjects.Clear();
        GameManager.Instance.eventDispatcher.RemoveListener(GameEventEnum.UPDATE_UNLOCKED_AVATARS, this);
    }

    void UnlockedAvatarsUpdate(object data)
    {
        int index = AvatarAndFriendUtil.GetAvatarIndexByUUID(((AvatarConfig)data).UUID);
        // A negative index is skipped, so an event for an avatar not in the list changes nothing.
        if (index >= 0)
        {
            ShowUnlockAvatarByIndex(index);
        }
    }

    /// <summary>
    /// 把选中标志放到该头像上
    /// </summary>
    public void GenerateCurrentAvatarSign(GameObject avatarGO)
    {
        // Keeps at most one sign. The previous one is destroyed before the new one is parented
        // with worldPositionStays false, so it takes the button's local layout.
        if (sign != null)
        {
            Destroy(sign);
        }
        sign = Instantiate(currentAvatarSign);
        sign.transform.SetParent(avatarGO.transform, false);
        sign.name = "CurrentAvatarSign";
    }

    /// <summary>
    /// 显示该头像已解锁，是当前头像时同时更新选中
    /// </summary>
    public void ShowUnlockAvatarByIndex(int index)
    {
        GameObject avatarGO = avatarGameObjects[index];
        avatarGO.transform.Find("Lock").gameObject.SetActive(false);
        // Only the current avatar also updates the header image and the sign; any other index just
        // loses its lock.
        if (index == GameManager.Instance.avatarManager.currentAvatarIndex)
        {
            currentAvatarGameObject.GetComponent<Image>().sprite = avatarGO.GetComponent<AvatarClickHandler>().avatarImage.sprite;
            GenerateCurrentAvatarSign(avatarGO);
        }
    }
}
