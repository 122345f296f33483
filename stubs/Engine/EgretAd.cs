// Stand-in for the Egret ad SDK (namespace EgretDance.Union): EgretAd answers at once, as a user
// who watched the ad would, unless the host sets NextRewardAd; what was shown is kept in public
// statics and logged.
using UnityEngine;

namespace EgretDance.Union
{
    public interface IEgretRewardAdInteractionListener
    {
        void OnAdShow();
        void OnAdVideoBarClick();
        void OnAdClose();
        void OnVideoComplete();
        void OnVideoError();
        void OnRewardVerify(bool rewardVerify, int rewardAmount, string rewardName);
    }

    public interface IEgretSplashAdInteractionListener
    {
        void OnAdClicked(int type);
        void OnAdShow(int type);
        void OnAdSkip();
        void OnAdTimeOver();
        void OnAdClose();
    }

    /// <summary>Stand-in setting: how the next reward ad ends.</summary>
    public enum RewardAdOutcome { Watched, Error, Unwatched }

    public class EgretAd : MonoBehaviour
    {
        /// <summary>Watched: OnAdShow, OnVideoComplete, OnRewardVerify(true, amount, label),
        /// OnAdClose. Error: OnVideoError only. Unwatched: OnAdClose only. Back to Watched after
        /// each reward ad.</summary>
        public static RewardAdOutcome NextRewardAd;
        public static string LastRewardLabel;
        public static bool BannerShown;
        public static int InterstitialShown;
        public static int FullScreenShown;

        public void Init(int appId, int channelId) { Debug.Log("EgretAd.Init appId=" + appId + " channelId=" + channelId); }

        public void ShowRewardAd(IEgretRewardAdInteractionListener listener, int amount, string label)
        {
            RewardAdOutcome outcome = NextRewardAd;
            NextRewardAd = RewardAdOutcome.Watched;
            LastRewardLabel = label;
            Debug.Log("EgretAd.ShowRewardAd label=" + label + " amount=" + amount + " outcome=" + outcome);
            switch (outcome)
            {
                case RewardAdOutcome.Error: listener.OnVideoError(); break;
                case RewardAdOutcome.Unwatched: listener.OnAdClose(); break;
                default:
                    listener.OnAdShow();
                    listener.OnVideoComplete();
                    listener.OnRewardVerify(true, amount, label);
                    listener.OnAdClose();
                    break;
            }
        }

        public void ShowSplashAd(IEgretSplashAdInteractionListener listener)
        {
            Debug.Log("EgretAd.ShowSplashAd");
            listener.OnAdShow(0);
            listener.OnAdTimeOver();
            listener.OnAdClose();
        }

        public void ShowIntersititialAd() { InterstitialShown++; Debug.Log("EgretAd.ShowIntersititialAd"); }

        public void ShowFullScreenVideoAd() { FullScreenShown++; Debug.Log("EgretAd.ShowFullScreenVideoAd"); }

        public void ShowBannerAd() { BannerShown = true; Debug.Log("EgretAd.ShowBannerAd"); }

        public void HideBannerAd() { BannerShown = false; Debug.Log("EgretAd.HideBannerAd"); }

        internal static void ResetStatics()
        {
            NextRewardAd = RewardAdOutcome.Watched;
            LastRewardLabel = null;
            BannerShown = false;
            InterstitialShown = 0;
            FullScreenShown = 0;
        }
    }
}
