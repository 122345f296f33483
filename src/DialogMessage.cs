/*
 * Builds one chat bubble from a message string. Strings containing "ADV" are ad entries with a
 * uuid after '|': they show the clear image under a blurred, clickable overlay copy. Strings
 * containing "_png" are image resource paths, and anything else is text placed right for ANSWER
 * and left otherwise. The chosen text object is kept in targetMsg, and width and height are
 * measured for DialogMessageList to stack items and for Clear to undo the growth. Names come from
 * static fields set by SetName, so every bubble shares them.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DialogMessage : MonoBehaviour {
    public float width;
    public float height;
    public int lineNum=0;
    public float maxWidth = 600f;
    private MsgType type = MsgType.ANSWER;
    private string textMsg;
    public GameObject leftMsg;
    public GameObject rightMsg;
    public Text targetName;
    public Text myName;
    public GameObject targetMsg;
    public Image TargetAvatar;
    public Image MyAvatar;
    public Image MsgImage;
    private static string TARGETNAME ;
    private static string MY_NAME ;
    void Awake()
    {
        
    }

    public void InitMsg(string textMsg, MsgType type, string targetName = null, Texture2D targetAvatar = null)
    {
        this.type = type;
        this.textMsg = textMsg;
        // Static names go in first; the image and left-side branches then overwrite the target
        // name with the argument.
        this.targetName.text = TARGETNAME;
        myName.text = MY_NAME;
        bool isAdvertisiong = false;
        // An "ADV" string needs a '|' followed by a uuid present in
        // ConfigInstance.Instance.Advertising, or the Split index or dictionary lookup throws.
        if (textMsg.IndexOf("ADV") >= 0)
        {
            isAdvertisiong = true;
            string uuid = textMsg.Split('|')[1];
            // isLook is true when the player's Advertising list already holds this uuid; the
            // overlay's "Advertising" child then stays hidden and a click just removes the
            // overlay.
            bool isLook = GameManager.Instance.player.Advertising.IndexOf(uuid) >= 0;
            AdvertisingConfig advConfig = ConfigInstance.Instance.Advertising[uuid];
            // The local textMsg becomes the clear image path, so the image branch below loads it
            // beneath the blurred copy.
            textMsg = advConfig.ClearSource;
            GameObject blurry = Instantiate(MsgImage.gameObject);
            blurry.SetActive(true);
            if (!isLook)
                blurry.transform.Find("Advertising").gameObject.SetActive(true);
            blurry.transform.SetParent(MsgImage.transform.parent);
            blurry.transform.localPosition = MsgImage.transform.localPosition;
            blurry.name = "blurryImage";
            Texture2D tex = ResourceInstance.Instance.Load<Texture2D>(advConfig.BlurrySource);
            blurry.GetComponent<Image>().sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
            RectTransform blurryRect = blurry.GetComponent<RectTransform>();

            Vector2 originSize = blurryRect.sizeDelta;
            // Keeps the width and scales height by the texture's aspect ratio: a 200x100 texture
            // on a 400-wide rect becomes 400x200.
            blurryRect.sizeDelta = new Vector2(originSize.x, (float)tex.height / tex.width * originSize.x);
            // In debug mode a click removes the overlay and shows a tip. If the uuid is not yet in
            // the list, the overlay and uuid go to GameManager.DialogImageRewardAd; otherwise the
            // overlay is destroyed.
            blurry.GetComponent<Button>().onClick.AddListener(() =>
            {
                if (Dialog.isDebug)
                {
                    Destroy(blurry);
                    GameObject.Find("TipUtil").GetComponent<TipsAnimation>().InitTip("Debug模式下跳过广告");
                    return;
                }
                if (!isLook)
                {
                    GameManager.Instance.DialogImageRewardAd(blurry, uuid);
                    return;
                }
                Destroy(blurry);
            });
        }
        // Image bubbles always sit on the left with the target's name and avatar, whatever the
        // type. They return before text sizing, so width stays 0 and height comes from InitImage.
        if (isAdvertisiong || textMsg.IndexOf("_png") >= 0)
        {
            if (textMsg != null && textMsg != "")
            {
                MsgImage.gameObject.SetActive(true);
                // Clear turns this object back on.
                leftMsg.transform.parent.gameObject.SetActive(false);
                targetMsg = leftMsg;
                rightMsg.transform.parent.parent.gameObject.SetActive(false);
                this.targetName.text = targetName;
                TargetAvatar.sprite = Sprite.Create(targetAvatar, new Rect(0, 0, targetAvatar.width, targetAvatar.height), new Vector2(0.5f, 0.5f));
                InitImage(textMsg);
                return;
            }
        }
        if (type == MsgType.ANSWER)
        {
            targetMsg = rightMsg;
            leftMsg.transform.parent.parent.gameObject.SetActive(false);
            Texture2D myTex;
            // For answers a null avatar falls back to the player's own avatar held on the
            // DialogController.
            if (targetAvatar == null)
                myTex = GameManager.Instance.dialog.myAvatar;
            else
                myTex = targetAvatar;
            MyAvatar.sprite = Sprite.Create(myTex, new Rect(0, 0, myTex.width, myTex.height), new Vector2(0.5f, 0.5f));
        }
        else
        {
            targetMsg = leftMsg;
            rightMsg.transform.parent.parent.gameObject.SetActive(false);
            this.targetName.text = targetName;
            TargetAvatar.sprite = Sprite.Create(targetAvatar, new Rect(0, 0, targetAvatar.width, targetAvatar.height), new Vector2(0.5f, 0.5f));
        }
        // The chosen side's bubble root is enabled explicitly; the other side's root was hidden
        // above.
        targetMsg.transform.parent.parent.gameObject.SetActive(true);
        InitText();
        InitMsgBack();
    }

    void InitText()
    {
        Text text = targetMsg.GetComponent<Text>();
        text.text = textMsg;
        targetMsg.AddComponent<ContentSizeFitter>();
        ContentSizeFitter mSf = targetMsg.GetComponent<ContentSizeFitter>();
        // The text gets maxWidth, then sizes horizontally to its preferred width. A one-line width
        // above maxWidth switches to wrapping at maxWidth: 1500 at 600 gives lineNum 3 and width
        // 600. Height then takes the text's preferred height.
        text.GetComponent<RectTransform>().sizeDelta = new Vector2(maxWidth, 0);
        mSf.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
        float singleWidth = text.preferredWidth;
        if (singleWidth > maxWidth)
        {
            lineNum = Mathf.CeilToInt(singleWidth / maxWidth);
            mSf.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
            width = maxWidth;
        }
        else
        {
            width = singleWidth;
        }
        mSf.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
        height = text.preferredHeight;
    }

    void InitMsgBack()
    {
        // Adds the measured size to the background's existing sizeDelta rather than replacing it,
        // so the prefab size acts as padding; calling this twice would grow it twice.
        targetMsg.transform.parent.gameObject.GetComponentInChildren<Image>().gameObject.GetComponent<RectTransform>().sizeDelta += new Vector2(width, height);
    }

    void InitImage(string source)
    {
        Texture2D tex = ResourceInstance.Instance.Load<Texture2D>(source);
        MsgImage.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
        RectTransform rect = MsgImage.GetComponent<RectTransform>();
        Vector2 originSize = rect.sizeDelta;
        // Same aspect-ratio scaling as the ad overlay; the resulting height feeds the list's
        // stacking.
        rect.sizeDelta = new Vector2(originSize.x, (float)tex.height / tex.width * originSize.x);
        height = rect.sizeDelta.y;
        MsgImage.GetComponent<Button>().onClick.AddListener(() =>   // 设置点击大图事件
        {
            // While Dialog.isImageBackgroundAlphaUpdate is set clicks are ignored, so only one
            // enlarged copy opens at a time.
            GameObject canvasImage = GameObject.Find("Canvas_Image").transform.Find("Background").gameObject;
            if (Dialog.isImageBackgroundAlphaUpdate)
                return;

            GameObject bigImage = Instantiate(MsgImage.gameObject);
            bigImage.name = "BigImage";

            // 为大图初始化位置，先把已有的大图->设定成父节点
            canvasImage.SetActive(true);
            bigImage.transform.SetParent(canvasImage.transform);

            RectTransform imageRect = bigImage.GetComponent<RectTransform>();

            // 设定轴心点，为了做动画，拿到开始的轴心点
            Vector2 originPivot = imageRect.pivot;
            // 为了对齐显示区域的目标状态，移动轴心点,先设定中心位置
            imageRect.anchorMin = imageRect.anchorMax = imageRect.pivot = Vector2.one * 0.5f;
            // The copy is recentred on a 0.5 pivot at the clicked image's world position. Moving a
            // pivot shifts the drawn rect, so anchoredPosition is offset by the pivot change times
            // width to hold it still: pivot (0,1) to (0.5,0.5) at width 400 and scale 1 adds
            // (200,-200).
            bigImage.transform.position = MsgImage.transform.position;
            
            float width = imageRect.rect.size.x;
            // 计算偏移
            Vector2 deltaPivot = imageRect.pivot - originPivot;

            // 位移所带来的影响
            imageRect.anchoredPosition += deltaPivot * width * imageRect.localScale.x;

            // 设定正常的中心点
            originPivot = imageRect.pivot;

            // 缩放大小
            float scale = Screen.width / Dialog.SCREENSCALE / imageRect.rect.width;

            // scale makes the image as wide as the screen in canvas units, Screen.width divided by
            // Dialog.SCREENSCALE and then by the image width.
            Vector2 newPivot = imageRect.pivot;

            // 计算屏幕比(不考虑大小，理论来说应该是偏移距离 / 除去图片外的实际应该显示的区域)
            newPivot += new Vector2(imageRect.anchoredPosition.x / (Screen.width / Dialog.SCREENSCALE  - imageRect.rect.width), imageRect.anchoredPosition.y / (imageRect.rect.height * scale - imageRect.rect.height));

            // 实际上 anchoredPosition = 偏移量 / 图片宽高，图片 / 偏移量 = (除去图片后的实际应该显示的区域 / 偏移量)(这是与屏幕比)*(图片/除去图片后的实际应该显示的区域)

            // 设定以点击目标为起点进行动画效果
            imageRect.pivot = newPivot;
            // 补偿轴心移动带来的位移
            width = imageRect.rect.size.x;
            // Same pivot compensation again, so the pivot moves without the image jumping before
            // the scale tween begins.
            deltaPivot = imageRect.pivot - originPivot;
            imageRect.anchoredPosition += deltaPivot * width * imageRect.localScale.x;
            // Grows over 0.2 seconds, sets the Dialog flags that block further clicks, and removes
            // the copy's Button so the enlarged image takes no clicks.
            iTween.ScaleTo(bigImage, iTween.Hash("scale", Vector3.one * scale, "easetype", iTween.EaseType.linear, "time", 0.2f));
            Dialog.isImageBackgroundAlphaUpdate = true;
            Dialog.targetAlpha = 1;
            Destroy(bigImage.GetComponent<Button>());
        }
            );
    }

    
    /// <summary>
    /// Static, so it affects bubbles initialised afterwards, not ones already built.
    /// </summary>
    public static void SetName(string myName,string targetName)
    {
        MY_NAME = myName;
        TARGETNAME = targetName;
    }

    public void Clear()
    {
        lineNum = 1;
        // Subtracts the stored width and height from the parent's sizeDelta and restores the
        // layout pieces InitMsg hid.
        targetMsg.transform.parent.gameObject.GetComponent<RectTransform>().sizeDelta -= new Vector2(width, height);
        MsgImage.gameObject.SetActive(false);
        // 设定虚线显示正常
        leftMsg.transform.parent.gameObject.SetActive(true);
    }
}
