/*
 * Demo component that adds an EgretAd to its own GameObject in Start and offers one public method
 * per ad type, each of which forwards straight to that EgretAd. Because the ad component sits on
 * this object, it lives and dies with it, and Start on each new instance adds another one. Start
 * also overwrites anything assigned to the public egretAd field. The nested listeners only log
 * what the ad reports, and the splash close callback does nothing at all.
 */
using EgretDance.Union;
using UnityEngine;
using UnityEngine.UI;

public class Example : MonoBehaviour
{
    public EgretAd egretAd;
    void Start()
    {
        egretAd = gameObject.AddComponent<EgretAd>();
        egretAd.Init(1, EgretGameChannel.ChannelId);
        Debug.Log("EgretAd");
        Debug.Log(SystemInfo.deviceUniqueIdentifier);
    }

    public void ShowRewardAd()
    {
        // Passes an amount of 1 and the label "demo" to the reward ad, together with a listener
        // that only logs.
        egretAd.ShowRewardAd(new RewardAdInteractionListener(), 1, "demo");
    }

    public void ShowIntersititialAd()
    {
        egretAd.ShowIntersititialAd();
    }

    public void ShowSplashAd()
    {
        Debug.Log("splash ShowTTSplashAd1");
        // The splash listener only logs its events, so nothing in the game reacts when the splash
        // ends.
        egretAd.ShowSplashAd(new SplashAdInteractionListener());
    }

    public void ShowBannerAd()
    {
        egretAd.ShowBannerAd();
    }

    public void HideBannerAd()
    {
        Debug.Log("HideBannerAd");
        egretAd.HideBannerAd();
    }

    public void ShowFullScreenVideoAd()
    {
        egretAd.ShowFullScreenVideoAd();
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
    /// 激励视频监听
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
            Debug.Log("rewardVideoAd tt bar click");

        }

        /// <summary>
        /// 广告关闭
        /// </summary>
        public void OnAdClose()
        {
            Debug.Log("rewardVideoAd tt close");
        }

        /// <summary>
        /// 视频播放完成
        /// </summary>
        public void OnVideoComplete()
        {
            Debug.Log("rewardVideoAd tt complete");
        }

        /// <summary>
        /// 错误回调
        /// </summary>
        public void OnVideoError()
        {
            Debug.LogError("rewardVideoAd tt error");
        }

        /// <summary>
        /// 广告奖励校验
        /// </summary>
        /// <param name="rewardVerify">true=奖励有效 false=无效</param>
        /// <param name="rewardAmount">奖励数量 平台配置 默认是100</param>
        /// <param name="rewardName">广告奖励名称 平台配置 默认是金币</param>
        public void OnRewardVerify(bool rewardVerify, int rewardAmount, string rewardName)
        {
            // Only logs the verification result; nothing is granted here.
            Debug.Log("rewardVideoAd verify:" + rewardVerify + " amount:" + rewardAmount + " name:" + rewardName);
        }
    }
}
