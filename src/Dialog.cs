/*
 * Plays one dialogue as a chat. The questions of the current step are added to the message list
 * one at a time, each after the wait time the list returns, and then up to AnswerButtons.Length
 * answers appear as buttons. A choice either ends the dialogue at once, or (first through a
 * rewarded ad when a question holds an unwatched ADV image) posts the answer and asks
 * DialogController to advance. When advancing reaches an end, the end panel opens with the
 * evaluation and any charm award. Static fields let other code drive the fade of the full-image
 * background.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 对话场景：逐句显示 GameManager.dialog 的问题，选项做成按钮，选择后显示回答，到结局时显示结算面板
/// </summary>
public class Dialog : MonoBehaviour
{
    // 设计分辨率宽度
    private const float DESIGN_WIDTH = 1080f;

    public static bool isDebug = false;
    // 点开大图时背景渐变
    public static bool isImageBackgroundAlphaUpdate = false;
    public static float targetAlpha = 0;
    /// <summary>
    /// Screen width over the 1080 design width, set in Awake; a 720-wide screen gives about 0.667.
    /// </summary>
    public static float SCREENSCALE = 1;

    // 结算面板
    public GameObject EndPanel;
    public GameObject Award;
    public GameObject Ad_Button;
    // 看广告领奖励的提示
    public GameObject RewardOffer;
    public Text Evaluate;
    public Text Button;

    public DialogMessageList MessageList;
    // 选项按钮，子节点 Text 为选项文字
    public GameObject[] AnswerButtons;

    private float fadeSpeed = 4f;

    void Awake()
    {
        SCREENSCALE = Screen.width / DESIGN_WIDTH;
        for (int i = 0; i < AnswerButtons.Length; i++)
        {
            // The for variable is shared by all iterations, so without this copy every button
            // would call ChooseAnswer(AnswerButtons.Length).
            int index = i;
            AnswerButtons[i].GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => ChooseAnswer(index));
        }
    }

    void Start()
    {
        // If the controller is not set up yet, nothing is shown until Init is called from
        // elsewhere.
        if (GameManager.Instance.dialog.HasInit())
        {
            Init();
        }
    }

    void Update()
    {
        if (isImageBackgroundAlphaUpdate)
        {
            // Looked up by name every frame while the fade runs.
            Image background = GameObject.Find("Canvas_Image").transform.Find("Background").GetComponent<Image>();
            Color color = background.color;
            // Moves 4 alpha units per second, so 0 to 1 takes 0.25 s. MoveTowards returns exactly
            // the target once it is within reach, which makes the equality test below end the
            // fade.
            color.a = Mathf.MoveTowards(color.a, targetAlpha, Time.deltaTime * fadeSpeed);
            background.color = color;
            if (color.a == targetAlpha)
            {
                isImageBackgroundAlphaUpdate = false;
            }
        }
    }

    /// <summary>
    /// 从头显示当前对话
    /// </summary>
    public void Init()
    {
        // Stops a running ShowQuestions, so a restart does not interleave two question sequences.
        StopAllCoroutines();
        Clear();
        DialoguesConfig dialogInfo = GameManager.Instance.dialog.GetDialogInfo();
        DialogMessage.SetName(dialogInfo.MyName, dialogInfo.TargetName);
        StartCoroutine(ShowQuestions());
    }

    IEnumerator ShowQuestions()
    {
        List<QuestionInfo> questions = GameManager.Instance.dialog.GetQuestions();
        foreach (QuestionInfo question in questions)
        {
            Texture2D avatar = ResourceInstance.Instance.Load<Texture2D>(question.AskAvatar);
            float waitTime = MessageList.AddItem(question.AskStr, MsgType.QUESTION, question.AskName, avatar);
            // Waits the time reported for this message before adding the next, and the answers
            // appear only after the last question.
            yield return new WaitForSeconds(waitTime);
        }
        ShowAnswers();
    }

    void ShowAnswers()
    {
        List<AnswerInfo> answers = GameManager.Instance.dialog.GetAnswer();
        for (int i = 0; i < AnswerButtons.Length; i++)
        {
            // Buttons beyond the answer count are hidden, and answers beyond the button count are
            // never shown.
            AnswerButtons[i].SetActive(i < answers.Count);
            if (i < answers.Count)
            {
                AnswerButtons[i].transform.Find("Text").GetComponent<Text>().text = answers[i].Word;
            }
        }
        // 选项需要看广告的标志
        SelectionAdvertising().SetActive(GetUnwatchedAdvertising() != null);
    }

    void HideAnswers()
    {
        foreach (GameObject answerButton in AnswerButtons)
        {
            answerButton.SetActive(false);
        }
        SelectionAdvertising().SetActive(false);
    }

    GameObject SelectionAdvertising()
    {
        return transform.Find("SelectionAdvertising").gameObject;
    }

    /// <summary>
    /// 当前问题里还没看过的广告图片 UUID
    /// </summary>
    string GetUnwatchedAdvertising()
    {
        foreach (QuestionInfo question in GameManager.Instance.dialog.GetQuestions())
        {
            // A question containing "ADV" is taken as "ADV|UUID": "ADV|a1" yields "a1". The first
            // question whose UUID is not yet in the player's Advertising list wins.
            if (question.AskStr.IndexOf("ADV") >= 0)
            {
                string uuid = question.AskStr.Split('|')[1];
                if (GameManager.Instance.player.Advertising.IndexOf(uuid) < 0)
                {
                    return uuid;
                }
            }
        }
        return null;
    }

    public void ChooseAnswer(int index)
    {
        DialogController dialog = GameManager.Instance.dialog;
        // An ending choice skips both the answer message and the ad check, and goes straight to
        // the end panel.
        if (dialog.SingleSelectIsEnd(index))
        {
            HideAnswers();
            dialog.SetPosition(index);
            ShowEnd();
            return;
        }
        string word = dialog.GetAnswer()[index].Word;
        string uuid = GetUnwatchedAdvertising();
        if (uuid != null)
        {
            // 图片广告没看过，选择前先看广告
            GameManager.Instance.DialogButtonRewardAd(SelectionAdvertising(), uuid, (text, i) => Answer(text, index), () => Debug.Log("选项广告关闭"), word);
            return;
        }
        Answer(word, index);
    }

    void Answer(string word, int index)
    {
        HideAnswers();
        DialogController dialog = GameManager.Instance.dialog;
        DialoguesConfig dialogInfo = dialog.GetDialogInfo();
        Texture2D answerAvatar = null;
        // An empty AnswerAvatar leaves the answer message with a null avatar.
        if (dialogInfo.AnswerAvatar != "")
        {
            answerAvatar = ResourceInstance.Instance.Load<Texture2D>(dialogInfo.AnswerAvatar);
        }
        MessageList.AddItem(word, MsgType.ANSWER, dialogInfo.MyName, answerAvatar);
        // True from SetPosition shows the end panel; false plays the next step's questions.
        if (dialog.SetPosition(index))
        {
            ShowEnd();
        }
        else
        {
            StartCoroutine(ShowQuestions());
        }
    }

    void ShowEnd()
    {
        DialogController dialog = GameManager.Instance.dialog;
        EndInfo end = dialog.GetEnd();
        // Records the outcome on the shared controller before the panel is shown.
        dialog.isGoodEnd = end.GoodEnd;
        EndPanel.SetActive(true);
        Evaluate.text = end.Word;
        // Only a good end shows the charm reward, for example "+ 10" when LEVEL_REWARD_CHARM is
        // 10; a bad end leaves the text empty.
        Award.GetComponentInChildren<Text>().text = end.GoodEnd ? "+ " + GetCharmNum() : "";
        RewardOffer.SetActive(true);
        Ad_Button.SetActive(true);
    }

    public int GetCharmNum()
    {
        return Const.LEVEL_REWARD_CHARM;
    }

    public void DisableRewardUI()
    {
        RewardOffer.SetActive(false);
    }

    public void Clear()
    {
        MessageList.Clear();
        HideAnswers();
        EndPanel.SetActive(false);
    }
}
