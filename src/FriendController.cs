/*
 * Builds the friend list screen: one entry per friend in the friend manager, with avatar,
 * nickname, a hint text, a favor panel and a button whose prefab depends on whether the friend is
 * unlocked and on its unlock condition. The static lists friendGameObjects and friendButtons are
 * filled in loop order, and other methods index them with the position returned by
 * AvatarAndFriendUtil.GetFriendIndexByUUID. variableFriendBtns collects the locked buttons whose
 * condition depends on player progress, so their interactable state can be recomputed. When
 * UPDATE_UNLOCKED_FRIENDS fires, the friend is marked unlocked, its texts are refreshed and its
 * button is swapped.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FriendController : MonoBehaviour
{
    //好友按钮预制
    public GameObject friendPrefab;
    /// <summary>
    /// Prefab slots by index: 0 to 4 are the locked buttons for CHARM, ADVERTISING, MAIN_LEVEL,
    /// FAVOR and AVATAR_VALUE, 5 is the talk button, and 6 is the talk button for an advertising
    /// friend whose dialogue is not finished.
    /// </summary>
    public GameObject[] friendBtns;
    /// <summary>
    /// Static, so it outlives this component; entry i is the entry built for friends[i].
    /// </summary>
    public static List<GameObject> friendGameObjects = new List<GameObject>();
    public static List<GameObject> friendButtons = new List<GameObject>();

    //限制器好友按钮
    private static List<GameObject> variableFriendBtns = new List<GameObject>();
    /// <summary>
    /// Taken from GameManager in Start and shared as a static so the listener can be removed in
    /// OnDestroy.
    /// </summary>
    public static EventDispatcher eventDispatcher;
    // Start is called before the first frame update
    void Start()
    { 
        // Must run before the interactable pass, which only walks the buttons GenerateFriend adds
        // to variableFriendBtns.
        GenerateFriend();//初始化数据
        UpdateFriendUnlockButtonInteractable();//是否可交互
        eventDispatcher = GameManager.Instance.eventDispatcher;
        eventDispatcher.AddListener(GameEventEnum.UPDATE_UNLOCKED_FRIENDS, UpdateUnlockFriendsEvent, this, false);
        Player player = GameManager.Instance.player;
        // The friend guide is shown only on the exact level that unlocks the friend system and
        // only until it is finished.
        if (!player.FinishedFriendGuide && player.MainLevel == Const.UNLOCK_FRIEND_SYSTEM_LEVEL)
        {
            // 好友引导
            GameObject guideCanvas = GameObject.Find("GuideCanvas");
            GuideViewController guideViewController = guideCanvas.GetComponent<GuideViewController>();
            // Points the guide at the button of the first friend, so GenerateFriend must already
            // have filled friendButtons.
            guideViewController.SetTarget(friendButtons[0].GetComponent<RectTransform>());
        }
    }
    /// <summary>
    /// Receives the unlocked friend's UUID as the event payload.
    /// </summary>
    private void UpdateUnlockFriendsEvent(object UUID)
    {
        // The friend counts as unlocked from now on (a video friend keeps its button, so
        // GenerateTalkButton does not mark it). Text and favor are refreshed before the button is
        // swapped.
        GameManager.Instance.friendManager.friends[AvatarAndFriendUtil.GetFriendIndexByUUID(UUID.ToString())].Unlocked = true;
        UpdateFriendData(UUID);
        ChangeFriendButton(UUID);
    }
    // Update is called once per frame
    void Update()
    {
    }
    /// <summary>
    /// The lists are static, so without clearing them a later instance would append after stale
    /// entries and every index lookup would be shifted.
    /// </summary>
    void OnDestroy()
    {
        friendGameObjects.Clear();
        friendButtons.Clear();
        variableFriendBtns.Clear();
        eventDispatcher.RemoveListener(GameEventEnum.UPDATE_UNLOCKED_FRIENDS, this);
    }
    //数据绑定
    private void DataBind(GameObject friendGO, Friend friend)
    {
        String sourceName = friend.Source;
        // A null or empty source falls back to the default avatar resource.
        if (sourceName == null || sourceName == "")
        {
            sourceName = "touxiang_1_png";
        }
        Texture2D avatarTexture = ResourceInstance.Instance.Load<Texture2D>(sourceName);
        // The sprite covers the whole texture with its pivot at the centre.
        Sprite avatarSprite = Sprite.Create(avatarTexture, new Rect(0f, 0f, avatarTexture.width, avatarTexture.height), new Vector2(0.5f, 0.5f));
        friendGO.transform.Find("Source").GetComponent<Image>().sprite = avatarSprite;
    }
    /// <summary>
    /// 解锁好友改变按钮
    /// </summary>
    /// <param name="uuid"></param>
    public void ChangeFriendButton(object uuid)
    {
        // Advertising friends return early and keep the button they already have; every other
        // condition hands the swap to the FriendClickHandler on that friend's button.
        int index = AvatarAndFriendUtil.GetFriendIndexByUUID(uuid.ToString());
        if (GameManager.Instance.friendManager.friends[index].Condition.type == FriendConditionEnum.ADVERTISING)
        {
            return;
        }
        friendButtons[index].GetComponent<FriendClickHandler>().ChangeFriendButton(uuid);
    }
    /// <summary>
    /// 好友总数生成好友
    /// </summary>
    public void GenerateFriend()
    {
       
        // Iterates by position, so friends must already be loaded by FriendManager.ReadFriendData
        // with totalFriends entries.
        for (var i = 0; i < GameManager.Instance.friendManager.totalFriends; i++)
        {
            Friend friend = GameManager.Instance.friendManager.friends[i];
            //生成好友
            GameObject friendGO = Instantiate(friendPrefab);
            //图片绑定
            DataBind(friendGO, friend);
            // After reparenting under the tagged content object, local position and scale are
            // reset so the prefab sits at the parent's origin at scale 1.
            friendGO.transform.SetParent(GameObject.FindGameObjectWithTag(Tags.FriendContent).transform);
            friendGO.transform.localPosition = Vector3.zero;
            friendGO.transform.localScale = Vector3.one;
            friendGO.name = "friend" + i;
            friendGameObjects.Add(friendGO);//保存到集合
            //昵称
            friendGO.transform.Find(Tags.NickName).gameObject.GetComponent<Text>().text = friend.NickName;
            //动态生成按钮
            GameObject btnGO;
            // Unlocked friends get a talk button; whether the friend is an advertising friend is
            // read from the config entry for the UUID.
            if (friend.Unlocked)
            {
                bool isAdFriend = ConfigInstance.Instance.GetFriendInfoConfigByUUID(friend.UUID).Condition.type ==
                                  FriendConditionEnum.ADVERTISING;
                btnGO = GenerateTalkButton(friend.FriendIndex,isAdFriend,friend);
            }
            else
            {
                // Locked friends get a condition-specific unlock button whose label is set below.
                String text = "";
                FriendConditionEnum friendCondition = friend.Condition.type;
                switch (friendCondition)
                {
                    case FriendConditionEnum.CHARM:
                        btnGO = Instantiate(friendBtns[0]);
                        btnGO.name = "UnlockButton" + friend.UUID;
                        // Shows the required charm value in red, using Unity rich-text colour
                        // tags.
                        text = "<color=red>" + friend.Condition.value + "</color>\n魅力";
                        break;
                    case FriendConditionEnum.ADVERTISING:
                        btnGO = Instantiate(friendBtns[1]);
                        btnGO.name = "UnlockButton" + friend.UUID;
                        text = "<color=yellow>加好友</color>";
                        break;
                    case FriendConditionEnum.MAIN_LEVEL:
                        btnGO = Instantiate(friendBtns[2]);
                        btnGO.name = "UnlockButton" + friend.UUID;
                        // Shows current level over required level, e.g. "3/5"; int.Parse throws if
                        // the condition value is not an integer.
                        int level = int.Parse(friend.Condition.value);
                        text = GameManager.Instance.player.MainLevel + "/" + level + "\n加好友";
                        // MAIN_LEVEL, FAVOR and AVATAR_VALUE buttons are tracked because their
                        // interactable state depends on progress; CHARM and ADVERTISING buttons
                        // are not.
                        variableFriendBtns.Add(btnGO);
                        break;
                    case FriendConditionEnum.FAVOR:
                        btnGO = Instantiate(friendBtns[3]);
                        btnGO.name = "UnlockButton" + friend.UUID;
                        text = "<color=pink>加好友</color>";
                        variableFriendBtns.Add(btnGO);
                        break;
                    case FriendConditionEnum.AVATAR_VALUE:
                        btnGO = Instantiate(friendBtns[4]);
                        btnGO.name = "UnlockButton" + friend.UUID;
                        // Shows owned avatars over the required count, e.g. "2/6".
                        text = GameManager.Instance.player.Avatars.Count + "/" + friend.Condition.value + "\n加好友";
                        variableFriendBtns.Add(btnGO);
                        break;
                    // An unknown condition is logged and skipped: the entry stays in
                    // friendGameObjects but gets no button, no visibility setting and no data
                    // update.
                    default:
                        Debug.LogError("好友： "+ friend.UUID + " 按钮错误,解锁类型:" + friend.Condition.type);
                        continue;
                }
                btnGO.transform.Find("Text").gameObject.GetComponent<Text>().text = text;
                btnGO.transform.SetParent(friendGO.transform);
                // Same anchored offset as the talk button in GenerateTalkButton.
                btnGO.GetComponent<RectTransform>().anchoredPosition = new Vector2(-116f, 0f);
                btnGO.transform.localScale = Vector3.one;
                // The click handler needs the friend to know its condition and UUID.
                btnGO.GetComponent<FriendClickHandler>().friend = friend;
            }
            friendButtons.Add(btnGO);//保存到集合
            // Visible is a main-level threshold: with Visible 4 the entry is hidden at MainLevel 3
            // and shown from MainLevel 4.
            if (friend.Visible > GameManager.Instance.player.MainLevel)
            {
                friendGO.SetActive(false);
            }
            else
            {
                friendGO.SetActive(true);
            }
            // Fills the hint text and favor panel for this entry.
            UpdateFriendData(friend.UUID);
        }
    }

    /// <summary>
    /// Precondition: player.relations must contain the friend's UUID, since the dictionary indexer
    /// throws otherwise, and friendGameObjects must already hold the entry at friendIndex.
    /// </summary>
    public GameObject GenerateTalkButton(int friendIndex,bool isAdFriend,Friend friend)
    {
        GameObject btnGO;
        // Dialogue is finished once the dialogue count reaches the length of Const.FAVOR_ADDS.
        bool isFinished = GameManager.Instance.player.relations[friend.UUID].Dialogue >=
                          Const.FAVOR_ADDS.Length;
        // Only an advertising friend with unfinished dialogue gets slot 6; finished or
        // non-advertising friends get slot 5.
        if (isAdFriend && !isFinished)
        {
            btnGO = Instantiate(friendBtns[6]);
        }
        else
        {
            btnGO = Instantiate(friendBtns[5]);
        }
        btnGO.transform.SetParent(friendGameObjects[friendIndex].transform);
        btnGO.GetComponent<RectTransform>().anchoredPosition = new Vector2(-116f, 0f);
        btnGO.transform.localScale = Vector3.one;
        btnGO.GetComponent<FriendClickHandler>().friend = friend;
        btnGO.GetComponent<FriendClickHandler>().friend.Unlocked = true;
        // A finished friend's button shows the completed label on its first Text child; the null
        // check covers a prefab without one.
        if (isFinished)
        {
            Text finishText = btnGO.GetComponentInChildren<Text>();
            if (finishText != null)
            {
                finishText.text = "已攻略";
            }
        }
        btnGO.name = "TalkBtn" + friendIndex;
        return btnGO;
    }

    /// <summary>
    /// 更新好友数据
    /// </summary>
    public void UpdateFriendData(object uuid)
    {
        int index = AvatarAndFriendUtil.GetFriendIndexByUUID(uuid.ToString());
        Friend friend = GameManager.Instance.friendManager.friends[index];
        GameManager.Instance.friendManager.UpdateFriendFavorData();
        GameObject textGO = friendGameObjects[index].transform.Find(Tags.FriendTarget).gameObject;
        GameObject favorGO = friendGameObjects[index].transform.Find(Tags.favor).gameObject;
        Text favorGOText = favorGO.transform.Find(Tags.favorText).gameObject.GetComponent<Text>();
        FriendConditionEnum friendCondition = GameManager.Instance.friendManager.friends[index].Condition.type;
        string unlockText = "";  
        switch (friendCondition)
        {
            case FriendConditionEnum.CHARM:
                //魅力值
                if (!friend.Unlocked)
                {
                    //未添加
                    favorGO.SetActive(false);
                    String value = friend.Condition.value;
                    unlockText = "只需"+ value + "魅力即可成为好友";
                }
                else
                {
                    //已经添加
                    favorGO.SetActive(true);
                    unlockText = "已添加的好友";
                    favorGOText.text = ("当前好感度：" + friend.FavorValue);
                }
                break;
            //观看视频
            case FriendConditionEnum.ADVERTISING:
                if (!friend.Unlocked)
                {
                    favorGO.SetActive(false);
                    unlockText = "观看视频即可成为好友";
                }
                else
                {
                    //已经添加
                    favorGO.SetActive(true);
                    unlockText = "已添加的好友";
                    favorGOText.text ="当前好感度：" + friend.FavorValue;
                }
                break;
            //主关卡数
            case FriendConditionEnum.MAIN_LEVEL:
                if (!friend.Unlocked)
                {
                    favorGO.SetActive(false);
                    // Remaining levels are clamped at zero, e.g. required 5 with MainLevel 7 gives
                    // -2, shown as 0.
                    int level = int.Parse(GameManager.Instance.friendManager.friends[index].Condition.value) - GameManager.Instance.player.MainLevel;
                    level = level < 0 ? 0 : level;
                    unlockText = "再通过"+level+"关即可成为好友";
                }
                else
                {
                    favorGO.SetActive(true);
                    unlockText = "已添加的好友";
                    favorGOText.text =  ("当前好感度：" + friend.FavorValue);
                }
                break;
            //好友好感度
            case FriendConditionEnum.FAVOR:
                if (!friend.Unlocked)
                {
                    favorGO.SetActive(false);
                    // The FAVOR value has the form "uuid|favor"; with empty entries removed, a
                    // value missing either part leaves no index 1 and throws.
                    String[] conditionString = GameManager.Instance.friendManager.friends[index].Condition.value.Split(new[] {"|"},StringSplitOptions.RemoveEmptyEntries);
                    string uuidString = conditionString[0];
                    String favorString = conditionString[1];
                    // Linear search for the target friend's position; the last match wins, and if
                    // none matches, index 0 stays and the first friend's nickname is shown.
                    int friendTargetIndex = 0;
                    for (var friendIndex = 0; friendIndex < GameManager.Instance.friendManager.friends.Count; friendIndex++)
                    {
                        if (GameManager.Instance.friendManager.friends[friendIndex].UUID == uuidString)
                        {
                            friendTargetIndex = friendIndex;
                        }
                    }
                    unlockText = "只需" + GameManager.Instance.friendManager.friends[friendTargetIndex].NickName +"的好感度到达"+favorString+"即可成为好友";
                }
                else
                {
                    favorGO.SetActive(true);
                    unlockText = "已添加的好友";
                    favorGOText.text = "当前好感度：" + friend.FavorValue;
                }
                break;
            case FriendConditionEnum.AVATAR_VALUE:
                if (!friend.Unlocked)
                {
                    favorGO.SetActive(false);
                    unlockText = "解锁" + GameManager.Instance.friendManager.friends[index].Condition.value+"个头像即可成为好友";
                }
                else
                {
                    favorGO.SetActive(true);
                    unlockText = "已添加的好友";
                    favorGOText.text = ("当前好感度：" + friend.FavorValue);
                }
                break;
        }
        textGO.GetComponent<Text>().text = unlockText;
    }

    /// <summary>
    /// Recomputes interactable only for buttons in variableFriendBtns, defaulting to true.
    /// MAIN_LEVEL needs required minus MainLevel to be at most 0 (required 5 at level 5 gives 0,
    /// enabled). FAVOR needs a relation with the target UUID whose favor reaches the threshold, so
    /// a missing relation disables the button. AVATAR_VALUE needs the avatar count to reach the
    /// required number.
    /// </summary>
    public void UpdateFriendUnlockButtonInteractable()
    {
        for (var i = 0; i < variableFriendBtns.Count; i++)
        {
            FriendCondition conditon = variableFriendBtns[i].GetComponent<FriendClickHandler>().friend.Condition;
            Button friendBtn = variableFriendBtns[i].GetComponent<Button>();
            FriendConditionEnum friendCondition = conditon.type;
            string value = conditon.value;
            bool isInteract = true;
            switch (friendCondition)
            {
                //主关卡数
                case FriendConditionEnum.MAIN_LEVEL:
                    int count = int.Parse(value) - GameManager.Instance.player.MainLevel;
                    isInteract = count <= 0;
                    break;
                //好友好感度
                case FriendConditionEnum.FAVOR:
                    String[] conditionString = value.Split(new[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
                    string uuidString = conditionString[0];
                    int favorValue = int.Parse(conditionString[1]);
                    if (!(GameManager.Instance.player.relations.ContainsKey(uuidString) &&
                          GameManager.Instance.player.relations[uuidString].FavorValue >= favorValue))
                    {
                        isInteract = false;
                    }
                    break;
                case FriendConditionEnum.AVATAR_VALUE:
                    int needCount = int.Parse(value);
                    isInteract = needCount <= GameManager.Instance.player.Avatars.Count;
                    break;
                case FriendConditionEnum.CHARM:
                    break;
                case FriendConditionEnum.ADVERTISING:
                    break;
            }
            friendBtn.interactable = isInteract;
        }
    }
} 
