/*
 * Drives the dialog scene through whole levels with the test engine's frame stepping, checking
 * messages, answer buttons, endings, rewards, ads and picture handling. Play reloads the shipped
 * game, sets MainLevel, turns off looping and debug, and initialises gm.dialog for a level before
 * building the scene, so the scene starts from an already prepared gm.dialog. Answer waits up to
 * 300 frames for a button before clicking it, and PlayToEnd builds on it to reach an ending. The
 * ad tests steer outcomes through EgretAd.NextRewardAd and read the label from LastRewardLabel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DialogTests
{
    Dialog dialog;
    GameManager gm = GameManager.Instance;

    /// <summary>A new player with level n's dialogue initialised, as LevelClickHandler leaves it,
    /// in a new dialog scene.</summary>
    void Play(int level, int mainLevel = 0)
    {
        TestGame.LoadShipped();
        gm.player.MainLevel = mainLevel;
        // IS_LOOP is static; the scene test at the end sets it back to false as well.
        DialogController.IS_LOOP = false;
        Dialog.isDebug = false;
        gm.dialog.Init(ConfigInstance.Instance.GetDialogInfoByLevel(level), DialogueEnum.MAINLEVEL_DIALOGUE, level, "");
        dialog = Scenes.Dialog();
    }

    List<GameObject> Messages()
    {
        return dialog.MessageList.itemList;
    }

    void Answer(int index)
    {
        // If the button is not active within 300 frames the assert fails, so a hidden button is
        // never clicked.
        Assert.True(Engine.RunUntil(() => dialog.AnswerButtons[index].activeSelf, 300));
        dialog.AnswerButtons[index].GetComponent<Button>().onClick.Invoke();
    }

    [Fact]
    public void LevelOnePlaysToAGoodEnd()
    {
        Play(1);
        // The first message is there after 2 frames, and the second arrives between frame 57 and
        // frame 67, which brackets the wait between messages.
        Engine.RunFrames(2);
        Assert.Single(Messages());
        Engine.RunFrames(55);
        Assert.Single(Messages());
        Engine.RunFrames(10);
        Assert.Equal(2, Messages().Count);
        Assert.True(dialog.AnswerButtons[0].activeSelf);
        List<AnswerInfo> answers = ConfigInstance.Instance.GetDialogInfoByLevel(1).Content["1"].Answer;
        // Answer buttons show the configured words, checked on button 1 against answer 1.
        Assert.Equal(answers[1].Word, dialog.AnswerButtons[1].transform.Find("Text").GetComponent<Text>().text);

        Answer(0);
        Engine.RunFrames(2);
        // The player's reply is the third message: its right-side container is shown, the left one
        // hidden, and it uses gm.dialog.myAvatar.
        DialogMessage reply = Messages()[2].GetComponent<DialogMessage>();
        Assert.True(reply.rightMsg.transform.parent.parent.gameObject.activeSelf);
        Assert.False(reply.leftMsg.transform.parent.parent.gameObject.activeSelf);
        Assert.Equal(answers[0].Word, reply.rightMsg.GetComponent<Text>().text);
        Assert.Same(gm.dialog.myAvatar, reply.MyAvatar.sprite.texture);

        // A second answer 0 leads to end 1001, the good end.
        Answer(0);
        Assert.True(Engine.RunUntil(() => dialog.EndPanel.activeSelf, 300));
        Assert.True(gm.dialog.isGoodEnd);
        Assert.Equal(ConfigInstance.Instance.GetEndInfo("level_1", "1001").Word, dialog.Evaluate.text);
        // Any log containing Exception fails the test, so an error logged during play is caught.
        foreach (string log in Debug.Logs) Assert.DoesNotContain("Exception", log);
    }

    [Fact]
    public void ReplyShowsTheDialoguesAnswerAvatar()
    {
        Play(4);
        Answer(0);
        Engine.RunFrames(2);
        // The reply is found as the message whose right-side container is active; for level 4 its
        // avatar texture is touxiang_6.
        DialogMessage reply = Messages().Find(m => m.GetComponent<DialogMessage>().rightMsg.transform.parent.parent.gameObject.activeSelf).GetComponent<DialogMessage>();
        Assert.Equal("touxiang_6", reply.MyAvatar.sprite.texture.name);
    }

    DialogClickHandler Click()
    {
        return dialog.GetComponent<DialogClickHandler>();
    }

    /// <summary>
    /// A good end answers 0 twice; a bad end answers 1 once, which reaches the ending directly.
    /// </summary>
    void PlayToEnd(int level, bool good, int mainLevel = 0)
    {
        Play(level, mainLevel);
        Answer(good ? 0 : 1);
        if (good) Answer(0);
        Assert.True(Engine.RunUntil(() => dialog.EndPanel.activeSelf, 300));
    }

    /// <summary>The tip asked for before leaving the scene: TipUtil is kept so that it shows.</summary>
    string TipAcrossTheSceneLoad()
    {
        Object.DontDestroyOnLoad(GameObject.Find("TipUtil"));
        Click().Button_Click();
        Assert.Equal("game", Scenes.NextScene());
        return Scenes.Tip();
    }

    [Fact]
    public void GoodEndRewardsAndGoesStraightOnUntilLevelTwosFirstClear()
    {
        PlayToEnd(1, true);
        Click().Button_Click();
        // A good end on level 1 leaves 20 charm and 95 energy, saves MainLevel 1, advances
        // boxProgress and moves straight to level_2 within the same scene.
        Assert.Equal(20, gm.player.Charm);
        Assert.Equal(95, gm.player.Energy);
        Assert.Equal(1, gm.LoadSave().MainLevel);
        Assert.Equal(1, gm.player.boxProgress);
        Assert.Equal("level_2", gm.dialog.GetDialogInfo().UUID);
        Assert.False(dialog.EndPanel.activeSelf);

        // 第二关过关后回到主页
        Answer(0);
        Answer(0);
        Assert.True(Engine.RunUntil(() => dialog.EndPanel.activeSelf, 300));
        Click().Button_Click();
        Assert.Equal(2, gm.player.MainLevel);
        Assert.Equal("game", Scenes.NextScene());
    }

    [Fact]
    public void BadEndKeepsTheLevelAndTheAdGivesItsReward()
    {
        PlayToEnd(1, false);
        Assert.False(gm.dialog.isGoodEnd);
        // The bad end's ad gives LEVEL_BAD_END_AD_REWARD, shows it as "+ n", and hides the ad
        // button and the offer.
        Click().Ad_Button_Click();
        Assert.Equal(Const.LEVEL_BAD_END_AD_REWARD, gm.player.Charm);
        Assert.Equal("+ " + Const.LEVEL_BAD_END_AD_REWARD, dialog.Award.GetComponentInChildren<Text>().text);
        Assert.False(dialog.Ad_Button.activeSelf);
        Assert.False(dialog.RewardOffer.activeSelf);

        // Continuing after a bad end keeps MainLevel at 0 and restarts level_1.
        Click().Button_Click();
        Assert.Equal(0, gm.player.MainLevel);
        Assert.Equal("level_1", gm.dialog.GetDialogInfo().UUID);

        // 重玩已过的关卡，坏结局后仍是这一关
        PlayToEnd(2, false, 3);
        Click().Button_Click();
        Assert.Equal(2, gm.dialog.GetLevel());
    }

    [Fact]
    public void FifthLevelsAdUnlocksItsAvatarInsteadOfCharm()
    {
        // Level 5 played with MainLevel 4 is a first clear; its ad unlocks avatar 5 instead of
        // giving charm, and continuing makes it current and moves on to level_6.
        PlayToEnd(5, true, 4);
        Click().Ad_Button_Click();
        Assert.Equal("新头像解锁成功", dialog.Evaluate.text);
        Assert.Equal("继续游戏", dialog.Button.text);
        Assert.Equal(0, gm.player.Charm);

        Click().Button_Click();
        Assert.Contains("5", gm.player.Avatars);
        Assert.Equal("5", gm.player.CurrentAvatar);
        Assert.Equal("level_6", gm.dialog.GetDialogInfo().UUID);
    }

    [Fact]
    public void LevelAvatarComesOnEveryFifthLevelOnly()
    {
        PlayToEnd(3, true);
        // Level 3's ad gives LEVEL_REWARD_CHARM and no avatar.
        Click().Ad_Button_Click();
        Assert.Equal(Const.LEVEL_REWARD_CHARM, gm.player.Charm);
        Assert.False(gm.dialog.isUnlockAvatar);

        foreach (int level in new[] { 10, 0 })
        {
            int charm = gm.player.Charm;
            // Level 1's dialogue is re-initialised as level 10 and as level 0: at 10 the ad adds
            // no charm, at 0 it adds LEVEL_REWARD_CHARM; isGoodEnd is set directly because no
            // answers are played.
            gm.dialog.Init(ConfigInstance.Instance.GetDialogInfoByLevel(1), DialogueEnum.MAINLEVEL_DIALOGUE, level, "");
            gm.dialog.isGoodEnd = true;
            Click().Ad_Button_Click();
            Assert.Equal(level == 10 ? charm : charm + Const.LEVEL_REWARD_CHARM, gm.player.Charm);
        }
    }

    [Fact]
    public void FailedOrUnwatchedAdGivesNothingAndTips()
    {
        PlayToEnd(1, true);
        // An Error outcome and an Unwatched outcome each give their own tip; neither grants charm
        // or hides the ad button.
        EgretDance.Union.EgretAd.NextRewardAd = EgretDance.Union.RewardAdOutcome.Error;
        Click().Ad_Button_Click();
        Assert.Equal("广告获取失败", Scenes.Tip());
        EgretDance.Union.EgretAd.NextRewardAd = EgretDance.Union.RewardAdOutcome.Unwatched;
        Click().Ad_Button_Click();
        Assert.Equal("请完整观看视频", Scenes.Tip());
        Assert.Equal(0, gm.player.Charm);
        Assert.True(dialog.Ad_Button.activeSelf);
    }

    [Fact]
    public void ContinuingEndsAtHomeWhenTheLevelWasReplayedOrNoneIsLeftOrEnergyIsShort()
    {
        // Level 2 replayed with MainLevel 3 returns to the game scene and MainLevel stays 3.
        PlayToEnd(2, true, 3);
        Click().Button_Click();
        Assert.Equal(3, gm.player.MainLevel);
        Assert.Equal("game", Scenes.NextScene());

        // Level 6 is the last of the six shipped levels, so continuing goes home with a tip
        // instead of a next level.
        PlayToEnd(6, true, 5);
        Assert.Equal("等待后续更新", TipAcrossTheSceneLoad());

        Play(1);
        // Energy of exactly LEVEL_NEED_ENERGY during level 1 is not enough to continue after its
        // good end, so the game scene loads with the energy tip.
        gm.player.Energy = Const.LEVEL_NEED_ENERGY;
        Answer(0);
        Answer(0);
        Assert.True(Engine.RunUntil(() => dialog.EndPanel.activeSelf, 300));
        Assert.Equal("体力不足", TipAcrossTheSceneLoad());
    }

    [Fact]
    public void EndRulesOfThePosition()
    {
        TestGame.LoadShipped();
        // In this IsSingle dialogue answer 1 has an empty word and leads to end 1001, while answer
        // 2 leads to 1000, which is neither a configured end nor a content key.
        DialoguesConfig d = ConfigInstance.Instance.ParseSingleDialogue(LitJson.JsonMapper.ToObject(
            "{\"UUID\":\"t\",\"MyName\":\"我\",\"TargetName\":\"她\",\"Title\":\"t\",\"IsSingle\":true,\"End\":[]," +
            "\"Content\":[{\"AskId\":\"1\",\"AskStr\":\"a\",\"Answer1\":\"\",\"Answer1To\":\"1001\",\"Answer2\":\"x\",\"Answer2To\":\"1000\"}]}"));
        DialogController controller = new DialogController();
        controller.Init(d, DialogueEnum.MAINLEVEL_DIALOGUE);
        // Only the empty-word answer counts as an ending here, and filling in its word turns that
        // off.
        Assert.True(controller.SingleSelectIsEnd(0));
        Assert.False(controller.SingleSelectIsEnd(1));
        d.Content["1"].Answer[0].Word = "word";
        Assert.False(controller.SingleSelectIsEnd(0));
        Assert.True(controller.SetPosition(0));

        controller.Init(d, DialogueEnum.MAINLEVEL_DIALOGUE);
        // Answer 2 fails while no content 1000 exists; after 1000 is added it now points at 1002a,
        // and SetPosition still returns false.
        Assert.False(controller.SetPosition(1));
        d.Content["1"].Answer[1].To = "1002a";
        d.Content["1000"] = d.Content["1"];
        controller.Init(d, DialogueEnum.MAINLEVEL_DIALOGUE);
        Assert.False(controller.SetPosition(1));
    }

    /// <summary>
    /// Answers 0 in the current level and waits for the next answer buttons, by which time the
    /// blurred picture is expected in the scene.
    /// </summary>
    GameObject Blurry()
    {
        Answer(0);
        Assert.True(Engine.RunUntil(() => dialog.AnswerButtons[0].activeSelf, 300));
        return GameObject.Find("blurryImage");
    }

    [Fact]
    public void AdvertisingPictureUnblursAfterTheRewardAd()
    {
        Play(2);
        GameObject blurry = Blurry();
        // While adv_1 is unwatched, both the Advertising overlay and the SelectionAdvertising
        // marker show.
        Assert.True(blurry.transform.Find("Advertising").gameObject.activeSelf);
        Assert.True(dialog.transform.Find("SelectionAdvertising").gameObject.activeSelf);

        // Clicking the picture plays the ad, removes the picture, records adv_1, hides the marker
        // and uses the dialog-image reward label.
        blurry.GetComponent<Button>().onClick.Invoke();
        Engine.RunFrames(1);
        Assert.Null(GameObject.Find("blurryImage"));
        Assert.Contains("adv_1", gm.player.Advertising);
        Assert.False(dialog.transform.Find("SelectionAdvertising").gameObject.activeSelf);
        Assert.Equal(Const.AD_LABEL_DIALOG_IMAGE, EgretDance.Union.EgretAd.LastRewardLabel);
    }

    [Fact]
    public void AnswerUnderAnUnwatchedAdvertisingWaitsForTheAd()
    {
        Play(2);
        Blurry();
        int count = Messages().Count;
        EgretDance.Union.EgretAd.NextRewardAd = EgretDance.Union.RewardAdOutcome.Unwatched;
        // With the ad unwatched, answering adds no message and records nothing; the second click,
        // with NextRewardAd left unset, lets the answer through and opens the picture.
        dialog.AnswerButtons[0].GetComponent<Button>().onClick.Invoke();
        Engine.RunFrames(2);
        Assert.Equal(count, Messages().Count);
        Assert.Empty(gm.player.Advertising);

        dialog.AnswerButtons[0].GetComponent<Button>().onClick.Invoke();
        Engine.RunFrames(2);
        Assert.Equal(count + 1, Messages().Count);
        Assert.Contains("adv_1", gm.player.Advertising);
        Assert.Null(GameObject.Find("blurryImage"));
    }

    [Fact]
    public void WatchedOrDebugPictureOpensWithoutAnAd()
    {
        Play(2);
        // Recording adv_1 in advance hides the overlay, and the picture opens on click with no ad.
        gm.player.Advertising.Add("adv_1");
        GameObject blurry = Blurry();
        Assert.False(blurry.transform.Find("Advertising").gameObject.activeSelf);
        blurry.GetComponent<Button>().onClick.Invoke();
        Engine.RunFrames(1);
        Assert.Null(GameObject.Find("blurryImage"));

        Play(2);
        // In debug mode the picture opens with a tip, nothing is recorded and no ad is played, so
        // LastRewardLabel stays null.
        Dialog.isDebug = true;
        Blurry().GetComponent<Button>().onClick.Invoke();
        Assert.Equal("Debug模式下跳过广告", Scenes.Tip());
        Assert.Null(GameObject.Find("blurryImage"));
        Assert.Empty(gm.player.Advertising);
        Assert.Null(EgretDance.Union.EgretAd.LastRewardLabel);
    }

    [Fact]
    public void PictureEnlargesOverTheFadingBackground()
    {
        Play(3);
        Answer(0);
        Assert.True(Engine.RunUntil(() => dialog.AnswerButtons[0].activeSelf, 300));
        DialogMessage picture = Messages().Find(m => m.GetComponent<DialogMessage>().MsgImage.gameObject.activeSelf).GetComponent<DialogMessage>();
        // Picture messages are 200 high; clicking one shows the Background with a BigImage and
        // fades its alpha to 1 before isImageBackgroundAlphaUpdate clears, within 60 frames.
        Assert.Equal(200, picture.height);

        picture.MsgImage.GetComponent<Button>().onClick.Invoke();
        Transform background = GameObject.Find("Canvas_Image").transform.Find("Background");
        Assert.True(background.gameObject.activeSelf);
        Assert.NotNull(background.Find("BigImage"));
        Assert.True(Engine.RunUntil(() => !Dialog.isImageBackgroundAlphaUpdate, 60));
        Assert.Equal(1, background.GetComponent<Image>().color.a);
    }

    [Fact]
    public void DialogSceneTestPlaysAnyDialogueAndLoops()
    {
        TestGame.LoadShipped();
        DialogController.IS_LOOP = false;
        dialog = Scenes.Dialog();
        GameObject camera = GameObject.Find("Main Camera");
        // The camera is inactive while the component is added and its UUID set, so the component's
        // enable-time code only runs once UUID is in place.
        camera.SetActive(false);
        camera.AddComponent<DialogSceneTest>().UUID = "friend_2_1";
        camera.SetActive(true);

        Answer(0);
        Assert.True(Engine.RunUntil(() => dialog.EndPanel.activeSelf, 300));
        // Continuing after this end loads no scene and leaves MainLevel at 0 and energy at 100: no
        // level progress and no energy charge.
        Click().Button_Click();
        Assert.Null(Scenes.NextScene());
        Assert.Equal(0, gm.player.MainLevel);
        Assert.Equal(100, gm.player.Energy);

        // Init restarts the same friend_2_1 dialogue; IS_LOOP is reset because it is static and
        // shared with the other tests.
        dialog.Init();
        Assert.Equal("friend_2_1", gm.dialog.GetDialogInfo().UUID);
        Assert.True(Engine.RunUntil(() => dialog.AnswerButtons[0].activeSelf, 300));
        DialogController.IS_LOOP = false;
    }
}
