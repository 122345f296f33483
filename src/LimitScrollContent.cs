/*
 * Each frame, clamps the vertical scroll of a grid-laid-out content so it cannot go below top,
 * which stays at its default 0. It also cannot go past a bottom limit sized to the number of
 * active "friend" items. Items beyond the first 7 each add one cell height plus one row spacing.
 */
using UnityEngine;
using UnityEngine.UI;

public class LimitScrollContent : MonoBehaviour {
    RectTransform content;
    GridLayoutGroup layout;
    float top;
    float bottom;
    int count = 0;

    // Use this for initialization
    void Start () {
        content = GetComponent<RectTransform>();
        layout = GetComponent<GridLayoutGroup>();

    }

    // Update is called once per frame
    void Update () {

        //限制顶部
        if (content.localPosition.y <= top)
        {
            content.localPosition = new Vector3(content.localPosition.x, top);
        }

        //统计有多少item
        Transform[] transforms = content.transform.GetComponentsInChildren<Transform>();
        foreach(Transform trans in transforms)
        {
            // GetComponentsInChildren also returns the content's own transform, so the name filter
            // decides what counts as an item.
            if (trans.gameObject.activeInHierarchy && trans.gameObject.name.Contains("friend"))
            {
                count++;
            }
        }

        // With 10 friends, a cell height of 100 and spacing of 10, bottom = 3 × 110 = 330.
        count = count > 7 ? count - 7 : 0 ;
        //限制底部
        bottom = count * (layout.cellSize.y + layout.spacing.y);
        // count is a field, so it is reset here; otherwise the next frame would add to this
        // frame's total.
        count = 0;
        if (content.localPosition.y >= bottom)
        {
            content.localPosition = new Vector3(content.localPosition.x, bottom);
        }
    }
}
