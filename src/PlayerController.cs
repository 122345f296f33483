/*
 * Shows the player's charm, energy and next-friend hint from GameManager, and animates a
 * box-progress mask. Start sizes the mask from GameManager.Instance.boxProgress, the last shown
 * value. Update then grows it each frame toward player.boxProgress. When it arrives, that value is
 * copied back into GameManager.Instance.boxProgress so the next scene starts from it. Charm and
 * energy are also cached in static fields.
 */
using UnityEngine;
using UnityEngine.UI;
public class PlayerController : MonoBehaviour
{

    /// <summary>
    /// Set only in Start when BoxMask is assigned, and cleared by UpdateBox when the mask reaches
    /// its target.
    /// </summary>
    public bool isUpdateBox = false;

    /// <summary>
    /// 箱子遮罩
    /// </summary>
    public GameObject BoxMask;

    /// <summary>
    /// 箱子底图
    /// </summary>
    public GameObject BoxImage;




    /// <summary>
    /// 魅力值
    /// </summary>
    public static int charm;

    /// <summary>
    /// 魅力值文字
    /// </summary>
    public Text charmText;

    /// <summary>
    /// 当前能量
    /// </summary>
    public static int energy;

    /// <summary>
    /// 能量值文字
    /// </summary>
    public Text energyText;


    void Start()
    {
        if (BoxMask)
        {
            float shownProgress = GameManager.Instance.boxProgress % (Const.ADV_NEED_LEVELNUM) / (Const.ADV_NEED_LEVELNUM);
            RectTransform boxRT = BoxMask.GetComponent<RectTransform>();
            // The mask's own current width serves as the full width here, while UpdateBox measures
            // against BoxImage's width.
            boxRT.sizeDelta = new Vector2(boxRT.rect.width * shownProgress, boxRT.rect.height);
            isUpdateBox = true;
        }
        UpdateCharm();
        UpdateEnergy();
        UpdateNextFriendText();
    }

    // Update is called once per frame
    void Update()
    {
        if (isUpdateBox)
        {
            UpdateBox();
        }
    }




    public GameObject nextFriend;
    public Text nextFriendText;
    /// <summary>
    /// Hides nextFriend when GetNextFriendVisible returns a level of 0 or less. Otherwise it shows
    /// the levels remaining: friend level 12 with main level 9 shows 3. Needs an active object
    /// named NextFriend that carries an ImageController.
    /// </summary>
    public void UpdateNextFriendText()
    {

        if (nextFriend == null)
        {
            return;
        }

        int nextFriendLevel; int nextFriendIndex;
        GameManager.Instance.friendManager.GetNextFriendVisible(out nextFriendLevel, out nextFriendIndex);


        if (nextFriendLevel > 0)
        {
            if (!nextFriend.activeSelf)
            {
                nextFriend.SetActive(true);
            }
        }
        else
        {
            if (nextFriend.activeSelf)
            {
                nextFriend.SetActive(false);
            }
            return;
        }


        if (GameManager.Instance.friendManager.friends == null)
        {
            return;
        }


        int diffValue = nextFriendLevel - GameManager.Instance.player.MainLevel;


        string whiteColor = "<color=white>";
        // nextFriendIndex indexes friends directly, and the colour tag renders only if rich text
        // is enabled on the Text.
        string allText = "再过" + diffValue + "关后可以遇见" + whiteColor + GameManager.Instance.friendManager.friends[nextFriendIndex].NickName + "</color>";

        // Assigns only on change, which avoids rebuilding the text mesh every call.
        if (nextFriendText.text != allText)
        {
            nextFriendText.text = allText;
        }
        GameObject.Find("NextFriend").GetComponent<ImageController>().UpdateImageWidthByText();



    }



    public void UpdateCharm()
    {
        // The static copy is refreshed before the null check, so it stays current in scenes
        // without a charm label.
        charm = GameManager.Instance.player.Charm;
        if (charmText == null)
        {
            Debug.Log("当前场景无魅力值显示");
            return;
        }
        charmText.text = charm + "";
    }

    public void UpdateEnergy()
    {
        energy = GameManager.Instance.player.Energy;
        if (energyText == null)
        {
            return;
        }
        energyText.text = energy + "";
    }

    void UpdateBox()
    {


        float time = Time.deltaTime;

        RectTransform boxImage = BoxImage.GetComponent<RectTransform>();

        // The modulo wraps progress into the current cycle, so an exact multiple of the need would
        // give an empty bar; the check below shows it full instead.
        float boxProcessWidth = ((GameManager.Instance.player.boxProgress % (Const.ADV_NEED_LEVELNUM)) / (Const.ADV_NEED_LEVELNUM)) * boxImage.rect.width;
        if (GameManager.Instance.player.boxProgress >= Const.ADV_NEED_LEVELNUM)
        {
            boxProcessWidth = boxImage.rect.width;
        }

        // Grows by one full bar width per second, so empty to full takes about one second.
        float rateWidth = time * boxImage.rect.width;

        // Snaps to the target when the next step would overshoot it. A mask already wider than the
        // target also lands here and shrinks at once.
        if (BoxMask.GetComponent<RectTransform>().rect.width + rateWidth > boxProcessWidth)
        {
            BoxMask.GetComponent<RectTransform>().sizeDelta = new Vector2(boxProcessWidth, boxImage.rect.height);
            isUpdateBox = false;
            GameManager.Instance.boxProgress = GameManager.Instance.player.boxProgress;
        }
        else
        {
            BoxMask.GetComponent<RectTransform>().sizeDelta += new Vector2(rateWidth, 0);
        }
    }
}
