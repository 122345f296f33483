using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The objects a scene holds that the scripts look up, built as the host would build them
/// (there are no scene files here). Prefab templates are made with GameObject.CreatePrefab.
/// </summary>
public static class Scenes
{
    public static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    public static T Child<T>(GameObject parent, string name) where T : Component
    {
        return Child(parent, name).AddComponent<T>();
    }

    public static Texture2D Blank()
    {
        return new Texture2D(4, 4);
    }

    /// <summary>What every scene has: the camera, the tip util with its Tip prefab and the
    /// GameController with PlayerController and its charm and energy texts.</summary>
    public static PlayerController Common()
    {
        new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        GameObject tip = GameObject.CreatePrefab("Tip");
        Child<Text>(tip, "Text");
        new GameObject("TipUtil").AddComponent<TipsAnimation>().Tip = tip;
        GameObject controller = new GameObject("GameController") { tag = Tags.GameController };
        PlayerController player = controller.AddComponent<PlayerController>();
        player.charmText = Child<Text>(controller, "Charm");
        player.energyText = Child<Text>(controller, "Energy");
        return player;
    }

    /// <summary>Runs one frame and gives the scene loaded at its end (null when none).</summary>
    public static string NextScene()
    {
        string next = null;
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += (scene, mode) => next = scene.name;
        Engine.RunFrames(1);
        return next;
    }

    /// <summary>Runs the frames a tip takes to show and gives the newest tip's text (null when
    /// none shows).</summary>
    public static string Tip()
    {
        Transform tipUtil = GameObject.Find("TipUtil").transform;
        Engine.RunFrames(31);
        return tipUtil.childCount > 0 ? tipUtil.GetChild(tipUtil.childCount - 1).GetComponentInChildren<Text>().text : null;
    }

    static GameObject MessageSide(GameObject message, string side, out Text text, out Text name, out Image avatar)
    {
        GameObject root = Child(message, side);
        root.AddComponent<AudioSource>();
        avatar = Child<Image>(root, side + "Avatar");
        name = Child<Text>(root, side + "Name");
        GameObject bubble = Child(root, side + "Bubble");
        bubble.AddComponent<Image>();
        text = Child<Text>(bubble, side + "Text");
        return root;
    }

    /// <summary>The chat message prefab, laid out as DialogMessage looks it up: each side holds
    /// its avatar, name and bubble (with the text), the left side also the picture.</summary>
    static GameObject MessagePrefab()
    {
        GameObject message = GameObject.CreatePrefab("Message");
        DialogMessage dm = message.AddComponent<DialogMessage>();
        Text text;
        GameObject left = MessageSide(message, "Left", out text, out dm.targetName, out dm.TargetAvatar);
        dm.leftMsg = text.gameObject;
        MessageSide(message, "Right", out text, out dm.myName, out dm.MyAvatar);
        dm.rightMsg = text.gameObject;
        GameObject picture = Child(left, "MsgImage");
        dm.MsgImage = picture.AddComponent<Image>();
        picture.AddComponent<Button>();
        picture.GetComponent<RectTransform>().sizeDelta = new Vector2(400, 300);
        Child(picture, "Advertising").SetActive(false);
        picture.SetActive(false);
        return message;
    }

    /// <summary>The dialog scene: "Dialog" with its end panel and answer buttons, the chat list,
    /// the picture background, and what every scene has.</summary>
    public static Dialog Dialog()
    {
        Common();
        GameObject canvasImage = new GameObject("Canvas_Image");
        GameObject background = Child(canvasImage, "Background");
        background.AddComponent<Image>().color = new Color(0, 0, 0, 0);
        background.SetActive(false);

        GameObject chat = new GameObject("Chat");
        ScrollRect scroll = chat.AddComponent<ScrollRect>();
        scroll.viewport = Child(chat, "Viewport").GetComponent<RectTransform>();
        scroll.viewport.sizeDelta = new Vector2(1080, 1200);
        scroll.content = Child(chat, "Content").GetComponent<RectTransform>();

        GameObject dialogGO = new GameObject("Dialog");
        dialogGO.SetActive(false);
        Dialog dialog = dialogGO.AddComponent<Dialog>();
        dialog.MessageList = chat.AddComponent<DialogMessageList>();
        dialog.MessageList.itemPrefab = MessagePrefab();
        dialog.AnswerButtons = new GameObject[2];
        for (int i = 0; i < 2; i++)
        {
            GameObject button = Child(dialogGO, "Answer" + i);
            button.AddComponent<Button>();
            Child<Text>(button, "Text");
            button.SetActive(false);
            dialog.AnswerButtons[i] = button;
        }
        Child(dialogGO, "SelectionAdvertising").SetActive(false);
        dialog.EndPanel = Child(dialogGO, "EndPanel");
        dialog.Evaluate = Child<Text>(dialog.EndPanel, "Evaluate");
        dialog.Award = Child(dialog.EndPanel, "Award");
        Child<Text>(dialog.Award, "Text");
        dialog.RewardOffer = Child(dialog.EndPanel, "RewardOffer");
        dialog.Ad_Button = Child(dialog.EndPanel, "Ad_Button");
        dialog.Button = Child<Text>(Child(dialog.EndPanel, "Button"), "Text");
        dialogGO.AddComponent<DialogClickHandler>();
        dialogGO.SetActive(true);
        return dialog;
    }

    /// <summary>Adds T to a new object that stays inactive until its fields are set by
    /// <paramref name="set"/>, so that its Awake sees them, as a scene's would.</summary>
    public static T Add<T>(string name, System.Action<T> set) where T : Component
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        T component = go.AddComponent<T>();
        set(component);
        go.SetActive(true);
        return component;
    }

    /// <summary>The "game" scene's level wheel: the CircleCenter-tagged centre with RotateCircle
    /// and its collider, LevelController with the level and empty prefabs, CurrentLevel_Text.</summary>
    public static RotateCircle Wheel()
    {
        GameObject level = GameObject.CreatePrefab("LevelPrefab");
        level.AddComponent<Image>();
        level.AddComponent<Button>().onClick.AddListener(level.AddComponent<LevelClickHandler>().OnClick);
        Child<Text>(level, "Level_Text");
        new GameObject("CurrentLevel_Text").AddComponent<Text>();

        RotateCircle circle = Add<RotateCircle>("CircleCenter", c =>
        {
            c.tag = Tags.CircleCenter;
            c.gameObject.AddComponent<BoxCollider2D>();
            c.GetComponent<RectTransform>().sizeDelta = new Vector2(1080, 1080);
            c.sun = GameObject.CreatePrefab("Sun");
            c.sun.AddComponent<Image>();
            c.middleLevelTex = c.originalTex = c.noExistTex = Blank();
            c.sliderTime = 0.2f;
        });
        Add<LevelController>("Levels", c =>
        {
            c.levelGameObj = level;
            c.empty = GameObject.CreatePrefab("Empty");
            c.lockLevelTex = c.unlockLevelTex = Blank();
        });
        return circle;
    }

    /// <summary>The home screen's HUD parts of PlayerController: the box bar, the next-friend
    /// banner ("NextFriend" with ImageController) and the charm effect ("Charmsty").</summary>
    public static PlayerController Hud()
    {
        PlayerController player = Common();
        GameObject box = new GameObject("Box");
        player.BoxImage = Child(box, "BoxImage");
        player.BoxImage.GetComponent<RectTransform>().sizeDelta = new Vector2(500, 40);
        player.BoxMask = Child(box, "BoxMask");
        player.nextFriend = new GameObject("NextFriend");
        player.nextFriendText = Child<Text>(player.nextFriend, "Text");
        player.nextFriend.AddComponent<ImageController>().text = player.nextFriendText;
        GameObject charmsty = new GameObject("Charmsty");
        Child<Text>(charmsty, "Text");
        charmsty.AddComponent<CharmAddEffect>();
        return player;
    }

    /// <summary>The SignIn-tagged object with SignInController, its CanvasGroup and prefabs: the
    /// panel with its seven day buttons, the frames, masks and the unlocked avatar.</summary>
    public static SignInController SignIn()
    {
        GameObject panel = GameObject.CreatePrefab("SignInPanel");
        for (int i = 0; i < 7; i++) Child(panel, "SignIn_Button" + i).AddComponent<Button>();
        panel.SetActive(false);
        GameObject unlock = GameObject.CreatePrefab("UnlockAvatar");
        unlock.AddComponent<Image>();
        unlock.AddComponent<UnLockAvatar>();
        return Add<SignInController>("SignInRoot", c =>
        {
            c.tag = Tags.SignIn;
            c.gameObject.AddComponent<CanvasGroup>();
            c.signIn = panel;
            c.unlockGO = unlock;
            c.rewardFrame = GameObject.CreatePrefab("Frame");
            c.rewardBigFrame = GameObject.CreatePrefab("BigFrame");
            c.mask = GameObject.CreatePrefab("Mask");
            c.mask_big = GameObject.CreatePrefab("BigMask");
        });
    }

    /// <summary>The menu: the Menu-tagged parent, the home's MenuController with the menu prefab
    /// (its own MenuController and the two switch buttons), the BGM-tagged music and
    /// ShockController.</summary>
    public static MenuController Menu()
    {
        Common();
        new GameObject("MenuParent") { tag = Tags.Menu };
        GameObject bgm = new GameObject("BGM") { tag = Tags.BGM };
        bgm.AddComponent<AudioSource>();
        bgm.AddComponent<MusicController>();
        GameObject menu = GameObject.CreatePrefab("MenuPrefab");
        menu.AddComponent<MenuController>();
        menu.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
        Child<Image>(menu, "BGM_Button").gameObject.AddComponent<Button>();
        Child<Image>(menu, "Shock_Button").gameObject.AddComponent<Button>();
        new GameObject("Shock").AddComponent<ShockController>();
        GameObject menuButton = new GameObject("MenuButton");
        menuButton.AddComponent<Button>();
        MenuController home = menuButton.AddComponent<MenuController>();
        home.menuPrefab = menu;
        return home;
    }

    static GameObject ButtonPrefab<T>(string name, System.Func<T, UnityEngine.Events.UnityAction> click) where T : Component
    {
        GameObject prefab = GameObject.CreatePrefab(name);
        prefab.AddComponent<Button>().onClick.AddListener(click(prefab.AddComponent<T>()));
        return prefab;
    }

    /// <summary>The FriendList scene: the FriendContent-tagged parent, FriendController with the
    /// row prefab and the seven button templates, GuideCanvas with its mask, and what every scene
    /// has.</summary>
    public static FriendController Friends()
    {
        Common();
        new GameObject("FriendContent") { tag = Tags.FriendContent };
        GameObject row = GameObject.CreatePrefab("FriendRow");
        Child<Image>(row, "Source");
        Child<Text>(row, Tags.NickName);
        Child<Text>(row, Tags.FriendTarget);
        Child<Text>(Child(row, Tags.favor), Tags.favorText);
        GameObject[] buttons = new GameObject[7];
        for (int i = 0; i < 7; i++)
        {
            buttons[i] = ButtonPrefab<FriendClickHandler>("FriendButton" + i, h => h.OnClick);
            Child<Text>(buttons[i], "Text");
        }
        GuideViewController guide = Add<GuideViewController>("GuideCanvas", g => g.Mask = Child<HollowOutMask>(g.gameObject, "Mask"));
        return Add<FriendController>("Friends", c =>
        {
            c.friendPrefab = row;
            c.friendBtns = buttons;
        });
    }

    /// <summary>The avatar list: AvatarController on the GameController with the avatar button
    /// prefab (its Image and Lock) and the selection sign, the AvatarList and CurrentAvatar
    /// tags.</summary>
    public static AvatarController Avatars()
    {
        Common();
        new GameObject("AvatarList") { tag = Tags.AvatarList };
        new GameObject("CurrentAvatar") { tag = Tags.CurrentAvatar }.AddComponent<Image>();
        GameObject avatar = ButtonPrefab<AvatarClickHandler>("AvatarButton", h => h.OnClick);
        avatar.GetComponent<AvatarClickHandler>().avatarImage = Child<Image>(avatar, "Image");
        Child(avatar, "Lock");
        AvatarController controller = GameObject.Find("GameController").AddComponent<AvatarController>();
        controller.avatarPrefab = avatar;
        controller.currentAvatarSign = GameObject.CreatePrefab("Sign");
        return controller;
    }
}
