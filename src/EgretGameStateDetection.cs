/*
 * Sends a login/online stat to an HTTP endpoint at startup and then about every 60 seconds, and
 * passes level changes on to a TalkingDataDetection component that Awake adds to the same
 * GameObject. Update counts frame time and starts a POST coroutine whenever the interval elapses;
 * Init sends one straight after initProfile.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

public class EgretGameStateDetection : MonoBehaviour {
	public static string HTTP_STAT_URL = "https://stats.example:8001";

	private float passedTime;
	/// <summary>
	/// Seconds between periodic stat posts, checked against passedTime in Update.
	/// </summary>
	private float delayTime = 60f;
	// Use this for initialization
	void Awake () {
        this.gameObject.AddComponent<TalkingDataDetection>();
    }

	// Use this for initialization
	void Start () {
        passedTime = 0;
    }

    // Update is called once per frame
    void Update () {
		if(passedTime >= delayTime){
            StartCoroutine(SendPostStat());
            passedTime = 0;
		}
		// Added after the reset, so each new interval begins with this frame's deltaTime already
		// counted.
		passedTime += Time.deltaTime;
	}

    //关卡等级
    public void SetLevel(int Level)
    {
        TalkingDataDetection talkingData = this.GetComponent<TalkingDataDetection>();
        if (talkingData == null)
        {
            return;
        }
        talkingData.SetLevel(Level);

    }

    /// <summary>
    /// 发出登录统计
    /// </summary>
    public void Init()
    {
        TalkingDataDetection talkingData = this.GetComponent<TalkingDataDetection>();
        // Without the component, neither the profile init nor the stat post happens.
        if (talkingData == null)
        {
            return;
        }
        talkingData.initProfile();
        StartCoroutine(SendPostStat());
    }

    /// <summary>
    /// 发送在线人数统计
    /// </summary>
    /// <returns></returns>
    protected IEnumerator SendPostStat() {

        string deviceId = SystemInfo.deviceUniqueIdentifier;
        // Sends level 0 when no player exists yet.
        int level = GameManager.Instance.player != null ? GameManager.Instance.player.MainLevel : 0;

        string url = string.Format(HTTP_STAT_URL + "/stat?chanId={0}&act=login&uId={1}&num=1&gameId=1&level={2}", EgretGameChannel.ChannelId, deviceId, level);
        Debug.Log("### LoginStateDetection  :" + url);
        // The POST has no body; every value travels in the query string.
        UnityWebRequest request = new UnityWebRequest(url, "POST");
        request.downloadHandler = new DownloadHandlerBuffer();
        request.SetRequestHeader("Content-Type", "application/json");        
        yield return request.SendWebRequest();
        // Failures are only logged; no retry is attempted.
        if (request.isNetworkError || request.isHttpError)
        {
            Debug.LogError(request.error);
        }

    }

}
