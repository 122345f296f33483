/*
 * Exercises the friend list built from the shipped data: each row's unlock condition, unlocking by
 * charm and by reward ad, favor growth from good-ending dialogs, the next-hidden-friend lookup and
 * listener removal on EventDispatcher. List loads the data, sets the player's level and charm,
 * then calls Rebuild. Rebuild resets the engine, builds the scene and runs two frames. The row and
 * button helpers read FriendController's static lists, so they only see the latest rebuild. Click
 * invokes a button and runs one frame, giving the loaded scene's name or null.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FriendTests
{
    /// <summary>
    /// The shared GameManager, so player changes made before an Engine.Reset or Rebuild are still
    /// read afterwards, as the favor and relation checks below rely on.
    /// </summary>
    GameManager gm = GameManager.Instance;

    FriendController List(int mainLevel, int charm)
    {
        TestGame.LoadShipped();
        // Set after loading and before the rebuild so the rows are built from these values.
        gm.player.MainLevel = mainLevel;
        gm.player.Charm = charm;
        return Rebuild();
    }

    FriendController Rebuild()
    {
        Engine.Reset();
        FriendController friends = Scenes.Friends();
        // Two frames let the controller fill friendGameObjects and friendButtons before any helper
        // indexes them.
        Engine.RunFrames(2);
        return friends;
    }

    static GameObject Row(int index)
    {
        return FriendController.friendGameObjects[index];
    }

    static string Text(int index, string child)
    {
        return Row(index).transform.Find(child).GetComponent<Text>().text;
    }

    static Button FriendButton(int index)
    {
        return FriendController.friendButtons[index].GetComponent<Button>();
    }

    static string ButtonText(int index)
    {
        return FriendController.friendButtons[index].transform.Find("Text").GetComponent<Text>().text;
    }

    string Click(int index)
    {
        FriendButton(index).onClick.Invoke();
        // NextScene only records a sceneLoaded during this one frame, so a click that shows a tip
        // instead yields null.
        return Scenes.NextScene();
    }

    [Fact]
    public void ListShowsEachConditionAndCharmUnlockStartsTheTalk()
    {
        // At the unlock level with 150 charm there are five rows. Row 0 costs 100 charm. Row 2
        // needs one more level (2/3). Row 3 waits on friend_1's favor reaching 5. Row 4 shows 1/2
        // and stays hidden. Buttons 2 to 4 start disabled.
        List(Const.UNLOCK_FRIEND_SYSTEM_LEVEL, 150);
        Assert.Equal(5, FriendController.friendGameObjects.Count);
        Assert.Equal("小雨", Text(0, Tags.NickName));
        Assert.Equal("只需100魅力即可成为好友", Text(0, Tags.FriendTarget));
        Assert.Equal("<color=red>100</color>\n魅力", ButtonText(0));
        Assert.Equal("再通过1关即可成为好友", Text(2, Tags.FriendTarget));
        Assert.Equal("2/3\n加好友", ButtonText(2));
        Assert.Equal("只需小雨的好感度到达5即可成为好友", Text(3, Tags.FriendTarget));
        Assert.Equal("1/2\n加好友", ButtonText(4));
        Assert.False(FriendButton(2).interactable);
        Assert.False(FriendButton(3).interactable);
        Assert.False(FriendButton(4).interactable);
        Assert.True(Row(3).activeSelf);
        Assert.False(Row(4).activeSelf);

        // 好友引导指向第一个好友的按钮
        HollowOutMask mask = GameObject.Find("Mask").GetComponent<HollowOutMask>();
        // The hole's centre is x plus half its width, and it must match the first button's x to
        // three decimals.
        Assert.Equal(FriendController.friendButtons[0].transform.position.x, mask.Hole.x + mask.Hole.width * 0.5f, 3);

        // The click spends 100 of the 150 charm, leaving 50. It also adds friend_1, opens its
        // first dialog and marks the guide as finished.
        Assert.Equal("dialog", Click(0));
        Assert.Equal(50, gm.player.Charm);
        Assert.True(gm.player.relations.ContainsKey("friend_1"));
        Assert.Equal("friend_1_1", gm.dialog.GetDialogInfo().UUID);
        Assert.True(gm.player.FinishedFriendGuide);
    }

    [Fact]
    public void TooLittleCharmTips()
    {
        // At 50 charm, which is below the 100 cost, no scene loads, a tip shows and no relation is
        // added.
        List(1, 50);
        Assert.Null(Click(0));
        Assert.Equal("魅力不够啦", Scenes.Tip());
        Assert.Empty(gm.player.relations);
    }

    [Fact]
    public void GoodEndsRaiseFavorUntilTheFriendIsDone()
    {
        List(1, 150);
        Click(0);
        // Each round ends a dialog as a good end, and that returns to FriendList. The first round
        // lifts favor to 5, which enables row 3's button, and a second click then opens
        // friend_1_2. The second round takes favor to 15.
        for (int i = 0; i < 2; i++)
        {
            Engine.Reset();
            Scenes.Common();
            gm.dialog.isGoodEnd = true;
            gm.dialog.ToEnd();
            Assert.Equal("FriendList", Scenes.NextScene());
            if (i == 0)
            {
                Assert.Equal(5, gm.player.relations["friend_1"].FavorValue);
                Rebuild();
                Assert.Equal("当前好感度：5", Row(0).transform.Find(Tags.favor + "/" + Tags.favorText).GetComponent<Text>().text);
                Assert.True(FriendButton(3).interactable);
                Click(0);
                Assert.Equal("friend_1_2", gm.dialog.GetDialogInfo().UUID);
            }
        }
        // At 15 favor the button reads as done and clicking it loads nothing.
        Assert.Equal(15, gm.player.relations["friend_1"].FavorValue);
        Rebuild();
        Assert.Equal("已攻略", ButtonText(0));
        Assert.Null(Click(0));
    }

    [Fact]
    public void AdvertisingFriendUnlocksAndTalksThroughTheAd()
    {
        // Row 1 needs no charm: with 0 charm the click plays a reward ad under the unlock label
        // and opens friend_2_1.
        List(1, 0);
        Assert.Equal("dialog", Click(1));
        Assert.Equal(Const.AD_LABEL_UNLOCK_FRIEND, EgretDance.Union.EgretAd.LastRewardLabel);
        Assert.Equal("friend_2_1", gm.dialog.GetDialogInfo().UUID);

        Rebuild();
        // Once added, row 1 uses the TalkBtn1 template. An unwatched ad loads nothing, and the
        // following click plays the talk-labelled ad and opens the dialog.
        Assert.Equal("TalkBtn1", FriendController.friendButtons[1].name);
        Assert.Equal("已添加的好友", Text(1, Tags.FriendTarget));
        EgretDance.Union.EgretAd.NextRewardAd = EgretDance.Union.RewardAdOutcome.Unwatched;
        Assert.Null(Click(1));
        Assert.Equal("dialog", Click(1));
        Assert.Equal(Const.AD_LABEL_TALK_TO_FRIEND, EgretDance.Union.EgretAd.LastRewardLabel);

        // A Dialogue count equal to FAVOR_ADDS.Length means every favor step is spent, so the row
        // shows as done.
        gm.player.relations["friend_2"].Dialogue = Const.FAVOR_ADDS.Length;
        Rebuild();
        Assert.Equal("已攻略", ButtonText(1));
    }

    [Fact]
    public void EachUnlockConditionPassesOnlyOnceMet()
    {
        // Level 3 meets row 2's level condition, which showed 2/3 at the unlock level, so its
        // button is enabled.
        List(3, 0);
        Assert.True(FriendButton(2).interactable);
        Assert.Equal("dialog", Click(2));
        Rebuild();

        // 好感度: 没有该好友, 好感不够, 够了
        gm.UnlockFriend("friend_4");
        Assert.Equal("先解锁好友哦", Scenes.Tip());
        gm.player.relations.Add("friend_1", new Relation { FavorValue = 4 });
        gm.UnlockFriend("friend_4");
        Assert.Equal("好友好感不足", Scenes.Tip());
        gm.player.relations["friend_1"].FavorValue = 5;
        gm.UnlockFriend("friend_4");
        Assert.True(gm.player.relations.ContainsKey("friend_4"));
        Rebuild();

        // A new player owns only avatar "0". Adding "1" makes two, matching row 4's 1/2 label, so
        // friend_5 unlocks.
        gm.UnlockFriend("friend_5");
        Assert.Equal("头像数不足", Scenes.Tip());
        gm.player.Avatars.Add("1");
        gm.UnlockFriend("friend_5");
        Assert.True(gm.player.relations.ContainsKey("friend_5"));
    }

    [Fact]
    public void NextFriendIsTheNearestStillHidden()
    {
        TestGame.LoadShipped();
        Scenes.Common();
        Scenes.Wheel();
        int visible, index;
        // The answer comes back through out parameters: (1, 2) at level 0 and (4, 4) once
        // MainLevel is 2.
        gm.friendManager.GetNextFriendVisible(out visible, out index);
        Assert.Equal(1, visible);
        Assert.Equal(2, index);
        gm.player.MainLevel = 2;
        gm.friendManager.GetNextFriendVisible(out visible, out index);
        Assert.Equal(4, visible);
        Assert.Equal(4, index);
    }

    [Fact]
    public void RemovedListenersHearNoMore()
    {
        EventDispatcher dispatcher = new EventDispatcher();
        List<string> heard = new List<string>();
        object a = new object(), b = new object();
        dispatcher.AddListener(GameEventEnum.UPDATE_CHARM, data => heard.Add("a" + data), a, false);
        dispatcher.AddListener(GameEventEnum.UPDATE_CHARM, data => heard.Add("b" + data), b, false);
        dispatcher.AddListener(GameEventEnum.UPDATE_ENERGY, data => heard.Add("a" + data), a, false);
        // Removal is keyed by event and owner, so a's energy listener and b's charm listener stay,
        // giving "b1" then "a2".
        dispatcher.RemoveListener(GameEventEnum.UPDATE_CHARM, a);
        dispatcher.DispatchEvent(GameEventEnum.UPDATE_CHARM, 1);
        dispatcher.DispatchEvent(GameEventEnum.UPDATE_ENERGY, 2);
        Assert.Equal(new[] { "b1", "a2" }, heard);
    }
}
