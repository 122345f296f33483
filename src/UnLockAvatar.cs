/*
 * Loads the texture at the given source through ResourceInstance and puts it on this object's
 * image through AvatarAndFriendUtil.
 */
using UnityEngine;

/// <summary>
/// 新解锁头像的展示
/// </summary>
public class UnLockAvatar : MonoBehaviour
{
    public void SetAvatar(string source)
    {
        AvatarAndFriendUtil.AssignTextureToImage(ResourceInstance.Instance.Load<Texture2D>(source), gameObject);
    }
}
