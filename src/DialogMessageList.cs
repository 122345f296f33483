/*
 * Stacks chat bubbles in a ScrollRect and scrolls to the newest. AddItem creates and initialises a
 * DialogMessage at once but places it only after a delay. There is no delay for answers or the
 * first item. localHeight is the y offset for the next item and grows by each item's height plus
 * lineSpace. SetContentHeight resizes the content to localHeight and, on overflow, starts
 * AutoMove, which Update runs each frame until the bottom is reached.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DialogMessageList : MonoBehaviour {
    public GameObject itemPrefab;
    private ScrollRect mScrollRect;
    private RectTransform mContentRect;
    public float topHeight = 30;
    public float lineSpace = 100f;
    public List<GameObject> itemList;
    static List<GameObject> itemPool;
    private float localHeight = 0;
    private float maxWidth = 887;

    /// <summary>
    /// 滚动时间间隔
    /// </summary>
    public float moveTime = 0.1f;
    private bool isMove = false;
    private float moveDistance = 0;
    void Awake()
    {
        itemList = new List<GameObject>();
        itemPool = new List<GameObject>();
        mScrollRect = transform.GetComponent<ScrollRect>();
        mContentRect = mScrollRect.content.transform.GetComponent<RectTransform>();
        maxWidth = Screen.width;
        localHeight = topHeight;
    }

    /// <summary>
    /// 调整高度,使最底层可见
    /// </summary>
    public void SetContentHeight()
    {
        mContentRect.sizeDelta = new Vector2(0, localHeight);
        if (localHeight > mScrollRect.viewport.rect.height)
        {
            // moveDistance is the content's target y: localHeight 1500 in an 1100-high viewport
            // scrolls the content to y 400. Inertia stays off until AutoMove arrives.
            moveDistance = localHeight - mScrollRect.viewport.rect.height;
            mScrollRect.inertia = false;
            isMove = true;
        }
    }

    public void Clear()
    {
        // The index never advances: removing item 0 shifts the next one in, so the loop ends when
        // the list is empty. Each item is detached first because Destroy only takes effect at
        // frame end.
        for (int i = 0; i < itemList.Count; )
        {
            itemList[i].transform.SetParent(null);
            Destroy(itemList[i]);
            itemList.Remove(itemList[i]);
        }
        localHeight = topHeight;
        SetContentHeight();
    }

    public float AddItem(string msgText, MsgType type, string targetName = null, Texture2D targetAvatar = null)
    {
        // An empty string adds nothing and reports no delay.
        if (msgText == "")
            return 0;
        GameObject _obj = Instantiate(itemPrefab);
        _obj.GetComponent<DialogMessage>().InitMsg(msgText, type, targetName, targetAvatar);
        float waitTime = Const.CHAT_WAIT_TIME;
        if (type == MsgType.ANSWER || itemList.Count == 0)
        {
            waitTime = 0;
        }
        StartCoroutine(DelayToInvoke.DelayToInvokeDo(() =>
        {
            _obj.transform.SetParent(mContentRect.transform);
            // Name and position use the count and height at the delayed moment, so items are
            // placed in the order their delays finish.
            _obj.name = "msg" + itemList.Count.ToString();
            _obj.GetComponent<RectTransform>().localPosition = new Vector3(0, -localHeight, 0);
            _obj.transform.localScale = new Vector3(1, 1, 1);

            // 获取对话对象(右边是回答，左边是NPC)
            GameObject MsgTarget = _obj.GetComponent<DialogMessage>().targetMsg.transform.parent.parent.gameObject;
            // 播放对话框跳出音效
            MsgTarget.GetComponent<AudioSource>().Play();
            // 对话框跳出动画
            MsgTarget.GetComponent<RectTransform>().localScale = new Vector3(0.3f, 0.3f, 3f);
            // The bubble starts at 0.3 scale, plays its sound, and eases back to 1 over 0.6
            // seconds.
            iTween.ScaleTo(MsgTarget, iTween.Hash("scale", new Vector3(1f, 1f, 1f), "easeType", iTween.EaseType.easeOutBack,
                "time", 0.6f));
            localHeight += _obj.GetComponent<DialogMessage>().height + lineSpace;
            itemList.Add(_obj);
            SetContentHeight();
        }, waitTime));

        // The delay is returned so the caller can know when this message will appear.
        return waitTime;
    }

    /// <summary>
    /// 自动滚动
    /// </summary>
    private void AutoMove()
    {
        // Each frame covers a fixed share of the whole distance, so the scroll lasts about
        // moveTime seconds. With 0.1 and 60 fps each frame moves a sixth. The last step moves
        // exactly what remains and restores inertia. If the content was dragged past the target,
        // remain is negative and it snaps back in one step.
        float move = (Time.deltaTime / moveTime) * moveDistance;
        float remain = moveDistance - mContentRect.localPosition.y;
        if (move < remain)
        {
            mContentRect.localPosition += new Vector3(0, move, 0);
        }
        else
        {
            mContentRect.localPosition += new Vector3(0, remain, 0);
            isMove = false;
            mScrollRect.inertia = true;
        }
    }
    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
        if (isMove)
        {
            AutoMove();
        }
    }
}
