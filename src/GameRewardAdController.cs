/*
 * Wraps an EgretAd that is kept alive across scenes, for showing reward and full-screen video ads,
 * and lets callers react to reward ad events through delegates. Init must run before the other
 * methods, because egretAd stays null until then, and each further call to Init creates another
 * persistent object. GameRewardAdListener logs each event and then calls the matching delegate if
 * one is assigned, so callers set only the ones they need.
 */
using EgretDance.Union;
using UnityEngine;

public class GameRewardAdController
{
    private EgretAd egretAd;
    public void Init()
    {
        GameObject ad = new GameObject();
        Object.DontDestroyOnLoad(ad);
        egretAd = ad.AddComponent<EgretAd>();
        egretAd.Init(1, EgretGameChannel.ChannelId);
    }

    public void ShowReward(GameRewardAdListener listener, string label)
    {   
        // The caller's listener receives the ad events, and the label is passed through unchanged.
        egretAd.ShowRewardAd(listener, EgretGameChannel.ChannelId, label);
    }

    public void ShowFullScreenVideoAd()
    {
        egretAd.ShowFullScreenVideoAd();
    }

}




public class GameRewardAdListener : IEgretRewardAdInteractionListener
{
    public System.Action AdShowAction;
    public System.Action AdVideoBarClickAction;
    public System.Action AdCloseAction;
    public System.Action AdCompleteAction;
    public System.Action AdErrorAction;
    /// <summary>
    /// Receives the verification flag, amount and name exactly as the ad reports them.
    /// </summary>
    public System.Action<bool, int, string> RewardVerifyAction;


    public void OnAdShow()
    {
        Debug.Log("rewardVideoAd tt show");
        if (AdShowAction != null)
        {
            AdShowAction();
        }
    }

    public void OnAdVideoBarClick()
    {
        Debug.Log("rewardVideoAd tt bar click");

        if (AdVideoBarClickAction != null)
        {
            AdVideoBarClickAction();
        }
    }

    public void OnAdClose()
    {
        Debug.Log("rewardVideoAd tt close");
        if (AdCloseAction != null)
        {
            AdCloseAction();
        }
    }

    public void OnVideoComplete()
    {
        Debug.Log("rewardVideoAd tt complete");
        if (AdCompleteAction != null)
        {
            AdCompleteAction();
        }
    }

    public void OnVideoError()
    {
        Debug.LogError("rewardVideoAd tt error");
        if (AdErrorAction != null)
        {
            AdErrorAction();
        }
    }

    public void OnRewardVerify(bool rewardVerify, int rewardAmount, string rewardName)
    {
        Debug.Log("rewardVideoAd verify:" + rewardVerify + " amount:" + rewardAmount + " name:" + rewardName);
        if (RewardVerifyAction != null)
        {
            RewardVerifyAction(rewardVerify, rewardAmount, rewardName);
        }
    }
}
