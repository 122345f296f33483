/*
 * Drives the home screen's level wheel, its HUD and the energy rules against the shipped data.
 * Wheel loads the data, sets MainLevel, builds the common objects and the wheel, and runs two
 * frames. Level finds a wheel slot by the name "Level" plus its index. Click invokes that slot's
 * button and reports the scene loaded in the next frame. Wheel position is read through the static
 * RotateCircle.middleLevelIndex and through which slot's parent holds the Sun.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class HomeTests
{
    GameManager gm = GameManager.Instance;

    static GameObject Level(int index)
    {
        // GameObject.Find yields null when no slot of that name was built, which the first-level
        // test checks.
        return GameObject.Find("Level" + index);
    }

    /// <summary>The home screen's wheel for a new player at mainLevel, after its first frames.</summary>
    RotateCircle Wheel(int mainLevel)
    {
        TestGame.LoadShipped();
        gm.player.MainLevel = mainLevel;
        Scenes.Common();
        RotateCircle circle = Scenes.Wheel();
        Engine.RunFrames(2);
        return circle;
    }

    string Click(int index)
    {
        Level(index).GetComponent<Button>().onClick.Invoke();
        return Scenes.NextScene();
    }

    [Fact]
    public void WheelUnlocksUpToTheMainLevelAndPlaysAClickedLevel()
    {
        // With MainLevel 3 the current level is the fourth. Slot i holds levelIndex i + 1, slots
        // up to 3 are unlocked, and the Sun sits with slot 3.
        Wheel(3);

        Assert.Equal("第4关", GameObject.Find("CurrentLevel_Text").GetComponent<Text>().text);
        Assert.Equal(3, RotateCircle.middleLevelIndex);
        Assert.NotNull(Level(3).transform.parent.Find("Sun"));
        for (int i = 1; i <= 5; i++)
        {
            Level level = Level(i).GetComponent<LevelClickHandler>().level;
            Assert.Equal(i + 1, level.levelIndex);
            Assert.Equal(i <= 3, level.unLock);
        }
        Assert.Equal("4", Level(3).transform.Find("Level_Text").GetComponent<Text>().text);
        // The same sprite object must stay on slot 2 after one more idle frame.
        Sprite shown = Level(2).GetComponent<Image>().sprite;
        Engine.RunFrames(1);
        Assert.Same(shown, Level(2).GetComponent<Image>().sprite);

        // Slot 4 is locked, so a tip shows. Slot 3 loads Dialog with level_4 at level 4.
        Assert.Null(Click(4));
        Assert.Equal("关卡未解锁", Scenes.Tip());
        Assert.Equal("Dialog", Click(3));
        Assert.Equal("level_4", gm.dialog.GetDialogInfo().UUID);
        Assert.Equal(4, gm.dialog.GetLevel());
    }

    [Fact]
    public void WheelTipsForEnergyAndLevelsPastTheConfiguredOnes()
    {
        Wheel(3);
        // One point short of the cost blocks slot 3 with a tip, yet slot 2, below the current
        // level, still loads.
        gm.player.Energy = Const.LEVEL_NEED_ENERGY - 1;
        Assert.Null(Click(3));
        Assert.Equal("体力不足", Scenes.Tip());
        Assert.Equal("Dialog", Click(2));

        // Past the configured levels the label stays at the seventh level instead of MainLevel +
        // 1, and slot 7 shows a tip.
        Wheel(7);
        Assert.Equal("第7关", GameObject.Find("CurrentLevel_Text").GetComponent<Text>().text);
        Assert.Null(Click(7));
        Assert.Equal("等待后续更新", Scenes.Tip());
    }

    [Fact]
    public void WheelAtTheFirstLevelMakesOnlyTheLevelsAhead()
    {
        // At MainLevel 0 only slots 0 to 2 are built. No logged message may contain "Exception".
        Wheel(0);
        Assert.True(Level(0).GetComponent<LevelClickHandler>().level.unLock);
        Assert.False(Level(1).GetComponent<LevelClickHandler>().level.unLock);
        Assert.False(Level(2).GetComponent<LevelClickHandler>().level.unLock);
        Assert.Null(Level(3));
        foreach (string log in Debug.Logs) Assert.DoesNotContain("Exception", log);
    }

    [Fact]
    public void DraggedWheelSettlesOnALevelWithTheSun()
    {
        // A touch begins, moves 100 px right and ends, one frame each. This leaves slot 2 in the
        // middle. Thirty idle frames then settle the angle at two steps and move the Sun from slot
        // 3 to slot 2.
        RotateCircle circle = Wheel(3);
        Vector2 point = new Vector2(100, 100);
        Input.SetTouches(new Touch { position = point, phase = TouchPhase.Began });
        Engine.RunFrames(1);
        Input.SetTouches(new Touch { position = point, deltaPosition = new Vector2(100, 0), phase = TouchPhase.Moved });
        Engine.RunFrames(1);
        Input.SetTouches(new Touch { position = point, phase = TouchPhase.Ended });
        Engine.RunFrames(1);
        Assert.Equal(2, RotateCircle.middleLevelIndex);
        Input.SetTouches();
        Engine.RunFrames(30);

        Assert.Equal(2 * LevelController.eachAngle, circle.transform.localEulerAngles.z, 3);
        Assert.NotNull(Level(2).transform.parent.Find("Sun"));
        Assert.Null(Level(3).transform.parent.Find("Sun"));
    }

    [Fact]
    public void WheelAngleRoundsToTheNearLevelWithinItsClamps()
    {
        RotateCircle circle = Wheel(10);
        float angle = LevelController.eachAngle;
        // Rounding goes to the nearest step: 4.4 steps gives 4 and 4.5 gives 5, while 1.2 is held
        // at 2.
        Dictionary<float, int> expected = new Dictionary<float, int>
        {
            { 4.4f * angle, 4 }, { 4.5f * angle, 5 }, { 1.2f * angle, 2 }
        };
        foreach (KeyValuePair<float, int> pair in expected)
        {
            circle.transform.localEulerAngles = new Vector3(0, 0, pair.Key);
            Engine.RunFrames(1);
            Assert.Equal(pair.Value, RotateCircle.middleLevelIndex);
        }

        circle = Wheel(3);
        // At MainLevel 3, six steps is held back to slot 3, and the angle is written back to three
        // steps.
        circle.transform.localEulerAngles = new Vector3(0, 0, 6 * angle);
        Engine.RunFrames(1);
        Assert.Equal(3, RotateCircle.middleLevelIndex);
        Assert.Equal(3 * angle, circle.transform.localEulerAngles.z, 3);
    }

    [Fact]
    public void HudFollowsCharmEnergyBoxAndNextFriend()
    {
        TestGame.LoadShipped();
        gm.player.MainLevel = 3;
        gm.player.boxProgress = 2;
        PlayerController hud = Scenes.Hud();
        Scenes.Wheel();
        // Sixty frames run before anything is read.
        Engine.RunFrames(60);

        // With the 500-wide bar, box progress 2 gives a mask 200 wide.
        Assert.Equal(200, hud.BoxMask.GetComponent<RectTransform>().sizeDelta.x, 3);
        Assert.Equal(2, gm.boxProgress);
        Assert.Equal("再过1关后可以遇见<color=white>大伟</color>", hud.nextFriendText.text);
        Assert.True(hud.nextFriend.activeSelf);

        // Charm 30 minus 50 shows 0 while the effect still shows -50. Energy stops at ENERGY_MAX
        // going up and at 0 going down.
        gm.ModifyCharm(30);
        Assert.Equal("30", hud.charmText.text);
        Assert.Equal("+30", GameObject.Find("Charmsty").GetComponentInChildren<Text>().text);
        gm.ModifyCharm(-50);
        Assert.Equal("0", hud.charmText.text);
        Assert.Equal("-50", GameObject.Find("Charmsty").GetComponentInChildren<Text>().text);
        gm.ModifyEnergy(10);
        Assert.Equal(Const.ENERGY_MAX.ToString(), hud.energyText.text);
        gm.ModifyEnergy(-1000);
        Assert.Equal("0", hud.energyText.text);

        // At MainLevel 4 the banner hides.
        gm.player.MainLevel = 4;
        hud.UpdateNextFriendText();
        Assert.False(hud.nextFriend.activeSelf);
    }

    [Fact]
    public void ChargeByRewardFillsEnergyOnlyWhenNotFullAndWatched()
    {
        TestGame.LoadShipped();
        PlayerController hud = Scenes.Hud();
        // A new player's energy isn't short, so no ad is requested and the label stays null.
        gm.ChargeByReward();
        Assert.Null(EgretDance.Union.EgretAd.LastRewardLabel);

        gm.player.Energy = 40;
        // Unwatched applies to this one ad: energy stays at 40 with a tip, and the next call fills
        // to ENERGY_MAX.
        EgretDance.Union.EgretAd.NextRewardAd = EgretDance.Union.RewardAdOutcome.Unwatched;
        gm.ChargeByReward();
        Assert.Equal(40, gm.player.Energy);
        Assert.Equal("请完整观看视频", Scenes.Tip());

        gm.ChargeByReward();
        Assert.Equal(Const.ENERGY_MAX, gm.player.Energy);
        Assert.Equal(Const.ENERGY_MAX.ToString(), hud.energyText.text);
    }

    [Fact]
    public void EnergyRecoversOnePerRecoverTimeAndKeepsTheRest()
    {
        TestGame.LoadShipped();
        Scenes.Common();
        gm.player.Energy = Const.LEVEL_NEED_ENERGY;
        // Two full recovery periods plus 10 seconds have passed since the last time stamp.
        gm.player.currentTime = new TimeStamp(System.DateTime.Now.AddSeconds(-(2 * Const.RECOVER_ENERGY + 10)));
        gm.DialogueToEnd(ConfigInstance.Instance.GetDialogInfoByLevel(1), DialogueEnum.MAINLEVEL_DIALOGUE, "", false, 1, true, false);
        // Energy starts at LEVEL_NEED_ENERGY and ends at 2. The 10 leftover seconds, or 11 if the
        // clock ticks, must stay in deltaSecond.
        Assert.Equal(2, gm.player.Energy);
        Assert.InRange(gm.player.currentTime.deltaSecond, 10, 11);
    }
}
