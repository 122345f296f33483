/*
 * Loads one asset bundle from a fixed project path at startup without keeping a reference to it.
 * The two private handlers only log the data they receive for avatar events.
 */
using LitJson;
using UnityEngine;
using UnityEngine.UI;
public class LoadJsonTest : MonoBehaviour {

    void Awake()
    {
    }
	// Use this for initialization
	void Start () {
        AssetBundle ab = AssetBundle.LoadFromFile("Assets/Game/AssetsBundle/Windows/assetbundle01.ab");

    }

    // Update is called once per frame
    public void Update()
    {
    }

    void UnlockAvatarsUpdate(object data)
    {
        Debug.Log("UPDATE_UNLOCKED_AVATARS事件派发:" + data);
    }

    void CurrentAvatarUpdate(object data)
    {
        Debug.Log("UPDATE_CURRENT_AVATAR事件派发" + data);
    }
}
