/*
 * Tests the daily sign-in panel and the settings menu. SignInScene resets the engine, builds the
 * common and sign-in objects and runs one frame. Player state on gm survives the reset, so moving
 * signData back a day between builds simulates the next day. OpenMenu finds the open menu by the
 * name "Menu". The menu helpers read and write PlayerPrefs "music" and "shock".
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SignInAndMenuTests
{
    GameManager gm = GameManager.Instance;

    SignInController SignInScene()
    {
        Engine.Reset();
        Scenes.Common();
        SignInController signIn = Scenes.SignIn();
        Engine.RunFrames(1);
        return signIn;
    }

    static GameObject Day(int index)
    {
        return GameObject.Find("SignIn_Button" + index);
    }

    static bool PanelShown(SignInController signIn)
    {
        // The shown state is read from a child named SignIn under the controller.
        return signIn.transform.Find("SignIn").gameObject.activeSelf;
    }

    [Fact]
    public void NewPlayerSignsInOnceADayForSevenDays()
    {
        TestGame.LoadShipped();
        SignInController signIn = SignInScene();
        Assert.True(PanelShown(signIn));
        for (int i = 0; i < 7; i++) Assert.Equal(i == 0, Day(i).GetComponent<Button>().interactable);

        // Day 0 gives 50 charm, disables its button and adds mask1. It also saves signNum 1 with
        // today's date.
        signIn.OnButtonClickToGetReward(0);
        Assert.Equal(50, gm.player.Charm);
        Assert.False(Day(0).GetComponent<Button>().interactable);
        Assert.NotNull(Day(0).transform.Find("mask1"));
        Player saved = gm.LoadSave();
        Assert.Equal(1, saved.signNum);
        Assert.Equal(DateTime.Today, DateTime.Parse(saved.signData).Date);

        // 同一天不再打开
        Assert.False(PanelShown(SignInScene()));

        // 第二天
        gm.player.signData = DateTime.Now.AddDays(-1).ToString();
        // A sign date of yesterday reopens the panel. Day 1 adds 100 more, reaching 150.
        signIn = SignInScene();
        Assert.True(PanelShown(signIn));
        Assert.True(Day(1).GetComponent<Button>().interactable);
        Assert.False(Day(0).GetComponent<Button>().interactable);
        Assert.NotNull(Day(0).transform.Find("mask1"));
        signIn.OnButtonClickToGetReward(1);
        Assert.Equal(150, gm.player.Charm);

        // 第七天解锁活动头像
        gm.player.signNum = 6;
        // On the seventh day the reward sets avatar "6", shows the avatar_6 picture and brings
        // signNum to 7.
        gm.player.signData = DateTime.Now.AddDays(-1).ToString();
        signIn = SignInScene();
        signIn.OnButtonClickToGetReward(6);
        Assert.Equal("6", gm.player.CurrentAvatar);
        Assert.Equal("avatar_6", Day(6).transform.Find("UnlockAvatar").GetComponent<Image>().sprite.texture.name);
        Assert.Equal(7, gm.player.signNum);

        // 七天后开始新一轮
        gm.player.signData = DateTime.Now.AddDays(-1).ToString();
        // After seven days, the next day's first build hides the panel and resets signNum to 0;
        // only the following build shows day 0 open without a mask.
        Assert.False(PanelShown(SignInScene()));
        Assert.Equal(0, gm.player.signNum);
        signIn = SignInScene();
        Assert.True(PanelShown(signIn));
        Assert.True(Day(0).GetComponent<Button>().interactable);
        Assert.Null(Day(0).transform.Find("mask1"));
    }

    [Fact]
    public void ClosedSignInFadesOutAndIsRemoved()
    {
        TestGame.LoadShipped();
        SignInController signIn = SignInScene();
        // The CanvasGroup is partly faded after 10 frames. By 40 frames the object is destroyed,
        // which Unity's == null reports.
        signIn.CloseSignIn();
        Engine.RunFrames(10);
        Assert.InRange(signIn.GetComponent<CanvasGroup>().alpha, 0.01f, 0.99f);
        Engine.RunFrames(30);
        Assert.True(signIn == null);
        Assert.False(SignInController.isRewardTake);
    }

    static MenuController OpenMenu()
    {
        return GameObject.Find("Menu").GetComponent<MenuController>();
    }

    [Fact]
    public void MenuOpensOnceAndSwitchesMusicAndVibration()
    {
        TestGame.LoadShipped();
        PlayerPrefs.DeleteAll();
        // Prefs are cleared so both switches start unset. Calling ShowMenu twice still leaves one
        // child, grown from 0.1 to full scale.
        MenuController home = Scenes.Menu();
        Engine.RunFrames(1);
        home.ShowMenu();
        home.ShowMenu();
        Engine.RunFrames(60);
        Transform parent = GameObject.FindGameObjectWithTag(Tags.Menu).transform;
        Assert.Equal(1, parent.childCount);
        Assert.Equal(Vector3.one, OpenMenu().transform.localScale);
        Assert.Equal("button_open", GameObject.Find("BGM_Button").GetComponent<Image>().sprite.texture.name);

        AudioSource music = GameObject.FindGameObjectWithTag(Tags.BGM).GetComponent<AudioSource>();
        // MusicControl flips the pref between 0 and 1, together with the AudioSource and the
        // button's sprite.
        OpenMenu().MusicControl();
        Assert.Equal(0, PlayerPrefs.GetInt("music"));
        Assert.False(music.enabled);
        Assert.Equal("button_close", GameObject.Find("BGM_Button").GetComponent<Image>().sprite.texture.name);
        OpenMenu().MusicControl();
        Assert.Equal(1, PlayerPrefs.GetInt("music"));
        Assert.True(music.enabled);

        // 震动开着时按钮点击震动
        Button shock = home.GetComponent<Button>();
        // With vibration on, a button click calls setVibrator once. After ShockControl turns it
        // off, the count stays at 1.
        shock.onClick.Invoke();
        Assert.Equal(1, AndroidJavaObject.CallCounts["setVibrator"]);
        OpenMenu().ShockControl();
        Assert.Equal(0, PlayerPrefs.GetInt("shock"));
        Assert.Equal("button_close", GameObject.Find("Shock_Button").GetComponent<Image>().sprite.texture.name);
        Engine.RunFrames(1);
        shock.onClick.Invoke();
        Assert.Equal(1, AndroidJavaObject.CallCounts["setVibrator"]);

        OpenMenu().JumpToPrivacyPolity();
        OpenMenu().JumpToTermsOfUse();
        // The links open in call order.
        Assert.Equal(new[] { Const.PRIVACY_POLICY, Const.TERMS_OF_USE }, Application.OpenedURLs);

        OpenMenu().CloseMenu();
        Engine.RunFrames(1);
        Assert.Null(GameObject.Find("Menu"));
    }

    [Fact]
    public void SwitchPrefsCountMissingAsOnAndOnlyZeroAsOff()
    {
        TestGame.LoadShipped();
        // A missing pref counts as on and is written back as 1; only 0 turns the switch off.
        foreach (int? music in new int?[] { null, 0, 1 })
        {
            Engine.Reset();
            PlayerPrefs.DeleteAll();
            if (music != null)
            {
                PlayerPrefs.SetInt("music", music.Value);
                PlayerPrefs.SetInt("shock", music.Value);
            }
            Scenes.Menu().ShowMenu();
            Engine.RunFrames(1);
            Assert.Equal(music != 0, GameObject.FindGameObjectWithTag(Tags.BGM).GetComponent<AudioSource>().enabled);
            Assert.Equal(music ?? 1, PlayerPrefs.GetInt("music"));
            Assert.Equal(music != 0, OpenMenu().openShock);
            Assert.Equal(music ?? 1, PlayerPrefs.GetInt("shock"));
        }
    }

    [Fact]
    public void MusicControllerKeepsOneInstanceAcrossScenes()
    {
        Engine.Reset();
        GameObject first = new GameObject("BGM");
        MusicController music = first.AddComponent<MusicController>();
        // The first instance outlives the scene load and the later one is destroyed.
        UnityEngine.SceneManagement.SceneManager.LoadScene("game");
        Engine.RunFrames(1);
        GameObject second = new GameObject("BGM");
        second.AddComponent<MusicController>();
        Engine.RunFrames(1);
        Assert.Same(music, MusicController.Instance);
        Assert.True(first != null);
        Assert.True(second == null);
    }
}
