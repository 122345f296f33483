using UnityEngine;

public class ImageController : MonoBehaviour
{
    public UnityEngine.UI.Text text;
    // Start is called before the first frame update
    void Start()
    {



    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// The width is the text width plus 200, and the height is fixed at 157. Text 300 wide gives
    /// 500×157.
    /// </summary>
    public void UpdateImageWidthByText()
    {
        if (text == null)
        {
            Debug.Log("未指定text");
            return;
        }

        var width = text.GetComponent<RectTransform>().sizeDelta.x;
 
        gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(width + 200, 157);
    }
}
