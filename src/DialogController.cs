/*
 * Walks a branching dialogue held in a DialoguesConfig, whose Content maps position keys to nodes
 * of questions and answers, each answer's To naming the next key. Init puts the position at "1".
 * The getters and both selection checks read the node at the current position, and numeric keys
 * above 1000 mark an ending that GetEnd looks up. ToEnd snapshots the per-dialogue state, resets
 * it and passes the snapshot to GameManager.DialogueToEnd. Flags set from outside before ToEnd,
 * such as isGoodEnd, isContinue and isUnlockAvatar, therefore reach that call.
 */
using UnityEngine;
using System.Text.RegularExpressions;
using System.Collections.Generic;

public class DialogController
{
    private DialoguesConfig dialogInfo;
    private string localPosition = "1";
    private DialogueEnum dialogueType;
    private string friendUUID = "";
    /// <summary>
    /// Static, so shared by every instance; only ToEnd writes it.
    /// </summary>
    public static bool IS_LOOP = false;
    public bool isGoodEnd = false;  //是否是好的ENd
    public bool isContinue = false; // 继续游戏按钮，下一关不等待，直接做
    public bool isUnlockAvatar = false;
    private int level;

    // 保存玩家自己的头像
    public Texture2D myAvatar;

    /**
     * 初始化对话内容
     */
    public void Init(DialoguesConfig dialogues,DialogueEnum type,int level = 0,string UUID = "")
    {

        dialogInfo = dialogues;
        dialogueType = type;
        localPosition = "1";
        this.level = level;
        friendUUID = UUID;
    }

    public void InitByUUID(string UUID)
    {
        // Looks the config up in DialogSceneTest.DialogConfigs, so an unknown UUID throws from the
        // dictionary indexer; level and friend UUID keep their defaults.
        Init(DialogSceneTest.DialogConfigs[UUID],DialogueEnum.MAINLEVEL_DIALOGUE);
    }

    /**
     * 获取对话数据
     */
    public DialoguesConfig GetDialogInfo()
    {
        return dialogInfo;
    }

    /**
     * 获取问题
     */
    public List<QuestionInfo> GetQuestions()
    {
        // A missing position is logged and yields null instead of throwing.
        if (!dialogInfo.Content.ContainsKey(localPosition))
        {
            Debug.LogError("错误，找不到对应Question，localPosition:" + localPosition);
            return null;
        }
        return dialogInfo.Content[localPosition].Question;
    }

    /**
     * 设定当前位置。焦点
     */
    public bool SetPosition(int index)
    {
        // Moves to the chosen answer's target first, then tests it: "1005" returns true, "1000" or
        // "12" return false, and a key such as "a3" fails the digit check and returns false. A bad
        // index or missing position throws.
        this.localPosition = dialogInfo.Content[localPosition].Answer[index].To;
        // 判断是否是一个对话结束,大于1000是答案位置
        if (Regex.IsMatch(localPosition, @"^[0-9]+$"))
        {    // 判断是否是数字
            if (int.Parse(localPosition) > 1000)
            {
                return true;
            }
        }
        return false;
    }

    /**
     * 用户选择
     */
    public bool SingleSelectIsEnd(int index)
    {
        // Unlike SetPosition this only peeks at the target without moving, and reports an end only
        // for a numeric target above 1000 whose answer has no text.
        string nextLocal = dialogInfo.Content[localPosition].Answer[index].To;
        string answer = dialogInfo.Content[localPosition].Answer[index].Word;
        // 判断是否是一个对话结束,大于1000是答案位置
        if (Regex.IsMatch(nextLocal, @"^[0-9]+$"))
        {	// 判断是否是数字
            if (int.Parse(nextLocal) > 1000)
            {
                if (answer == null || answer == "")
                {
                    return true;
                }
            }
        }
        return false;
    }

    /**
     * 获取回答
     */
    public List<AnswerInfo> GetAnswer()
    {
        return dialogInfo.Content[localPosition].Answer;
    }

    /**
     * 如果是结束,获取结束
     */
    public EndInfo GetEnd()
    {
        // Endings are keyed by dialogue UUID plus current position, so this is meaningful after
        // SetPosition has landed on an ending key.
        return ConfigInstance.Instance.GetEndInfo(dialogInfo.UUID, localPosition);
    }

    /**
     * 到达尽头
     */
    public void ToEnd()
    {
        // Reset before the early return, so a looping dialogue restarts at "1" with the same
        // config.
        localPosition = "1";
        DialogSceneTest dialogSceneTest = GameObject.Find("Main Camera").GetComponent<DialogSceneTest>();
        // While a DialogSceneTest on Main Camera is enabled, IS_LOOP is true and the call returns
        // here without notifying GameManager.
        if (dialogSceneTest != null && dialogSceneTest.enabled == true)
        {
            IS_LOOP = true;
            return;
        }
        IS_LOOP = false;
        // Locals capture the state before the fields are cleared, so the values passed to
        // GameManager are not affected by the reset below.
        DialoguesConfig dialogInfo = this.dialogInfo;
        DialogueEnum dialogueType = this.dialogueType;
        string friendUUID = this.friendUUID;
        bool isGoodEnd = this.isGoodEnd;
        int level = this.level;
        bool isContinue = this.isContinue;
        bool isUnlockAvatar = this.isUnlockAvatar;
        this.dialogInfo = null;
        this.friendUUID = "";       // 重置好友ID
        this.isContinue = false;
        this.dialogueType = DialogueEnum.NONE;
        this.isGoodEnd = false;
        this.level = 0;
        this.isUnlockAvatar = false;
        GameManager.Instance.DialogueToEnd(dialogInfo,dialogueType,friendUUID,isGoodEnd,level,isContinue,isUnlockAvatar);
    }

    /**
     * 是否已初始化
     */
    public bool HasInit()
    {
        // Turns false after a non-looping ToEnd, which nulls dialogInfo.
        return dialogInfo != null;
    }

    public int GetLevel()
    {
        return this.level;
    }

}
