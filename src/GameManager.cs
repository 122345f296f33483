/*
 * Holds the single, lazily created game state object. It owns the player record and writes it
 * whole to one save file with BinaryFormatter. It applies every change to charm, energy, avatars,
 * friends and level progress, and announces each change through eventDispatcher. The rewarded-ad
 * methods share one pattern. Each sets the loadReward guard and builds a listener whose complete
 * and reward-verify callbacks set a captured flag. Only the close callback grants the reward, and
 * the close or error callback clears the guard. LoadOrCreatePlayer must run before init, and init
 * before any method that dispatches events or shows ads.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

public class GameManager
{

    /// <summary>
    /// Created on first access to Instance; being a plain static, it stays alive across Unity scene
    /// loads.
    /// </summary>
    private static GameManager _instance = null;
    public string MODE = "build";
    /// <summary>
    /// Re-entry guard shared by the rewarded-ad methods: set before an ad is requested and cleared
    /// only in that ad's close or error callback, so further ad requests return at once while one
    /// is pending.
    /// </summary>
    public bool loadReward = false;
    /// <summary>
    /// One fixed save file, evaluated once when the class is first used; every SaveGame overwrites
    /// it.
    /// </summary>
    private static string SavePath = Application.persistentDataPath + "/gamesave.save";
    /// <summary>
    /// Copied from a loaded save in PlayerInit; the progression and box-ad code below read and
    /// write player.boxProgress, not this field.
    /// </summary>
    public float boxProgress = 0;

    

    public static GameManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GameManager();
            }

            return _instance;
        }
    }

    /// <summary>
    /// Needs player already set by LoadOrCreatePlayer, because the last step indexes the avatar
    /// config with player.CurrentAvatar. It also creates eventDispatcher and rewardAdController,
    /// which the unlock, modify and ad methods dereference. ConfigInstance is initialised first
    /// because the avatar lookup reads it.
    /// </summary>
    public void init()
    {
        ConfigInstance.Instance.init();
        eventDispatcher = new EventDispatcher();
        rewardAdController = new GameRewardAdController();
        rewardAdController.Init();
        avatarManager = new AvatarManager();
        friendManager = new FriendManager();

        avatarManager.ReadAvatarData();
        friendManager.ReadFriendData();
        // Caches the current avatar texture on the shared dialog controller; SelectAvatar
        // refreshes the same field whenever the avatar changes.
        dialog.myAvatar = ResourceInstance.Instance.Load<Texture2D>(ConfigInstance.Instance.Avatars[player.CurrentAvatar].Source);

    }

    /// <summary>
    /// A missing save file makes LoadSave return null, which PlayerInit turns into a fresh default
    /// player.
    /// </summary>
    public void LoadOrCreatePlayer()
    {
        Player saveData = Instance.LoadSave();
        Instance.PlayerInit(saveData);
    }

    /// <summary>
    /// File.Create truncates any existing save, and the whole player graph is serialized, so
    /// relations, lists and the TimeStamp must all be serializable or Serialize throws.
    /// </summary>
    public void SaveGame()
    {
        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Create(SavePath);

        bf.Serialize(file, player);
        file.Close();
    }

    /// <summary>
    /// Returns null when no file exists, so the caller builds a new player. An unreadable file
    /// makes Deserialize throw, and this method does not catch that.
    /// </summary>
    public Player LoadSave()
    {
        BinaryFormatter bf = new BinaryFormatter();
        if (!File.Exists(SavePath))
        {
            return null;
        }
        using FileStream file = File.Open(SavePath, FileMode.Open);
        Debug.Log("加载存档" + SavePath);
        Player loadPlayer = (Player)bf.Deserialize(file);
        file.Close();
        return loadPlayer;
    }

    /// <summary>
    /// Removes only the file; the in-memory player is unchanged and is written back by the next
    /// SaveGame.
    /// </summary>
    public void ClearSave()
    {
        if (!File.Exists(SavePath))
        {
            return;
        }
        File.Delete(SavePath);
    }

    /// <summary>
    /// A non-null save replaces the player object wholesale; otherwise a default player is built
    /// and is not written to disk until the first SaveGame.
    /// </summary>
    public void PlayerInit(Player saveData)
    {
        if (saveData != null)
        {
            player = saveData;

            boxProgress = player.boxProgress;
        }
        else
        {

            // A fresh player owns avatar "0" and has it selected, so init's texture lookup uses
            // that key; energy starts at 100 and no friends are unlocked.
            player = new Player
            {
                NickName = "",
                Charm = 0,
                Energy = 100,
                MainLevel = 0,
                relations = new Dictionary<string, Relation>(),
                Avatars = new List<string>(new string[]{ "0"}),
                CurrentAvatar = "0",
                currentTime = new TimeStamp(DateTime.Now),
                signData = DateTime.MinValue.ToString(),

                boxProgress = 0,

                Advertising = new List<string>(),

                RandomUnlockAvatarCount = 0,
                FinishedFriendGuide = false
            };
        }
    }


    /// <summary>
    /// Stored and persisted immediately, unlike charm and energy changes, which are saved only by a
    /// later SaveGame.
    /// </summary>
    public void SetPlayerSignIn(int signNum, string signData)
    {
        player.signNum = signNum;
        player.signData = signData;
        SaveGame();
    }


    /// <summary>
    /// Charm cost rises with each random unlock: cost = RandomUnlockAvatarCount ×
    /// RANDOM_UNLOCK_AVATAR_ADD_CHARM + RANDOM_UNLOCK_AVATAR_CHARM. If the two constants were 50
    /// and 100, the third unlock (count 2) would check and charge 200. The pool is every
    /// charm-condition avatar the player does not own; an empty pool returns null without charging.
    /// </summary>
    public AvatarConfig RandomUnlockAvatar()
    {
        if (player.Charm < player.RandomUnlockAvatarCount * Const.RANDOM_UNLOCK_AVATAR_ADD_CHARM + Const.RANDOM_UNLOCK_AVATAR_CHARM)
        {
            Debug.LogError("角色魅力值不够解锁");
            return null;
        }
        Dictionary<string, AvatarConfig> avatarsByCondition = ConfigInstance.Instance.GetAvatarsMapByCondition(AvatarConditionEnum.CHARM);

        List<AvatarConfig> RandomList = new List<AvatarConfig>();
        foreach (var i in avatarsByCondition)
        {
            if (player.Avatars.IndexOf(i.Value.UUID) < 0)
            {
                RandomList.Add(i.Value);
            }
        }
        if (RandomList.Count == 0)
        {
            return null;
        }
        // Sorting by numeric UUID gives the random index a fixed order for a given pool. Each UUID
        // must parse as an int or the comparison throws.
        RandomList.Sort((x, y) => int.Parse(x.UUID) - int.Parse(y.UUID));
        // Random.Range with int arguments excludes the maximum, so index falls in 0..Count-1.
        int index = UnityEngine.Random.Range(0, RandomList.Count);
        AvatarConfig updateAppearanceAvatarConfig = RandomList[index];

        UnlockAvatar(updateAppearanceAvatarConfig);
        SelectAvatar(updateAppearanceAvatarConfig.UUID);
        // Computed with the counter not yet incremented, so the charged price equals the price
        // checked above. The charm change and counter increment are not saved here; the saves
        // inside UnlockAvatar and SelectAvatar ran earlier.
        ModifyCharm(-(player.RandomUnlockAvatarCount * Const.RANDOM_UNLOCK_AVATAR_ADD_CHARM + Const.RANDOM_UNLOCK_AVATAR_CHARM));


        player.RandomUnlockAvatarCount++;
        eventDispatcher.DispatchEvent(GameEventEnum.UPDATE_RANDOM_UNLOCK_AVATAR_COUNT, player.RandomUnlockAvatarCount);


        return RandomList[index];
    }
    


    /// <summary>
    /// Rejects avatars whose condition is not ADVERTISING and resets the guard it just set. On a
    /// rewarded close the avatar is unlocked and selected, then shown through the AvatarController
    /// found by tag at avatarIndex.
    /// </summary>
    public void UnlockAvatarByRewardAd(AvatarConfig avatarConfig, int avatarIndex, GameObject avatarGameObject)
    {
        if (loadReward)
        {
            return;
        }
        loadReward = true;

        if (avatarConfig.Condition.Type != AvatarConditionEnum.ADVERTISING)
        {
            Debug.LogError("错误，该头像不可以通过广告解锁。UUID:" + avatarConfig.UUID);
            loadReward = false;
            return;
        }
        // Captured by the callbacks below; either a completed ad or a verified reward sets it.
        // AdCloseAction reads it, so the reward is applied only after the ad is dismissed.
        var AdCompleted = false;
        GameRewardAdListener gameRewardAdListener = new GameRewardAdListener
        {
            AdCompleteAction = () =>
            {
               
                AdCompleted = true;
            },
            RewardVerifyAction = (bool reward, int num, string name) =>
            {
                
                if (reward)
                {
                    AdCompleted = true;
                }
            },
            AdCloseAction = () =>
            {
                loadReward = false;
                if (AdCompleted)
                {
                    UnlockAvatar(avatarConfig);
                    SelectAvatar(avatarConfig.UUID);
                    GameObject.FindGameObjectWithTag(Tags.GameController).GetComponent<AvatarController>().ShowUnlockAvatarByIndex(avatarIndex);
                }
                

            },
            AdErrorAction = () =>
            {
                GameObject.Find("TipUtil").GetComponent<TipsAnimation>().InitTip("广告获取失败");
                loadReward = false;
            }
        };
        rewardAdController.ShowReward(gameRewardAdListener, Const.AD_LABEL_UNLOCK_AVATAR);
    }


    /// <summary>
    /// Called from UnlockFriend for ADVERTISING friends. On a rewarded close the friend gets a new
    /// Relation, the unlock is announced, and the first friend dialogue starts.
    /// </summary>
    public void UnlockFriendByRewardAd(FriendInfoConfig friendInfoConfig)
    {
        if (loadReward)
        {
            return;
        }
        loadReward = true;

        if (friendInfoConfig.Condition.type != FriendConditionEnum.ADVERTISING)
        {
            Debug.LogError("错误，该好友不可以通过广告解锁。UUID:" + friendInfoConfig.UUID);
            loadReward = false;
            return;
        }
        var AdCompleted = false;
        GameRewardAdListener gameRewardAdListener = new GameRewardAdListener
        {
            RewardVerifyAction = (bool reward, int num, string name) =>
            {
                if (reward)
                {
                    AdCompleted = true;
                }
            },
            AdCompleteAction = () =>
            {
                AdCompleted = true;
            },
            AdCloseAction = () =>
            {
                loadReward = false;
                if (AdCompleted)
                {
                    // Dictionary.Add throws if the friend is already unlocked.
                    player.relations.Add(friendInfoConfig.UUID, new Relation());
                    eventDispatcher.DispatchEvent(GameEventEnum.UPDATE_UNLOCKED_FRIENDS, friendInfoConfig.UUID);
                    TalkWithFriend(friendInfoConfig.UUID);
                }
                
            },
            AdErrorAction = () =>
            {
                GameObject.Find("TipUtil").GetComponent<TipsAnimation>().InitTip("广告获取失败");
                loadReward = false;
            }
        };
        rewardAdController.ShowReward(gameRewardAdListener, Const.AD_LABEL_UNLOCK_FRIEND);
    }



    /// <summary>
    /// The full-energy check comes before the guard, so a call at maximum energy leaves loadReward
    /// untouched.
    /// </summary>
    public void ChargeByReward()
    {
        
        if (player.Energy >= Const.ENERGY_MAX)
        {
            Debug.LogError("体力满，无需充电");
            return;
        }
        if (loadReward)
        {
            return;
        }
        loadReward = true;


        var AdCompleted = false;
        GameRewardAdListener gameRewardAdListener = new GameRewardAdListener
        {
           
            RewardVerifyAction = (bool reward, int num, string name) =>
            {

                if (reward)
                {
                    AdCompleted = true;
                }
            },
            AdCompleteAction = () =>
            {
                AdCompleted = true;
            },
            AdCloseAction = () =>
            {
                loadReward = false;
                if (AdCompleted)
                {
                    // The top-up is computed when the ad closes, so energy lands on exactly
                    // ENERGY_MAX: with a maximum of 100 and 30 energy left, it adds 70. A close
                    // without reward shows a tip asking the player to watch the whole video.
                    ModifyEnergy(Const.ENERGY_MAX - player.Energy);
                }
                else
                {
                    Debug.Log("广告无奖励退出，显示tips");
                    GameObject.Find("TipUtil").GetComponent<TipsAnimation>().InitTip("请完整观看视频");
                }
            },
            AdErrorAction = () =>
            {
                GameObject.Find("TipUtil").GetComponent<TipsAnimation>().InitTip("广告获取失败");
                loadReward = false;
            }
        };

        rewardAdController.ShowReward(gameRewardAdListener, Const.AD_LABEL_UNLOCK_FRIEND);
    }





    /// <summary>
    /// Both checks run before the guard is set, so a rejected call leaves loadReward unchanged. The
    /// friend must have an ADVERTISING condition and already be unlocked.
    /// </summary>
    public void TalkWithFriendByRewardAd(FriendInfoConfig friendInfoConfig)
    {
        Debug.Log("TalkToFriendByRewardAd");
        if (friendInfoConfig.Condition.type != FriendConditionEnum.ADVERTISING)
        {
            Debug.LogError("错误，该好友不可以通过观看广告进行对话:" + friendInfoConfig.UUID);
            return;
        }
        if (!player.relations.ContainsKey(friendInfoConfig.UUID))
        {
            Debug.LogError("错误，该好友未解锁:" + friendInfoConfig.UUID);
            return;
        }

        if (loadReward)
        {
            return;
        }
        loadReward = true;
        var AdCompleted = false;
        GameRewardAdListener gameRewardAdListener = new GameRewardAdListener
        {
            RewardVerifyAction = (bool reward, int num, string name) =>
            {
               
                if (reward)
                {
                    AdCompleted = true;
                }
            },
            AdCompleteAction = () =>
            {
                AdCompleted = true;
            },
            AdCloseAction = () =>
            {
                loadReward = false;
                if (AdCompleted)
                {
                    TalkWithFriend(friendInfoConfig.UUID);
                }
            },
            AdErrorAction = () =>
            {
                GameObject.Find("TipUtil").GetComponent<TipsAnimation>().InitTip("广告获取失败");
                loadReward = false;
            }
        };
        rewardAdController.ShowReward(gameRewardAdListener, Const.AD_LABEL_TALK_TO_FRIEND);
    }




    /// <summary>
    /// The UnlockAvatar parameter is a prefab to instantiate and hides the method of the same name
    /// inside this method. If UnlockBoxAvatar finds no unowned advertising avatar, nothing changes
    /// and box progress is kept.
    /// </summary>
    public void UnlockAvatarByBoxRewardAd(GameObject box, GameObject UnlockAvatar)
    {
        if (loadReward)
        {
            return;
        }
        loadReward = true;


        var AdCompleted = false;
        GameRewardAdListener gameRewardAdListener = new GameRewardAdListener
        {
            RewardVerifyAction = (bool reward, int num, string name) =>
            {

                if (reward)
                {
                    AdCompleted = true;
                }
            },
            AdCompleteAction = () =>
            {
                AdCompleted = true;
            },
            AdCloseAction = () =>
            {
                loadReward = false;

                if (AdCompleted)
                {
                    var avatar = Instance.UnlockBoxAvatar();
                    if (avatar != null)
                    {
                        // Progress restarts at zero, and PlayerController.isUpdateBox is raised on
                        // the object named GameController.
                        Instance.player.boxProgress = 0;
                        GameObject.Find("GameController").GetComponent<PlayerController>().isUpdateBox = true;
                        GameObject unlockAvatar = GameObject.Instantiate(UnlockAvatar);

                        box.SetActive(false);
                        // Expects a child named UnlockBox under the box's parent; the closed box
                        // is hidden and this node shown to hold the new avatar.
                        GameObject unlockBox = box.transform.parent.Find("UnlockBox").gameObject;
                        unlockBox.SetActive(true);
                        unlockAvatar.transform.SetParent(unlockBox.transform);
                        unlockAvatar.transform.localPosition = new Vector3(-10, 21f, 0);


                        unlockAvatar.GetComponent<UnLockAvatar>().SetAvatar(avatar.Source);
                        // Stored on avatarManager for later use by that class.
                        Instance.avatarManager.avatarConfigToUnlock = avatar;
                    }
                    
                }
                
            },
            AdErrorAction = () =>
            {
                GameObject.Find("TipUtil").GetComponent<TipsAnimation>().InitTip("广告获取失败");
                loadReward = false;
            }
        };


        rewardAdController.ShowReward(gameRewardAdListener, Const.AD_LABEL_LEVEL_TREASURE);
    }



    /// <summary>
    /// On a rewarded close, hides the SelectionAdvertising object if it is active, destroys the
    /// blurry overlay, and records uuid as watched.
    /// </summary>
    public void DialogImageRewardAd(GameObject blurry, string uuid)
    {
        if (loadReward)
        {
            return;
        }
        loadReward = true;

        var AdCompleted = false;
        GameRewardAdListener gameRewardAdListener = new GameRewardAdListener
        {
            RewardVerifyAction = (bool reward, int num, string name) =>
            {

                if (reward)
                {
                    AdCompleted = true;
                }
            },
            AdCompleteAction = () =>
            {
                AdCompleted = true;
            },
            AdCloseAction = () =>
            {
                loadReward = false;
                if (AdCompleted)
                {
                    // GameObject.Find returns only active objects, so an already hidden panel is
                    // skipped.
                    if (GameObject.Find("SelectionAdvertising"))
                    {
                        GameObject.Find("SelectionAdvertising").SetActive(false);
                    }
                    UnityEngine.Object.Destroy(blurry);
                    AddLookedAdvertising(uuid);
                }
            },
            AdErrorAction = () =>
            {
                GameObject.Find("TipUtil").GetComponent<TipsAnimation>().InitTip("广告获取失败");
                loadReward = false;
            }
        };


        rewardAdController.ShowReward(gameRewardAdListener, Const.AD_LABEL_DIALOG_IMAGE);
    }


    /// <summary>
    /// onComplete(text, 0) runs only after a rewarded close, while onClose runs on every close,
    /// rewarded or not. Neither runs on the error path.
    /// </summary>
    public void DialogButtonRewardAd(
        GameObject AdvertisingImage, 
        string uuid,
        Action<string, int> onComplete, 
        Action onClose, 
        string text)
    {
        if (loadReward)
        {
            return;
        }
        loadReward = true;

        var AdCompleted = false;
        GameRewardAdListener gameRewardAdListener = new GameRewardAdListener
        {
            RewardVerifyAction = (bool reward, int num, string name) =>
            {

                if (reward)
                {
                    AdCompleted = true;
                }
            },
            AdCompleteAction = () =>
            {
                AdCompleted = true;
            },
            AdCloseAction = () =>
            {
                loadReward = false;
                if (AdCompleted)
                {
                    AddLookedAdvertising(uuid);
                    if (GameObject.Find("blurryImage"))
                    {
                        UnityEngine.Object.Destroy(GameObject.Find("blurryImage"));
                    }
                    onComplete(text, 0);
                }
                onClose();
            },
            AdErrorAction = () =>
            {
                GameObject.Find("TipUtil").GetComponent<TipsAnimation>().InitTip("广告获取失败");
                loadReward = false;
            }
        };


        rewardAdController.ShowReward(gameRewardAdListener, Const.AD_LABEL_DIALOG_IMAGE);

    }






    /// <summary>
    /// click runs only after a rewarded close; otherwise a tip asks for the full video.
    /// </summary>
    public void LevelRewardAd(Action click, bool prepareUnlockAvatar)
    {
        if (loadReward)
        {
            return;
        }
        loadReward = true;

        var AdCompleted = false;
        GameRewardAdListener gameRewardAdListener = new GameRewardAdListener
        {
            RewardVerifyAction = (bool reward, int num, string name) =>
            {

                if (reward)
                {
                    AdCompleted = true;
                }
            },
            AdCompleteAction = () =>
            {
                AdCompleted = true;
            },
            AdCloseAction = () =>
            {

                loadReward = false;
                if (AdCompleted)
                {
                    click();
                }
                else
                {
                    Debug.Log("广告无奖励退出，显示tips");
                    GameObject.Find("TipUtil").GetComponent<TipsAnimation>().InitTip("请完整观看视频");
                }
            },
            AdErrorAction = () =>
            {
                Debug.Log("广告错误");
                GameObject.Find("TipUtil").GetComponent<TipsAnimation>().InitTip("广告获取失败");
                loadReward = false;
            }
        };

        // dialog.isGoodEnd is read when the ad is requested, not when it closes.
        bool isGoodEnd = Instance.dialog.isGoodEnd;

        string adType;
        // prepareUnlockAvatar wins; otherwise the label follows whether the dialogue ended well.
        if (prepareUnlockAvatar)
        {
            adType = Const.AD_LABEL_DIALOG_END_UNLOCK_AVATAR;
        }
        else
        {
            adType = isGoodEnd ? Const.AD_LABEL_DIALOG_GOOD_END_REWARD : Const.AD_LABEL_DIALOG_BAD_END_REWARD;
        }
        rewardAdController.ShowReward(gameRewardAdListener, adType);
    }





    /// <summary>
    /// Null until init runs; each unlock and modify method dispatches through it.
    /// </summary>
    public EventDispatcher eventDispatcher;
    public GameRewardAdController rewardAdController;

    public AvatarManager avatarManager;
    public FriendManager friendManager;

    /// <summary>
    /// Null until PlayerInit; nearly every method here reads it.
    /// </summary>
    public Player player;

    /// <summary>
    /// One controller lives as long as the manager; each dialogue reuses it through Init.
    /// </summary>
    public DialogController dialog = new DialogController();



    /// <summary>
    /// Adds the avatar, announces it and saves, but does not select it. An avatar already owned is
    /// logged and skipped, with no event or save.
    /// </summary>
    public void UnlockAvatar(AvatarConfig avatarConfig)
    {

        if (player.Avatars.IndexOf(avatarConfig.UUID) >= 0)
        {
            Debug.LogError("GameManager UnlockAvatar Error! avatarConfig.UUID：" + avatarConfig.UUID + "has been unlocked");
            return;
        }


        player.Avatars.Add(avatarConfig.UUID);


        eventDispatcher.DispatchEvent(GameEventEnum.UPDATE_UNLOCKED_AVATARS, avatarConfig);

        SaveGame();
    }


    /// <summary>
    /// Returns false with no log when the avatar is already owned; otherwise unlocks and selects
    /// it, saving twice along the way.
    /// </summary>
    public bool UnlockLevelAvatar(AvatarConfig newUnlock)
    {
        if (player.Avatars.IndexOf(newUnlock.UUID) >= 0)
        {           
            return false;
        }
        UnlockAvatar(newUnlock);
        SelectAvatar(newUnlock.UUID);
        return true;
    }


    /// <summary>
    /// Same pool and sort as RandomUnlockAvatar, but drawn from ADVERTISING-condition avatars and
    /// free of charm cost. It adds the UUID directly rather than through UnlockAvatar, selects it
    /// before the unlock event, then saves. Returns null when every such avatar is owned.
    /// </summary>
    public AvatarConfig UnlockBoxAvatar()
    {
        Dictionary<string, AvatarConfig> avatarsByCondition = ConfigInstance.Instance.GetAvatarsMapByCondition(AvatarConditionEnum.ADVERTISING);

        List<AvatarConfig> RandomList = new List<AvatarConfig>();
        foreach (var i in avatarsByCondition)
        {
            if (player.Avatars.IndexOf(i.Value.UUID) < 0)
            {
                RandomList.Add(i.Value);
            }
        }
        if (RandomList.Count == 0)
        {
            return null;
        }
        RandomList.Sort((x, y) => int.Parse(x.UUID) - int.Parse(y.UUID));
        int index = UnityEngine.Random.Range(0, RandomList.Count);
        AvatarConfig updateAppearanceAvatarConfig = RandomList[index];

        player.Avatars.Add(updateAppearanceAvatarConfig.UUID);

        SelectAvatar(updateAppearanceAvatarConfig.UUID);

        eventDispatcher.DispatchEvent(GameEventEnum.UPDATE_UNLOCKED_AVATARS, updateAppearanceAvatarConfig);

        SaveGame();
        return RandomList[index];
    }

    /// <summary>
    /// Only owned avatars can be selected. The texture is reloaded and the save written before
    /// UPDATE_CURRENT_AVATAR is dispatched, so listeners see the persisted state.
    /// </summary>
    public void SelectAvatar(string UUID)
    {
        if (!player.Avatars.Contains(UUID))
        {
            Debug.LogError("GameManager SelectAvatar Error. Cant find avatar in player.Avatars,UUID: " + UUID);
            return;
        }
        player.CurrentAvatar = UUID;
        dialog.myAvatar = ResourceInstance.Instance.Load<Texture2D>(ConfigInstance.Instance.Avatars[player.CurrentAvatar].Source);
        SaveGame();
        eventDispatcher.DispatchEvent(GameEventEnum.UPDATE_CURRENT_AVATAR, UUID);
    }



    /// <summary>
    /// Checks the friend's unlock condition and unlocks once it passes. ADVERTISING hands off to
    /// the ad flow and returns, so that unlock happens later in the ad's close callback. Any
    /// condition type without a case passes with no check, because the switch has no default.
    /// </summary>
    public void UnlockFriend(string UUID)
    {
        FriendInfoConfig FriendConfig = ConfigInstance.Instance.GetFriendInfoConfigByUUID(UUID);
        string ConditionValue = FriendConfig.Condition.value;
        FriendConditionEnum ConditionType = FriendConfig.Condition.type;

        switch (ConditionType)
        {
            case FriendConditionEnum.CHARM:
                {
                    // The charm requirement is also the price: passing it spends NeedCharmNum.
                    int NeedCharmNum = int.Parse(ConditionValue);
                    if (player.Charm < NeedCharmNum)
                    {
                        GameObject.Find("TipUtil").GetComponent<TipsAnimation>().InitTip("魅力不够啦");
                        Debug.Log("UnlockFriend 好感度不足");
                        return;
                    }
                    //魅力值充足，消耗魅力值
                    if (!ModifyCharm(-NeedCharmNum))
                    {
                        Debug.LogError("UnlockFriend ModifyCharm Error!!");
                        return;
                    }
                }
                break;
            case FriendConditionEnum.ADVERTISING:
                {
                    //看广告
                    UnlockFriendByRewardAd(FriendConfig);
                    return;
                }
            case FriendConditionEnum.MAIN_LEVEL:
                {
                    // Passes when MainLevel is at least the configured level.
                    int NeedMainLevel = int.Parse(ConditionValue);
                    if (NeedMainLevel > player.MainLevel)
                    {
                        Debug.Log("UnlockFriend 主线关卡进度不足");
                        return;
                    }
                }
                break;
            case FriendConditionEnum.FAVOR:
                {
                    // The value holds a friend UUID and a favor threshold separated by "|". For
                    // "3|50", friend 3 must be unlocked with FavorValue of at least 50. Fewer than
                    // two parts throws.
                    string[] splits = ConditionValue.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
                    string NeedFriendUUID = splits[0];
                    int NeedFavorValue = int.Parse(splits[1]);
                    if (!player.relations.ContainsKey(NeedFriendUUID))
                    {
                        GameObject.Find("TipUtil").GetComponent<TipsAnimation>().InitTip("先解锁好友哦");
                        Debug.LogError("UnlockFriend 没有解锁该好友.所需好友: " + NeedFriendUUID);
                        return;
                    }
                    if (player.relations[NeedFriendUUID].FavorValue < NeedFavorValue)
                    {
                        GameObject.Find("TipUtil").GetComponent<TipsAnimation>().InitTip("好友好感不足");
                        Debug.LogError("UnlockFriend 所需好友: " + NeedFriendUUID + " 的好感度不足");
                        return;
                    }
                }
                break;
            case FriendConditionEnum.AVATAR_VALUE:
                {
                    // Counts every owned avatar, including the default one.
                    int NeedAvatarCount = int.Parse(ConditionValue);
                    if (NeedAvatarCount > player.Avatars.Count)
                    {
                        GameObject.Find("TipUtil").GetComponent<TipsAnimation>().InitTip("头像数不足");
                        Debug.LogError("UnlockFriend 所需头像数目不足.所需数量: " + NeedAvatarCount);
                        return;
                    }
                }
                break;
        }


        //以上判定通过，添加至 player.relations 以解锁
        player.relations.Add(UUID, new Relation());
        // Dictionary.Add above throws if this friend is already in relations, since the method
        // does not check beforehand.
        eventDispatcher.DispatchEvent(GameEventEnum.UPDATE_UNLOCKED_FRIENDS, UUID);
        SaveGame();
        //解锁完成自动和对方对话
        TalkWithFriend(UUID);

        if (!player.FinishedFriendGuide && player.MainLevel == Const.UNLOCK_FRIEND_SYSTEM_LEVEL)
        {
            player.FinishedFriendGuide = true;
        }
    }

    /// <summary>
    /// relation.Dialogue indexes the friend's dialogue list, and FAVOR_ADDS.Length caps how many
    /// can be played. With Dialogue = 2, Dialogues[2] is loaded. This method does not advance the
    /// index; DialogueToEnd does that on a good ending.
    /// </summary>
    public void TalkWithFriend(string UUID)
    {
        if (!player.relations.ContainsKey(UUID))
        {
            Debug.LogError("TalkWithFriend 没有解锁该好友.所需好友: " + UUID);
            return;
        }

        Relation relation = player.relations[UUID];
        if (relation.Dialogue >= Const.FAVOR_ADDS.Length)
        {
            Debug.Log("好友UUID: " + UUID + " 所有对话都已经完成，直接返回");
            return;
        }

        string dialogUUID = ConfigInstance.Instance.GetFriendInfoConfigByUUID(UUID).Dialogues[relation.Dialogue];
       
        DialoguesConfig dialogueInfo = ConfigInstance.Instance.GetDialogueByUUID(dialogUUID);
        dialog.Init(dialogueInfo, DialogueEnum.FRIEND_DIALOGUE, 0, UUID);


        // Loads the dialog scene, which uses the dialog controller just initialised.
        FadeInOut.Instance.EndFadeAndLoadScene("dialog");

        if (!player.FinishedFriendGuide && player.MainLevel == Const.UNLOCK_FRIEND_SYSTEM_LEVEL)
        {
            player.FinishedFriendGuide = true;
        }
    }

    /// <summary>
    /// Runs when a dialogue finishes. It charges energy, applies friend favor or main-level
    /// progress on a good ending, and then either chains the next level dialogue or returns to the
    /// game or friend-list scene.
    /// </summary>
    public void DialogueToEnd(DialoguesConfig dialogInfo, DialogueEnum dialogueType, string friendUUID,
        bool isGoodEnd, int currentLevel, bool isContinue, bool isUnlockAvatar)
    {
        if (dialogInfo == null || dialogueType == DialogueEnum.UNKNOWN)
        {
            Debug.LogError("GameManager DialogueEnd Error.No dialogInfo or dialogueType");
            return;
        }

        // Charged on every valid ending, good or bad, friend or main level.
        Instance.ModifyEnergy(-Const.LEVEL_NEED_ENERGY);

        //经由友好对话得到了带有更好友好度的结局
        if (dialogueType == DialogueEnum.FRIEND_DIALOGUE && friendUUID != "" && isGoodEnd)
        {
            // Favor added depends on how many dialogues this friend has already finished. With
            // Dialogue 0, the friend gains FAVOR_ADDS[0] and moves to index 1. friendUUID must
            // already be in relations, or the indexer throws.
            player.relations[friendUUID].FavorValue += Const.FAVOR_ADDS[player.relations[friendUUID].Dialogue];
            player.relations[friendUUID].Dialogue++;
            eventDispatcher.DispatchEvent(GameEventEnum.UPDATE_FRIEND_FAVOR, friendUUID);
            SaveGame();
        }

        
        //经由主线关卡对话得到带有更好结局
        if (currentLevel > 0 && dialogueType == DialogueEnum.MAINLEVEL_DIALOGUE && isGoodEnd)
        {

            // Only a level beyond the stored progress advances it, so replays give nothing.
            // MainLevel rises by one, not to currentLevel. boxProgress stops at ADV_NEED_LEVELNUM.
            if (currentLevel > player.MainLevel)
            {
                if (player.boxProgress < Const.ADV_NEED_LEVELNUM)
                {
                    player.boxProgress += 1;
                }
                player.MainLevel += 1;
                GameObject target = GameObject.Find("EgretGameStateDetection");
                if (target)
                {
                    target.GetComponent<EgretGameStateDetection>().SetLevel(player.MainLevel);
                }
                SaveGame();
            }
        }

        //点击继续按钮，仍然保持对话中(关卡或者好友)
        if (isContinue)
        {



            if (isUnlockAvatar)
            {
                AvatarConfig avatarConfig = ConfigInstance.Instance.GetAvatarConfigByLevel(currentLevel);
                Instance.avatarManager.UnlockAvatarByAvatarConfig(avatarConfig);
            }


            TimeStamp timeNow = Instance.player.currentTime;
            // Energy regenerates from elapsed seconds: one point per RECOVER_ENERGY seconds, with
            // the leftover seconds kept. With RECOVER_ENERGY 300 and 750 seconds, energy gains 2
            // and 150 seconds remain.
            timeNow.update(DateTime.Now);

            if (timeNow.deltaSecond >= Const.RECOVER_ENERGY)
            {
                Instance.ModifyEnergy(timeNow.deltaSecond / Const.RECOVER_ENERGY);
                timeNow.deltaSecond %= Const.RECOVER_ENERGY;
            }
            

            // Measured after this dialogue's charge and the regeneration above.
            bool enoughEnergy = player.Energy >= Const.LEVEL_NEED_ENERGY;

            DialoguesConfig nextDialogue;
            if (isGoodEnd)//如果选择正确故事线
            {
                // MainLevel was just raised to currentLevel when this level was newly passed.
                // Playing level 5 with MainLevel 4 makes both 5, so level 6 follows. A replayed
                // level 3 with MainLevel 5 returns to the game scene instead.
                if(currentLevel == Instance.player.MainLevel)//此时就是解锁下一关的故事线
                {
                    nextDialogue = ConfigInstance.Instance.GetDialogInfoByLevel(Instance.player.MainLevel + 1);
                }
                else//如果当前场景和存储中关卡数不等，说明已经通过，此时只进该故事线
                {
                    isContinue = false;
                    FadeInOut.Instance.EndFadeAndLoadScene("game");
                    return;
                }

            }
            else//如果选择错误故事线
            {
                // A bad ending replays the same level.
                nextDialogue = ConfigInstance.Instance.GetDialogInfoByLevel(currentLevel);
            }

            if (enoughEnergy && nextDialogue != null)
            {
                // The level passed is the next one after a good ending, or the same one after a
                // bad ending.
                Instance.dialog.Init(nextDialogue, DialogueEnum.MAINLEVEL_DIALOGUE, isGoodEnd ? Instance.player.MainLevel + 1 : currentLevel, "");
                GameObject.Find("Dialog").GetComponent<Dialog>().Init();
            }
            else if (nextDialogue != null)//体力值不够
            {
                GameObject.Find("TipUtil").GetComponent<TipsAnimation>().InitTip("体力不足");
                FadeInOut.Instance.EndFadeAndLoadScene("game");
            }
            else//dialog剧本为空，需要提示
            {
                GameObject.Find("TipUtil").GetComponent<TipsAnimation>().InitTip("等待后续更新");
                FadeInOut.Instance.EndFadeAndLoadScene("game");
            }
            
        }
        else
        {
            if (dialogueType == DialogueEnum.MAINLEVEL_DIALOGUE)
            {
                FadeInOut.Instance.EndFadeAndLoadScene("game");
            }
            else
            {
                //好友对话完成了，返回好友列表
                FadeInOut.Instance.EndFadeAndLoadScene("FriendList");
            }
        }
    }


    /// <summary>
    /// Clamps at zero with no upper limit and always returns true. The effect shows the requested
    /// change, not the applied one: 5 charm minus 10 gives 0 but shows −10. An object tagged
    /// GameController with a PlayerController must be in the scene. Nothing is saved here.
    /// </summary>
    public bool ModifyCharm(int value)
    {
        int newValue = player.Charm + value;
        if (newValue < 0)
        {
            newValue = 0;
        }
        if(GameObject.Find("Charmsty") != null){
            GameObject.Find("Charmsty").GetComponent<CharmAddEffect>().SetEffect(value);
        }

        player.Charm = newValue;
        GameObject.FindGameObjectWithTag(Tags.GameController).GetComponent<PlayerController>().UpdateCharm();

        eventDispatcher.DispatchEvent(GameEventEnum.UPDATE_CHARM, player.Charm);
        return true;
    }

    /// <summary>
    /// Clamps to 0..ENERGY_MAX: 95 + 10 with a maximum of 100 gives 100. Needs the same
    /// PlayerController as ModifyCharm and does not save.
    /// </summary>
    public bool ModifyEnergy(int value)
    {
        int newValue = player.Energy + value;
        if (newValue < 0)
        {
            newValue = 0;
        }else if(newValue > Const.ENERGY_MAX)
        {
            newValue = Const.ENERGY_MAX;
        }
        player.Energy = newValue;
        GameObject.FindGameObjectWithTag(Tags.GameController).GetComponent<PlayerController>().UpdateEnergy();

        eventDispatcher.DispatchEvent(GameEventEnum.UPDATE_ENERGY, player.Energy);
        return true;
    }

    /// <summary>
    /// Keeps the watched list free of duplicates and returns false for a repeat uuid; the change is
    /// not saved here.
    /// </summary>
    public bool AddLookedAdvertising(string uuid)
    {
        if(player.Advertising.IndexOf(uuid) >= 0)
        {            
            return false;
        }
        player.Advertising.Add(uuid);
        return true;
    }
}
