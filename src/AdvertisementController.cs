using EgretDance.Union;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scene-level ad entry point that also toggles a test menu panel.
/// </summary>
public class AdvertisementController : MonoBehaviour
{
    private static EgretAd egretAd;
    public GameObject Panel;
    public GameObject ShowBtn;

    void Start()
    {
        // The ad component sits on its own new object marked DontDestroyOnLoad, so it outlives
        // scene changes while this controller does not; a reloaded scene uses the same one.
        if (egretAd != null)
        {
            return;
        }
        GameObject ad = new GameObject();
        DontDestroyOnLoad(ad);
        egretAd = ad.AddComponent<EgretAd>();
        egretAd.Init(1, EgretGameChannel.ChannelId);
    }

    public void ShowRewardAd(string label)
    {
        Debug.Log("### AdvertisementController ShowRewardAd");
        // The label is passed through to the ad call, letting callers tag which feature requested
        // the reward ad.
        egretAd.ShowRewardAd(new RewardAdInteractionListener(), 100, label);
    }

    public void ShowIntersititialAd()
    {
        Debug.Log("### AdvertisementController ShowIntersititialAd");
        egretAd.ShowIntersititialAd();
    }

    public void ShowSplashAd()
    {
        Debug.Log("### AdvertisementController ShowSplashAd");
        egretAd.ShowSplashAd(new SplashAdInteractionListener());
    }

    /// <summary>
    /// 显示横幅广告
    /// </summary>
    public void ShowBannerAd()
    {
        Debug.Log("### AdvertisementController ShowBannerAd");
        egretAd.ShowBannerAd();
    }

    /// <summary>
    /// 隐藏横幅广告
    /// </summary>
    public void HideBannerAd()
    {
        Debug.Log("### AdvertisementController HideBannerAd");
        egretAd.HideBannerAd();
    }

    /// <summary>
    /// Panel visibility and the button caption are kept in step; the caption always names the
    /// action the next click will perform.
    /// </summary>
    public void ShowAndHideTestMenu()
    {
        // Branches on activeSelf, so a panel hidden through an inactive parent but itself active
        // is treated as shown.
        if (!Panel.activeSelf)
        {
            Panel.SetActive(true);
            // Requires a Text component under ShowBtn; GetComponentInChildren returns null
            // otherwise and this line throws.
            ShowBtn.GetComponentInChildren<Text>().text = "隐藏";
        }
        else
        {
            Panel.SetActive(false);
            ShowBtn.GetComponentInChildren<Text>().text = "显示";

        }
    }
    /// <summary>
    /// 开屏广告事件
    /// </summary>
    private class SplashAdInteractionListener : IEgretSplashAdInteractionListener
    {
        /// <summary>
        /// 广告被点击
        /// </summary>
        /// <param name="type">0=下载/打开 1=浏览器打开 actionType</param>
        public void OnAdClicked(int type)
        {
            Debug.Log("splash TT Ad OnAdClicked type " + type);
        }

        /// <summary>
        /// 广告已展示
        /// </summary>
        public void OnAdShow(int type)
        {
            Debug.Log("splash TT Ad OnAdShow");
        }

        /// <summary>
        /// 用户点击skip跳过广告
        /// </summary>
        public void OnAdSkip()
        {
            Debug.Log("splash TT Ad OnAdSkip");
        }

        /// <summary>
        /// 倒计时结束广告自动消失
        /// </summary>
        public void OnAdTimeOver()
        {
            Debug.Log("splash TT Ad OnAdTimeOver");
        }

        /// <summary>
        /// 广告消失
        /// </summary>
        public void OnAdClose()
        {

        }
    }

    /// <summary>
    /// Logs only, like the splash listener; no reward is granted here.
    /// </summary>
    private class RewardAdInteractionListener : IEgretRewardAdInteractionListener
    {
        /// <summary>
        /// 广告展示
        /// </summary>
        public void OnAdShow()
        {
            Debug.Log("rewardVideoAd tt show");
        }

        /// <summary>
        /// 广告点击
        /// </summary>
        public void OnAdVideoBarClick()
        {
            Debug.Log("### rewardVideoAd tt bar click");

        }

        /// <summary>
        /// 广告关闭
        /// </summary>
        public void OnAdClose()
        {
            Debug.Log("### rewardVideoAd tt close");
        }

        /// <summary>
        /// 视频播放完成
        /// </summary>
        public void OnVideoComplete()
        {
            Debug.Log("### rewardVideoAd tt complete");
        }

        /// <summary>
        /// 错误回调
        /// </summary>
        public void OnVideoError()
        {
            Debug.LogError("### rewardVideoAd tt error");
        }

        /// <summary>
        /// 广告奖励校验
        /// </summary>
        /// <param name="rewardVerify">true=奖励有效 false=无效</param>
        /// <param name="rewardAmount">奖励数量 平台配置 默认是100</param>
        /// <param name="rewardName">广告奖励名称 平台配置 默认是金币</param>
        public void OnRewardVerify(bool rewardVerify, int rewardAmount, string rewardName)
        {
            Debug.Log("### rewardVideoAd verify:" + rewardVerify + " amount:" + rewardAmount + " name:" + rewardName);

        }
    }
}
