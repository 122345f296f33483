/*
 * Runs a seven-day sign-in panel. On start it creates the panel, then reads the player's stored
 * day count and last sign-in date. If today is not yet signed and fewer than seven days are
 * claimed, it enables only the next day's button, frames it, and masks the days already claimed. A
 * click on that button saves the new count with today's date and grants charm, or an avatar on the
 * seventh day. The static isRewardTake flag lets Update keep calling CloseSignIn each frame until
 * the fade finishes and the object is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class SignInController : MonoBehaviour
{
    // rewards包括前6天的小奖励和最后一天的大奖励
    private List<GameObject> rewards = new List<GameObject>();
    private List<Button> rewardButtons = new List<Button>();
    public GameObject signIn;
    public GameObject rewardFrame;
    public GameObject unlockGO;
    public GameObject rewardBigFrame;
    public GameObject mask;
    public GameObject mask_big;
    /// <summary>
    /// Doubles as the index of today's claimable button: with 3 days claimed, button 3 (the fourth
    /// day) is the one enabled.
    /// </summary>
    private int signNum;    // 0 means no sign in
    private DateTime today;
    private DateTime signData;
    /// <summary>
    /// Static, so it is shared by every instance; CloseSignIn sets it and clears it again on
    /// destroy.
    /// </summary>
    public static bool isRewardTake = false;

    // Start is called before the first frame update
    void Start()
    {
        GenerateSignIn();
        InitSign();
        UpdateMask();
    }

    // Update is called once per frame
    void Update()
    {
        if (isRewardTake)
        {
            // Once closing has begun, the fade only advances on frames where no active object
            // named "heart" is found.
            if (!GameObject.Find("heart"))
            {
                CloseSignIn();
            }
        }
    }

    private void InitSign()
    {
        today = DateTime.Now;

        signNum = GameManager.Instance.player.signNum;
        // The stored text is parsed back with DateTime.Parse; it was written with
        // DateTime.ToString, or DateTime.MinValue.ToString() after a reset.
        signData = DateTime.Parse(GameManager.Instance.player.signData);

        // Returning here skips InitButtonGameObject, so rewards stays empty and UpdateMask adds no
        // masks.
        if (IsOneDay(signData, today))
        {
            UnityEngine.Debug.Log("今日已签到");
            return;
        }
        if (MoreThanSeven())
        {
            UnityEngine.Debug.Log("签到已经达到7天");
            // The count and date are reset but the panel stays hidden this run; next time signNum
            // is 0 and MinValue is not today, so day 1 is offered.
            GameManager.Instance.SetPlayerSignIn(0, DateTime.MinValue.ToString());
            return;
        }

        // This must come before InitButtonGameObject, because GameObject.Find only returns active
        // objects.
        transform.Find("SignIn").gameObject.SetActive(true);
        InitButtonGameObject();
        InitButtonInteractable(signNum);
        GenerateRewardFrame(signNum);
    }

    private void InitButtonGameObject()
    {
        for (int i = 0; i < 7; i++)
        {
            // Each of SignIn_Button0 to SignIn_Button6 must exist and be active, or GetComponent
            // is called on null.
            GameObject reward = GameObject.Find("SignIn_Button" + i);
            Button rewardButton = reward.GetComponent<Button>();
            rewards.Add(reward);
            rewardButtons.Add(rewardButton);
        }
    }
    public void OnButtonClickToGetReward(int index)
    {
        // Indices above 6 are ignored.
        if (index > 6) return;
        GenerateMask(index);
        // 今天的奖励只领一次
        rewardButtons[index].interactable = false;
        // The count and date are saved before the reward is granted, so a failed avatar unlock
        // still counts as signed.
        signNum++;
        signData = today;
        GameManager.Instance.SetPlayerSignIn(signNum, signData.ToString());
        GetReward(index);
    }
    private void GetReward(int index)
    {
        // The charm grows by 50 per day: index 2 gives 150. Index 6 computes 350, but case 6 does
        // not use it.
        int charmInc = 50 * (index + 1);
        switch (index)
        {
            case 0:
                GameManager.Instance.ModifyCharm(charmInc);
                break;
            case 1:
                GameManager.Instance.ModifyCharm(charmInc);
                break;
            case 2:
                GameManager.Instance.ModifyCharm(charmInc);
                break;
            case 3:
                GameManager.Instance.ModifyCharm(charmInc);
                break;
            case 4:
                GameManager.Instance.ModifyCharm(charmInc);
                break;
            case 5:
                GameManager.Instance.ModifyCharm(charmInc);
                break;
            case 6:
                // 解锁头像挑选，尽量挑选还没解锁的头像
                // 获取所有头像和头像数据 
                Dictionary<string, AvatarConfig> map =
                    ConfigInstance.Instance.GetAvatarsMapByCondition(AvatarConditionEnum.ACTIVITY);

                AvatarConfig avatarConfig = null;
                // Takes the first activity avatar, in dictionary enumeration order, that is not in
                // the player's list.
                foreach (KeyValuePair<string, AvatarConfig> item in map)
                {
                    if (GameManager.Instance.player.Avatars.IndexOf(item.Key) < 0)
                    {
                        avatarConfig = item.Value;
                        // 解锁头像
                        GameManager.Instance.UnlockAvatar(avatarConfig);
                        // 改变头像 当前玩家UUID
                        GameManager.Instance.SelectAvatar(avatarConfig.UUID);
                        break;
                    }

                }

                // When every activity avatar is owned, nothing is granted and no unlock visual is
                // shown.
                if (avatarConfig == null)
                {
                    UnityEngine.Debug.Log("解锁头像失败，找不到未解锁头像");
                    return;
                }

                GameObject unlockAvatar = UnityEngine.Object.Instantiate(unlockGO);
                unlockAvatar.transform.SetParent(rewards[index].transform);
                unlockAvatar.transform.localPosition = UnityEngine.Vector3.zero;
                unlockAvatar.name = "UnlockAvatar";
                unlockAvatar.GetComponent<UnLockAvatar>().SetAvatar(avatarConfig.Source);
                break;
        }
    }


    //关闭签到面板
    public void CloseSignIn()
    {
        // Setting the flag first makes Update repeat this call. Each call moves alpha down by
        // 2×deltaTime, so a fade from 1 takes about half a second.
        isRewardTake = true;
        CanvasGroup cg = GetComponent<CanvasGroup>();
        cg.alpha = Mathf.MoveTowards(cg.alpha, 0.0f, Time.deltaTime * 2);
        // The exact comparison works because MoveTowards returns the target once it is within one
        // step.
        if (cg.alpha == 0.0f)
        {
            Destroy(gameObject);
            isRewardTake = false;
        }
    }
    private bool IsOneDay(DateTime day1, DateTime day2)
    {
        // Compares calendar dates only: 23:59 and 00:01 on the next day count as different days.
        if (day1.Year == day2.Year && day1.Month == day2.Month && day1.Day == day2.Day)
        {
            return true;
        }
        return false;
    }
    private bool MoreThanSeven()
    {
        if (signNum >= 7)
            return true;
        return false;
    }
    private void InitButtonInteractable(int index)
    {
        // Enables only the button at index and disables the rest. InitSign never calls this with
        // an index of 7 or more.
        for (int i = 0; i < rewardButtons.Count; i++)
        {
            if (i == index)
            {
                rewardButtons[i].interactable = true;
            }
            else
            {
                rewardButtons[i].interactable = false;
            }
        }
    }
    private void GenerateRewardFrame(int index)
    {
        if (index > 6)
        {
            UnityEngine.Debug.Log("星期数超出范围");
            return;
        }
        // Days 0–5 get the small frame at the centre; day 6 gets the big frame, raised 3 units.
        if (index < 6)
        {
            GameObject temp = Instantiate(rewardFrame);
            temp.transform.SetParent(rewards[index].transform);
            temp.transform.localPosition = Vector3.zero;
            temp.transform.localScale = Vector3.one;
            temp.name = "TodayFrame" + (index + 1);
        }
        else
        {
            GameObject temp = Instantiate(rewardBigFrame);
            temp.transform.SetParent(rewards[index].transform);
            temp.transform.localPosition = new Vector3(0.0f, 3.0f, 0.0f);
            temp.transform.localScale = Vector3.one;
            temp.name = "TodayFrame" + (index + 1);
        }
    }
    private void GenerateSignIn()
    {
        GameObject temp = Instantiate(signIn);
        // Needs an active object tagged Tags.SignIn in the scene.
        temp.transform.SetParent(GameObject.FindGameObjectWithTag(Tags.SignIn).transform);
        temp.transform.localPosition = Vector3.zero;
        temp.transform.localScale = Vector3.one;
        temp.name = "SignIn";
    }
    private void UpdateMask()
    {
        for (int i = 0; i < rewards.Count; i++)
        {
            // Masks the claimed days: with signNum 3, buttons 0, 1 and 2 are covered.
            if (i < signNum)
            {
                GenerateMask(i);
            }
        }
    }
    private void GenerateMask(int index)
    {
        if (index > 6)
        {
            UnityEngine.Debug.Log("星期数超出范围");
            return;
        }
        // Uses the same small/big split and the same 3-unit offset as GenerateRewardFrame, so each
        // mask lines up with its frame.
        if (index < 6)
        {
            GameObject temp = Instantiate(mask);
            temp.transform.SetParent(rewards[index].transform);
            temp.transform.localPosition = Vector3.zero;
            temp.transform.localScale = Vector3.one;
            temp.name = "mask" + (index + 1);
        }
        else
        {
            GameObject temp = Instantiate(mask_big);
            temp.transform.SetParent(rewards[index].transform);
            temp.transform.localPosition = new Vector3(0.0f, 3.0f, 0.0f);
            temp.transform.localScale = Vector3.one;
            temp.name = "mask" + (index + 1);
        }
    }
}
