/*
 * Exercises the avatar list, random and box-reward avatar unlocks, and the paged scroll view,
 * using the test engine's scene builders and frame stepping. The helpers read AvatarController's
 * static avatarGameObjects and currentAvatarGameObject, so every check sees the list built most
 * recently by List(). List() resets the engine before building the avatar scene and runs one frame
 * before anything is inspected. Each test begins with TestGame.LoadShipped(), so the counts and
 * indexes asserted below come from the shipped configs.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AvatarTests
{
    /// <summary>
    /// xunit makes a new test-class instance for each test, so this holds whatever
    /// GameManager.Instance is when that test's object is constructed.
    /// </summary>
    GameManager gm = GameManager.Instance;

    /// <summary>
    /// Also called a second time within a test, to check that a freshly built list reflects an
    /// unlock made outside it.
    /// </summary>
    AvatarController List()
    {
        Engine.Reset();
        AvatarController avatars = Scenes.Avatars();
        Engine.RunFrames(1);
        return avatars;
    }

    static GameObject Avatar(int index)
    {
        return AvatarController.avatarGameObjects[index];
    }

    /// <summary>
    /// Locked means the avatar's Lock child is active itself (activeSelf), whatever the state of
    /// its parents.
    /// </summary>
    static bool Locked(int index)
    {
        return Avatar(index).transform.Find("Lock").gameObject.activeSelf;
    }

    /// <summary>
    /// The current avatar is identified by the texture name behind its Image sprite, such as
    /// avatar_3.
    /// </summary>
    static string Current()
    {
        return AvatarController.currentAvatarGameObject.GetComponent<Image>().sprite.texture.name;
    }

    [Fact]
    public void ListSelectsUnlockedAvatarsAndUnlocksAdvertisingOnesByAd()
    {
        TestGame.LoadShipped();
        List();
        // With the shipped config there are seven avatars; index 0 starts unlocked and index 3
        // starts locked.
        Assert.Equal(7, AvatarController.avatarGameObjects.Count);
        Assert.False(Locked(0));
        Assert.True(Locked(3));
        Assert.NotNull(Avatar(0).transform.Find("CurrentAvatarSign"));
        Assert.Equal("avatar_0", Current());

        // Clicking locked avatar 3 goes through the reward ad: afterwards it is unlocked, carries
        // the current sign in place of avatar 0, is saved as "3", and the ad's last reward label
        // is the avatar-unlock label.
        Avatar(3).GetComponent<Button>().onClick.Invoke();
        Engine.RunFrames(1);
        Assert.False(Locked(3));
        Assert.NotNull(Avatar(3).transform.Find("CurrentAvatarSign"));
        Assert.Null(Avatar(0).transform.Find("CurrentAvatarSign"));
        Assert.Equal("avatar_3", Current());
        Assert.Equal("3", gm.LoadSave().CurrentAvatar);
        Assert.Equal(Const.AD_LABEL_UNLOCK_AVATAR, EgretDance.Union.EgretAd.LastRewardLabel);

        // Avatar 1's click is expected to raise the not-unlocked tip, which is checked at once
        // without running a frame.
        Avatar(1).GetComponent<Button>().onClick.Invoke();
        Assert.Equal("头像未解锁", Scenes.Tip());

        // Selecting an unlocked avatar updates the player, the dialog's own avatar texture and the
        // list's current image, all without a frame step.
        Avatar(0).GetComponent<Button>().onClick.Invoke();
        Assert.Equal("0", gm.player.CurrentAvatar);
        Assert.Equal("avatar_0", gm.dialog.myAvatar.name);
        Assert.Equal("avatar_0", Current());

        // 在别处解锁的头像，下次打开列表时显示为已解锁
        gm.UnlockAvatar(ConfigInstance.Instance.Avatars["6"]);
        List();
        Assert.False(Locked(6));
    }

    [Fact]
    public void RandomUnlockByCharmCostsMoreEachTime()
    {
        TestGame.LoadShipped();
        Scenes.Common();
        gm.player.Charm = Const.RANDOM_UNLOCK_AVATAR_CHARM - 1;
        // One charm below the base price is not enough, so the unlock returns null.
        Assert.Null(gm.RandomUnlockAvatar());

        gm.player.Charm = 1000;
        AvatarConfig first = gm.RandomUnlockAvatar();
        AvatarConfig second = gm.RandomUnlockAvatar();
        // Two unlocks from 1000 charm cost 2 * base + one add step, so the second unlock costs
        // RANDOM_UNLOCK_AVATAR_ADD_CHARM more than the first.
        Assert.Equal(1000 - 2 * Const.RANDOM_UNLOCK_AVATAR_CHARM - Const.RANDOM_UNLOCK_AVATAR_ADD_CHARM, gm.player.Charm);
        // Random unlocks pick CHARM-condition avatars with distinct UUIDs and leave the latest one
        // current; avatarManager.avatars is indexed by the parsed UUID.
        Assert.Equal(AvatarConditionEnum.CHARM, first.Condition.Type);
        Assert.NotEqual(first.UUID, second.UUID);
        Assert.Equal(second.UUID, gm.player.CurrentAvatar);
        Assert.True(gm.avatarManager.avatars[int.Parse(first.UUID)].unlock);

        // A third attempt returns null and RandomUnlockAvatarCount stays at 2.
        Assert.Null(gm.RandomUnlockAvatar());
        Assert.Equal(2, gm.player.RandomUnlockAvatarCount);
    }

    [Fact]
    public void BoxRewardAdGivesAnAdvertisingAvatarInTheUnlockBox()
    {
        TestGame.LoadShipped();
        List();
        // boxProgress starts at ADV_NEED_LEVELNUM and the unlock call resets it to 0.
        gm.player.boxProgress = Const.ADV_NEED_LEVELNUM;
        // A hand-built parent holds an active Box and an inactive UnlockBox; after the call the
        // two swap visibility.
        GameObject parent = new GameObject("BoxParent");
        GameObject box = Scenes.Child(parent, "Box");
        Scenes.Child(parent, "UnlockBox").SetActive(false);
        // The UnlockAvatar prefab gets an Image and an UnLockAvatar component; afterwards the
        // UnlockBox's first child is checked for the unlocked avatar's sprite.
        GameObject unlock = GameObject.CreatePrefab("UnlockAvatar");
        unlock.AddComponent<Image>();
        unlock.AddComponent<UnLockAvatar>();

        gm.UnlockAvatarByBoxRewardAd(box, unlock);
        // The chosen avatar is read from avatarConfigToUnlock; it must be an ADVERTISING-condition
        // avatar that becomes current and shows unlocked in the list built earlier.
        AvatarConfig avatar = gm.avatarManager.avatarConfigToUnlock;
        Assert.Equal(AvatarConditionEnum.ADVERTISING, avatar.Condition.Type);
        Assert.Equal(avatar.UUID, gm.player.CurrentAvatar);
        Assert.Equal(0, gm.player.boxProgress);
        Assert.False(box.activeSelf);
        Transform unlockBox = parent.transform.Find("UnlockBox");
        Assert.True(unlockBox.gameObject.activeSelf);
        Assert.Equal("avatar_" + avatar.UUID, unlockBox.GetChild(0).GetComponent<Image>().sprite.texture.name);
        Assert.False(Locked(int.Parse(avatar.UUID)));
    }

    /// <summary>
    /// Builds a ScrollRect whose Content has a GridLayoutGroup and count Page children; view.pages
    /// holds the count PageButton images, not the content pages.
    /// </summary>
    static AutoAdsorbScrollView Pages(int count, bool horizontal = true)
    {
        return Scenes.Add<AutoAdsorbScrollView>("AvatarScroll", view =>
        {
            ScrollRect scroll = view.gameObject.AddComponent<ScrollRect>();
            scroll.content = Scenes.Child(view.gameObject, "Content").GetComponent<RectTransform>();
            scroll.content.gameObject.AddComponent<GridLayoutGroup>();
            view.pages = new GameObject[count];
            for (int i = 0; i < count; i++)
            {
                Scenes.Child(scroll.content.gameObject, "Page" + i);
                view.pages[i] = Scenes.Child<Image>(view.gameObject, "PageButton" + i).gameObject;
            }
            // Textures named active and inactive let the tests tell page buttons apart by texture
            // name.
            view.buttonActiveImg = new Texture2D(2, 2) { name = "active" };
            view.buttonInactiveImg = new Texture2D(2, 2) { name = "inactive" };
            view.sliderOnePageDistance = 100;
            view.sliderMultiPageDistance = 10000;
            view.sliderTime = 0.2f;
            view.isHorizontal = horizontal;
        });
    }

    static string PageButton(AutoAdsorbScrollView view, int index)
    {
        return view.pages[index].GetComponent<Image>().sprite.texture.name;
    }

    [Fact]
    public void PagesTurnOnClickAndSettleOnTheNearestAfterADrag()
    {
        TestGame.LoadShipped();
        AutoAdsorbScrollView view = Pages(3);
        ScrollRect scroll = view.GetComponent<ScrollRect>();
        Engine.RunFrames(1);
        Assert.Equal("active", PageButton(view, 0));

        // With three pages ClickTurnPage(2) ends at normalized 0.5, the middle page, with button 1
        // active; 120 frames let the slide finish.
        view.ClickTurnPage(2);
        Engine.RunFrames(120);
        Assert.Equal(0.5f, scroll.horizontalNormalizedPosition, 2);
        Assert.Equal("active", PageButton(view, 1));
        Assert.Equal("inactive", PageButton(view, 0));
        // The sprite is captured and compared one frame later to show the settled button sprite is
        // not replaced each frame.
        Sprite shown = view.pages[1].GetComponent<Image>().sprite;
        Engine.RunFrames(1);
        Assert.Same(shown, view.pages[1].GetComponent<Image>().sprite);

        // NoSlideTurnPage jumps with no frames run, and the out-of-range 5 ends at 1, the last
        // page.
        view.NoSlideTurnPage(5);
        Assert.Equal(1, scroll.horizontalNormalizedPosition);

        // 拖动结束时停到最近的一页，正好在两页中间时取后一页
        foreach (float dragged in new[] { 0.6f, 0.25f })
        {
            // Each pass drags the mouse from x 500 to 300; 0.6 is 0.1 from the middle page at 0.5
            // and 0.4 from the last at 1, while 0.25 is exactly midway between 0 and 0.5.
            Input.mousePosition = new Vector3(500, 0, 0);
            view.OnBeginDrag(null);
            scroll.horizontalNormalizedPosition = dragged;
            Input.mousePosition = new Vector3(300, 0, 0);
            view.OnEndDrag(null);
            Engine.RunFrames(120);
            Assert.Equal(0.5f, scroll.horizontalNormalizedPosition, 2);
            Assert.Equal("active", PageButton(view, 1));
        }

        // 纵向时按上下拖动的距离翻页
        view = Pages(3, false);
        scroll = view.GetComponent<ScrollRect>();
        Engine.RunFrames(1);
        // The vertical view reads the y distance, 500 to 300, and settles from 0.6 to 0.5 just as
        // the horizontal one does.
        Input.mousePosition = new Vector3(0, 500, 0);
        view.OnBeginDrag(null);
        scroll.verticalNormalizedPosition = 0.6f;
        Input.mousePosition = new Vector3(0, 300, 0);
        view.OnEndDrag(null);
        Engine.RunFrames(120);
        Assert.Equal(0.5f, scroll.verticalNormalizedPosition, 2);
    }
}
