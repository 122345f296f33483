/*
 * Keeps the friend-guide hollow mask hidden until the player reaches
 * Const.UNLOCK_FRIEND_SYSTEM_LEVEL without FinishedFriendGuide, then shows it and starts its
 * updates.
 */
using UnityEngine;

public class GuideViewController : MonoBehaviour {
    public HollowOutMask Mask;

    public void SetTarget(RectTransform Target)
    {
        Mask.SetTarget(Target);
    }

    // Use this for initialization
    void Start () {
        // 默认不显示引导
        Mask.gameObject.SetActive(false);
        Mask.StartUpdate = false;
    }
	
	// Update is called once per frame
	void Update () {
        Player PlayerInfo = GameManager.Instance.player;
	    // Checked every frame; nothing here hides the mask again once shown.
	    if(PlayerInfo.FinishedFriendGuide == false && PlayerInfo.MainLevel == Const.UNLOCK_FRIEND_SYSTEM_LEVEL)
        {
            Mask.gameObject.SetActive(true);
            Mask.StartUpdate = true;
        }
    }
}
