using UnityEngine;
using UnityEngine.UI;

public class AvatarAndFriendUtil
{

    /// <summary>
    /// Gets the friend index by UUID.
    /// </summary>
    public static int GetFriendIndexByUUID(string UUID)
    {
        // Returns 0 when no friend matches, which is also the index of the first friend; callers
        // cannot tell the two apart.
        int friendIndex = 0;
        for (int i = 0; i < GameManager.Instance.friendManager.friends.Count; i++)
        {
            if (GameManager.Instance.friendManager.friends[i].UUID == UUID)
            {
                friendIndex = i;
                break;
            }
        }
        return friendIndex;
    }

    /// <summary>
    /// Gets the avatar index by UUID.
    /// </summary>
    public static int GetAvatarIndexByUUID(string UUID)
    {
        // Returns -1 when not found; otherwise the avatar's own stored avatarIndex, not its
        // position in the list.
        int avatarIndex = -1;
        bool isFind = false;
        foreach (Avatar avatar in GameManager.Instance.avatarManager.avatars)
        {
            if (avatar.UUID == UUID)
            {
                isFind = true;
                avatarIndex = avatar.avatarIndex;
                break;
            }
        }

        if (isFind)
        {
            return avatarIndex;
        }
        Debug.Log("UUID为:" + UUID + "的头像不在avatars数据列表中");
        return avatarIndex;
    }

    /// <summary>
    /// Assigns the texture to image.
    /// </summary>
    public static void AssignTextureToImage(Texture2D texture2D, GameObject avatarPrefab)
    {
        // Uses the whole texture with a centred pivot.
        Sprite spriteAuatar =
            Sprite.Create(texture2D, new Rect(0, 0, texture2D.width, texture2D.height), new Vector2(0.5f, 0.5f));

        // For now we will assume that the avatar script is attached to the same object or one of its children.
        var avatarPrefabScript = avatarPrefab.GetComponentInChildren<AvatarClickHandler>();

        Image avatarPrefabImage;

        // Prefers the handler's assigned Image, which may sit on a child, and falls back to an
        // Image on the prefab root.
        if (avatarPrefabScript)
        {
            avatarPrefabImage = avatarPrefabScript.avatarImage;
        }
        else
        {
            avatarPrefabImage = avatarPrefab.GetComponent<Image>();
        }

        if (avatarPrefabImage == null)
        {
            Debug.LogError("错误！找不到Image组件", avatarPrefab);
            return;
        }

        avatarPrefabImage.sprite = spriteAuatar;
    }
}
