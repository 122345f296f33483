/*
 * Exercises the stats and ad code. It covers the login stat EgretGameStateDetection sends to a
 * local AssetServer and the main level handed to TalkingDataDetection when a level dialogue ends.
 * It also covers the Example and AdvertisementController buttons, checked through EgretAd's
 * counters and the Debug log, and the order in which GameRewardAdController calls a listener's
 * actions. Each test starts from Engine.Reset, either directly or through LoadShipped.
 */
using System.Collections.Generic;
using EgretDance.Union;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StatAndAdTests
{
    [Fact]
    public void LoginStatIsSentAtInitAndAfterEveryMinute()
    {
        Engine.Reset();
        AssetServer server = new AssetServer(TestStart.AssetsGameDir(), "1.0.0");
        // The URL is set before Init so the login stat goes to the local server.
        EgretGameStateDetection.HTTP_STAT_URL = "http://127.0.0.1:" + server.Start(0);
        try
        {
            GameObject go = new GameObject("EgretGameStateDetection");
            go.AddComponent<EgretGameStateDetection>().Init();
            // Init also sets up TalkingDataDetection on the same object.
            Assert.True(go.GetComponent<TalkingDataDetection>().profileInited);
            Assert.True(Engine.RunUntil(() => server.Stats.Count == 1, 300));

            // After 3000 more frames only the first stat has arrived, and the second must come
            // within the next 1200.
            Engine.RunFrames(50 * 60);
            Assert.Single(server.Stats);
            Assert.True(Engine.RunUntil(() => server.Stats.Count == 2, 20 * 60));
        }
        finally
        {
            server.Stop();
        }
    }

    [Fact]
    public void NewMainLevelReachesTheAnalytics()
    {
        TestGame.LoadShipped();
        new GameObject("GameController") { tag = Tags.GameController }.AddComponent<PlayerController>();
        GameObject stats = new GameObject("EgretGameStateDetection");
        // Init is not called here, yet TalkingDataDetection is still found on this object below.
        stats.AddComponent<EgretGameStateDetection>();

        // This ends the level 1 main dialogue, which raises the player's MainLevel to 1 and passes
        // it on to the analytics.
        GameManager.Instance.DialogueToEnd(ConfigInstance.Instance.GetDialogInfoByLevel(1), DialogueEnum.MAINLEVEL_DIALOGUE, "", true, 1, false, false);
        Assert.Equal(1, GameManager.Instance.player.MainLevel);
        Assert.Equal(1, stats.GetComponent<TalkingDataDetection>().level);
    }

    [Fact]
    public void ExampleAndTestMenuShowEveryAdType()
    {
        Engine.Reset();
        Example example = new GameObject("Example").AddComponent<Example>();
        GameObject panel = new GameObject("Panel");
        // The panel starts hidden, so the first toggle below shows it.
        panel.SetActive(false);
        GameObject showBtn = new GameObject("ShowBtn");
        new GameObject("Text").AddComponent<Text>().transform.SetParent(showBtn.transform);
        AdvertisementController controller = new GameObject("Ads").AddComponent<AdvertisementController>();
        controller.Panel = panel;
        controller.ShowBtn = showBtn;
        Engine.RunFrames(1);

        example.ShowRewardAd();
        Assert.Contains("rewardVideoAd verify:True amount:1 name:demo", Debug.Logs);
        controller.ShowRewardAd("menu");
        // The menu reward is logged with amount 100 and its own name, against amount 1 and demo
        // for Example.
        Assert.Contains("### rewardVideoAd verify:True amount:100 name:menu", Debug.Logs);
        example.ShowSplashAd();
        Assert.Contains("splash TT Ad OnAdTimeOver", Debug.Logs);
        example.ShowBannerAd();
        Assert.True(EgretAd.BannerShown);
        controller.HideBannerAd();
        Assert.False(EgretAd.BannerShown);
        example.ShowIntersititialAd();
        controller.ShowIntersititialAd();
        example.ShowFullScreenVideoAd();
        // Example and the controller each showed one interstitial, which gives 2.
        Assert.Equal(2, EgretAd.InterstitialShown);
        Assert.Equal(1, EgretAd.FullScreenShown);

        // Each toggle flips the panel and swaps the button text between 隐藏 and 显示.
        controller.ShowAndHideTestMenu();
        Assert.True(panel.activeSelf);
        Assert.Equal("隐藏", showBtn.GetComponentInChildren<Text>().text);
        controller.ShowAndHideTestMenu();
        Assert.False(panel.activeSelf);
        Assert.Equal("显示", showBtn.GetComponentInChildren<Text>().text);
    }

    [Fact]
    public void RewardAdCallbacksReachTheListenersActions()
    {
        Engine.Reset();
        GameRewardAdController ads = new GameRewardAdController();
        ads.Init();
        List<string> calls = new List<string>();
        GameRewardAdListener listener = new GameRewardAdListener
        {
            AdShowAction = () => calls.Add("show"),
            AdCompleteAction = () => calls.Add("complete"),
            RewardVerifyAction = (reward, num, name) => calls.Add("verify " + reward + " " + num + " " + name),
            AdCloseAction = () => calls.Add("close"),
            AdErrorAction = () => calls.Add("error")
        };
        ads.ShowReward(listener, Const.AD_LABEL_LEVEL_TREASURE);
        // A watched ad calls show, complete, verify with amount 5 and the label, then close, in
        // that order.
        Assert.Equal(new[] { "show", "complete", "verify True 5 level_treasure", "close" }, calls);

        calls.Clear();
        EgretAd.NextRewardAd = RewardAdOutcome.Error;
        ads.ShowReward(listener, Const.AD_LABEL_LEVEL_TREASURE);
        EgretAd.NextRewardAd = RewardAdOutcome.Unwatched;
        ads.ShowReward(listener, Const.AD_LABEL_LEVEL_TREASURE);
        // The Error and Unwatched outcomes together yield only error and close, with no show,
        // complete or verify.
        Assert.Equal(new[] { "error", "close" }, calls);
    }
}
