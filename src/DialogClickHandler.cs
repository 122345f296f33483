/*
 * Runs the buttons of the dialog shown when a dialogue ends. The return button fades into the
 * "game" scene. The ad button caches the charm reward and whether an avatar unlock is due, then
 * hands Ad_Click_Action to GameManager as the reward callback. The main button grants the level
 * charm and closes the dialogue through DialogController.ToEnd. CacheCharmNum and
 * prepareUnlockAvatar carry state from Ad_Button_Click into the callback, so that call must run
 * first.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogClickHandler : MonoBehaviour {
    
    /**
     * 退出按钮点击结果
     */
    public void ReturnButtonClick()
    {
        FadeInOut.Instance.EndFadeAndLoadScene("game");
    }

    /**
     * 菜单按钮点击结果
     */
    public void MenuButtonClick()
    {
    }

    private int CacheCharmNum = 0;
    private bool prepareUnlockAvatar = false;
    /**
     * 关卡结束后，点击广告按钮
     */
    public void Ad_Button_Click()
    {
        DialogController dialog = GameManager.Instance.dialog;
        int LevelNum = dialog.GetLevel();
        if (dialog.isGoodEnd)
        {
            CacheCharmNum = GameObject.Find("Dialog").GetComponent<Dialog>().GetCharmNum();
        }
        // Only good endings of nonzero multiples of five qualify: level 10 sets the flag, while
        // level 7 or 0 clears it.
        if (dialog.isGoodEnd && LevelNum % 5 == 0 && LevelNum != 0)  // 每5关给一个头像(皇后/国王虽然是最后的对话,但是只有每隔5关给头像)
        {
            prepareUnlockAvatar = true;
        }
        else
        {
            prepareUnlockAvatar = false;
        }
        GameManager.Instance.LevelRewardAd(Ad_Click_Action, prepareUnlockAvatar);
    }

    public void Ad_Click_Action()
    {
        // A bad ending swaps in the fixed bad-ending ad reward, because Ad_Button_Click caches a
        // value only for good endings.
        if (!GameManager.Instance.dialog.isGoodEnd)
        {
            CacheCharmNum = Const.LEVEL_BAD_END_AD_REWARD;
        }
        Dialog dialogObj = GameObject.Find("Dialog").GetComponent<Dialog>();
        if(dialogObj != null)
        {
            dialogObj.Award.GetComponentInChildren<Text>().text = "+ " + CacheCharmNum;
            dialogObj.DisableRewardUI();
            dialogObj.Ad_Button.SetActive(false);
        }
        // With an avatar unlock no charm is added here; the "+ " text is display only and
        // isUnlockAvatar is handed on when ToEnd runs.
        if (prepareUnlockAvatar)
        {
            GameObject.Find("Dialog").GetComponent<Dialog>().Evaluate.text = "新头像解锁成功";
            GameObject.Find("Dialog").GetComponent<Dialog>().Button.text = "继续游戏";
            GameManager.Instance.dialog.isUnlockAvatar = true;
        }
        else
        {
            GameManager.Instance.ModifyCharm(CacheCharmNum);
        }
    }

    public void Button_Click()
    {
        if (GameManager.Instance.dialog.isGoodEnd)
        {
            GameManager.Instance.ModifyCharm(Const.LEVEL_REWARD_CHARM);
        }
        GameObject.Find("Dialog").GetComponent<Dialog>().Clear();
        // Level 0 leaves isContinue false and any positive level sets it; the main-level-1
        // good-end case then turns it back off before ToEnd reads it.
        if(GameManager.Instance.dialog.GetLevel() > 0)
        {
            GameManager.Instance.dialog.isContinue = true;
        }
        if (GameManager.Instance.player.MainLevel == 1 && GameManager.Instance.dialog.isGoodEnd)
        {
            GameManager.Instance.dialog.isContinue = false;
        }
        GameManager.Instance.dialog.ToEnd();
    }
}
