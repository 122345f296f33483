/*
 * Snaps a paged ScrollRect to whole pages and lights the matching page indicator. Awake counts the
 * content's children as pages, builds an evenly spaced table of normalized positions and sizes the
 * content. The drag handlers pause the snapping and, on release, choose a target page from the
 * drag length, while ClickTurnPage and NoSlideTurnPage choose it from a 1-based page number. In
 * every frame without a drag, Update moves the scroll position toward targetNormalizedPosition and
 * refreshes the indicator images from curPage. Until a target is set it stays 0, so the view
 * drifts to the first page.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class AutoAdsorbScrollView : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
    private ScrollRect scrollRect;                              //Loop scroll view
    private RectTransform contentRectTransform;                 //Content
    private GridLayoutGroup gridLayoutGroup;                    // grid widget
    int totalPage;                                              // page number
    int curPage;                                                // current page
	/// <summary>
	/// One entry per page, spaced evenly from 0 to 1; with 3 pages it holds 0, 0.5 and 1.
	/// </summary>
	private float[] pageNomalizedPostions = null;               //  nomalized position of each page
	private float targetNormalizedPosition;                     //  target Nomalized position
	private Vector2 beginMousePos;                              //  begin position of mouse drag
	private Vector2 endMousePos;                                //  end posiitn of mouse drag

    /// <summary>
    /// While this is true, Update leaves the scroll position to the ScrollRect, so the snapping
    /// does not fight the pointer.
    /// </summary>
    private bool isDrag = false;

    //left and right page control, more than one page or just one page
    public bool canSlideMultiplePages = false;

    public bool isHorizontal = true;
    /// <summary>
    /// These drag lengths are in screen pixels and are compared in OnEndDrag with the absolute
    /// pointer movement along the scroll axis.
    /// </summary>
    public float sliderOnePageDistance;
    public float sliderMultiPageDistance;
    /// <summary>
    /// The number of seconds a snap takes after a drag, because interpolation reaches 1 after this
    /// time.
    /// </summary>
    public float sliderTime;
    public GameObject[] pages;
    float clickTurnPageSpeed = 5;

    /// <summary>
    /// The Lerp factor for snapping after a drag. It is reset to 0 when a drag ends and raised
    /// every frame; Mathf.Lerp clamps it at 1, so the position lands on the target once it gets
    /// there.
    /// </summary>
    private float interpolation;
    /// <summary>
    /// ClickTurnPage sets this to switch AutoSlidPage to a fixed-rate lerp until the position
    /// equals the target.
    /// </summary>
    private bool clickTurnPage = false;

    public Texture2D buttonActiveImg;
    public Texture2D buttonInactiveImg;
    private Sprite activeImgSprite;
    private Sprite inactiveImgSprite;


    void Awake()
    {
        // Init runs in Awake so the page table exists before any Start or button call uses it.
        Init();
    }

	void Start()
	{
		// Gives the page of the selected avatar at nine avatars per page; for example, index 20
		// gives page 2.
		int curAvatarPage = Mathf.FloorToInt(GameManager.Instance.avatarManager.currentAvatarIndex / 9);
		UpdatePageButtonImage(curAvatarPage);
	}

    void Update()
    {
        if (isDrag)
        {
            return;
        }

        interpolation += Time.deltaTime / sliderTime;

        AutoSlidPage();
    }


    /// <summary>
    /// initialize
    /// </summary>
   void Init()
   {
        scrollRect = GetComponent<ScrollRect>();
        contentRectTransform = scrollRect.content;
        gridLayoutGroup = contentRectTransform.GetComponent<GridLayoutGroup>();
        // Each child of the content counts as one page.
        totalPage = contentRectTransform.childCount;
        CalculateEachPageNormalizedPosition();
        SetLayout();
        SetContentSize();
    }

 
    /// <summary>
    ///  设置scrollview的大小
    /// </summary>
    void SetContentSize()
    {
        // The width is both paddings plus one cell and one spacing per page, minus the trailing
        // spacing. With paddings of 10 and 10, 3 pages, a cell of 300 and spacing of 20, that is
        // 20 + 960 - 20 = 960. The height is kept.
        contentRectTransform.sizeDelta = new Vector2((gridLayoutGroup.padding.right + gridLayoutGroup.padding.left) + totalPage * (gridLayoutGroup.cellSize.x + gridLayoutGroup.spacing.x) - gridLayoutGroup.spacing.x, contentRectTransform.sizeDelta.y);
    }



    void CalculateEachPageNormalizedPosition()
    {
		float eachNomalized = 0f;
        pageNomalizedPostions = new float[totalPage];
        // With one page this value is infinite, but the loop writes only entry 0, set to 0, before
        // it ends.
        float nomalizedinterval = 1f / (totalPage - 1);
        for (int Index = 0; Index < totalPage; Index++)
        {
            pageNomalizedPostions[Index] = eachNomalized;
            eachNomalized += nomalizedinterval;
        }
    }


    //根据滚动轴方向，初始化布局    初始化滑动条
    void SetLayout()
    {
        if (isHorizontal)
        {
            scrollRect.horizontal = true;
            scrollRect.vertical = false;
        }
        else
        {
            scrollRect.horizontal = false;
            scrollRect.vertical = true;
        }
        gridLayoutGroup.startCorner = GridLayoutGroup.Corner.UpperLeft;
        gridLayoutGroup.childAlignment = TextAnchor.UpperCenter;
    }



	public void OnBeginDrag(PointerEventData eventData)
	{
		isDrag = true;
		// The pointer is read through Input.mousePosition rather than the event data, and
		// OnEndDrag does the same, so the offset is in screen pixels.
		beginMousePos = Input.mousePosition;
	}



	public void OnEndDrag(PointerEventData eventData)
	{

        isDrag = false;
        // Restarts the snap, so the next frames ease from the release position to the new target.
        interpolation = 0;
        endMousePos = Input.mousePosition;
        Vector2 dragOffset = endMousePos - beginMousePos;
        // The offset along the scroll axis: x when horizontal, y when vertical.
        float dragDistance = isHorizontal ? dragOffset.x : dragOffset.y;
        if (canSlideMultiplePages)
        {
            // A medium drag snaps to the page position nearest to where the content was released,
            // not to the next page in the drag direction.
            if (Mathf.Abs(dragDistance) >= sliderOnePageDistance && Mathf.Abs(dragDistance) < sliderMultiPageDistance)
            {
                float normalizedPosition;
                if (isHorizontal)
                {
                    normalizedPosition = scrollRect.horizontalNormalizedPosition;
                }
                else
                {
                    normalizedPosition = scrollRect.verticalNormalizedPosition;
                }
                FindNearlyPage(normalizedPosition);
            }
            //the drag distance outside sliderMultiPageDistance, left drag or right drag ,go to the start page or end page
            else if (Mathf.Abs(dragDistance) >= sliderMultiPageDistance)
            {
                // Past the multi-page distance, a drag to the right (or up) jumps to the first page
                // and a drag to the left (or down) to the last page.
                if (dragDistance > 0)
                {
                    curPage = 0;
                }
                else if (dragDistance < 0)
                {
                    curPage = totalPage - 1;
                }
            }
        }
        //only slide one page
        else
        {
            //the drag distance outside sliderOnePageDistance
            if (Mathf.Abs(dragDistance) >= sliderOnePageDistance)
            {
                float normalizedPosition;
                if (isHorizontal)
                {
                    normalizedPosition = scrollRect.horizontalNormalizedPosition;
                }
                else
                {
                    normalizedPosition = scrollRect.verticalNormalizedPosition;
                }
                FindNearlyPage(normalizedPosition);

                //当只显示的一个页的情况下，往左滑动，当前页的值一直小于0，要避免这种情况
                if (curPage < 0)
                {
                    curPage = 0;
                }

            }

        }
        // A drag shorter than sliderOnePageDistance leaves curPage unchanged, so the view springs
        // back to the current page.
        targetNormalizedPosition = pageNomalizedPostions[curPage];

     }

    // Update page button image from left to right
    public void UpdatePageButtonImage(int pageNum)
    {
        if(pages.Length == 0 || buttonActiveImg == null || buttonInactiveImg == null)
        return ;

        // The sprites are built on the first call and reused, so the inequality check below
        // reassigns only the buttons whose image changes.
        if (activeImgSprite == null)
        {
            activeImgSprite = Sprite.Create(this.buttonActiveImg, new Rect(0, 0, this.buttonActiveImg.width, this.buttonActiveImg.height), new Vector2(0.5f, 0.5f));
            inactiveImgSprite = Sprite.Create(this.buttonInactiveImg, new Rect(0, 0, this.buttonInactiveImg.width, this.buttonInactiveImg.height), new Vector2(0.5f, 0.5f));
        }
        
        // Every indicator is reset to inactive first, so exactly one is active afterwards when
        // pageNum is in range.
        foreach(GameObject page in pages){
          
             if(page.GetComponent<Image>().sprite != inactiveImgSprite)
             {
                 page.GetComponent<Image>().sprite = inactiveImgSprite;
             }
        }

         // An index past the last indicator leaves all of them inactive.
         if(pageNum >= pages.Length)
         {
             Debug.Log("超出范围，page:" + pageNum);
              return;
         }

          pages[pageNum].GetComponent<Image>().sprite = activeImgSprite;

    }

    public void ClickTurnPage(int pageNum)
    {
        // pageNum is 1-based and clamped: with 5 pages, 0 or 1 maps to index 0, 3 maps to 2, and 5
        // or more maps to 4.
        if (pageNum <= 1)
        {
            pageNum = 0;
        }

        else if (pageNum >= totalPage)
        {
            pageNum = totalPage - 1;
        }
        else
        {
            pageNum -= 1;
        }

        curPage = pageNum;
        targetNormalizedPosition = pageNomalizedPostions[curPage];
		// Hands the movement to the fixed-rate branch of AutoSlidPage instead of the interpolation
		// ramp.
		clickTurnPage = true;

	}

	public void NoSlideTurnPage(int pageNum){
		if (pageNum <= 1)
		{
			pageNum = 0;
		}
		else if (pageNum >= totalPage)
		{
			pageNum = totalPage - 1;
		}
		else
		{
			pageNum -= 1;
		}
		curPage = pageNum;
		targetNormalizedPosition = pageNomalizedPostions[curPage];
		// Writes the horizontal position directly and skips the animation; storing the target as
		// well stops AutoSlidPage from pulling the view elsewhere.
		scrollRect.horizontalNormalizedPosition = targetNormalizedPosition;
	}


    ///Auto slider page
	void AutoSlidPage()
    {
        //Click the next button
        if (clickTurnPage)
        {
            if (isHorizontal)
            {
                // A fixed factor of deltaTime times 5 closes that share of the remaining gap each
                // frame, so the motion slows as it nears the target.
                scrollRect.horizontalNormalizedPosition = Mathf.Lerp(scrollRect.horizontalNormalizedPosition, targetNormalizedPosition, Time.deltaTime * clickTurnPageSpeed);
                if (scrollRect.horizontalNormalizedPosition == targetNormalizedPosition)
                {
                    clickTurnPage = false;
                }

            }
            else
            {
                scrollRect.verticalNormalizedPosition = Mathf.Lerp(scrollRect.verticalNormalizedPosition, targetNormalizedPosition, Time.deltaTime * clickTurnPageSpeed);

                if (scrollRect.verticalNormalizedPosition == targetNormalizedPosition)
                {
                    clickTurnPage = false;
                }
            }

        }
        else if (isHorizontal)
        {

            // Lerps from the current position, which earlier frames have already moved, with a
            // rising factor, so the snap finishes once interpolation reaches 1 after sliderTime
            // seconds.
            scrollRect.horizontalNormalizedPosition = Mathf.Lerp(scrollRect.horizontalNormalizedPosition, targetNormalizedPosition, this.interpolation);

        }
		else
		{
			scrollRect.verticalNormalizedPosition = Mathf.Lerp(scrollRect.verticalNormalizedPosition, targetNormalizedPosition, this.interpolation);
		}
		// Runs every non-drag frame.
		UpdatePageButtonImage(curPage);
	}



    void FindNearlyPage(float normalizedPosition)
    {
        float minOffset = Mathf.Abs(pageNomalizedPostions[0] - normalizedPosition);
        for (int Index = 0; Index < totalPage; Index++)
        {

            float offset = Mathf.Abs(pageNomalizedPostions[Index] - normalizedPosition);
            // Index 0 always matches first, so curPage is always set, and because of <= a tie goes
            // to the later page. With positions 0, 0.5 and 1, a release at 0.7 gives page 1, and a
            // release at 0.25 is a tie that also gives page 1.
            if (offset <= minOffset)
            {
                minOffset = offset;
                curPage = Index;

            }
        }
    }
}
