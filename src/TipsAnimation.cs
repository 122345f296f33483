/*
 * Shows short floating tips. InitTip waits 0.5 seconds, then clones the Tip prefab under this
 * object and widens it to fit the text. The clone floats up 100 units while growing from 0.9 to
 * full scale over 0.5 seconds, and is destroyed a second later.
 */
using UnityEngine;
using UnityEngine.UI;

public class TipsAnimation : MonoBehaviour {
    public GameObject Tip;
    string message;
            
    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    public void InitTip(string text)
    {
        // Each call keeps its own text until its tip shows.
        StartCoroutine(DelayToInvoke.DelayToInvokeDo(() =>
        {
            // message is a single field, written right before doInit reads it.
            this.message = text;
            doInit();
        }, 0.5f));
    }

    private void doInit()
    {
        GameObject tip = Instantiate(Tip);
        tip.transform.SetParent(transform);
        Text text = tip.GetComponentInChildren<Text>();
        TextGenerator gen = new TextGenerator();
        text.text = message;
        TextGenerationSettings setting = text.GetGenerationSettings(text.rectTransform.sizeDelta);
        float width = gen.GetPreferredWidth(message, setting);
        // GetComponentInChildren checks the object itself first, so this is the tip root's rect.
        RectTransform rect = tip.GetComponentInChildren<RectTransform>();
        // Keeps a 30-unit margin: text 200 wide needs at least 230, while a wider prefab keeps its
        // own width.
        if(rect.rect.width < width + 30)
        {
            rect.sizeDelta = new Vector2(width + 30, rect.rect.height);
        }
        tip.transform.localPosition = new Vector3(0, 0, 0);
        tip.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
        iTween.MoveAdd(tip, iTween.Hash("y", 100, "time", 0.5F));
        iTween.ScaleTo(tip, iTween.Hash("scale", new Vector3(1f, 1f,1f), "time", 0.5f));

        StartCoroutine(DelayToInvoke.DelayToInvokeDo(() =>
        {
            Destroy(tip);
        },1f));
    }
}
