/*
 * Restores the music and vibration settings from PlayerPrefs keys "music" and "shock" when the
 * scene starts, writing 1 (on) for any key that is missing. It then enables or disables the
 * AudioSource on the BGM-tagged object and shows the open or close sprite on each toggle button.
 * MusicControl and ShockControl flip one setting, swap its sprite and save it at once. ShowMenu
 * instantiates the menu prefab under the Menu-tagged object and sets startScale, so Update runs
 * UpdateScale until the menu reaches unit scale. CloseMenu destroys whatever object this component
 * sits on.
 */
using LitJson;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class MenuController : MonoBehaviour
{
    /// <summary>
    /// Used as a Lerp fraction per second: at 60 fps, 10/60 ≈ 0.17 of the remaining gap to unit
    /// scale is closed each frame.
    /// </summary>
    float scaleSpeed = 10f;
    GameObject menu;
    /// <summary>
    /// Set by ShowMenu and cleared by UpdateScale once the menu is within 0.01 of unit scale.
    /// </summary>
    bool startScale;
    public GameObject menuPrefab;

    private AudioSource audioSource;
    private bool openMusic;
    /// <summary>
    /// Mirrors the saved "shock" value; ShockController reads the same key on its own.
    /// </summary>
    public bool openShock;

    private void Start()
    {

        // The BGM object may be absent, so audioSource can stay null; every later use checks for
        // that.
        GameObject bgmGameObject = GameObject.FindGameObjectWithTag(Tags.BGM); 
        if (bgmGameObject != null)
        {
            audioSource = bgmGameObject.GetComponent<AudioSource>();
        }

        // On first run the key is created as on and saved, so later starts take the else branch.
        if (!PlayerPrefs.HasKey("music"))
        {
            PlayerPrefs.SetInt("music", 1);
            openMusic = true;
            if (audioSource != null)
            {
                audioSource.enabled = true;
            }
            PlayerPrefs.Save();
        }
        else
        {

            // Only 0 means off; any other stored value counts as on.
            if (PlayerPrefs.GetInt("music") == 0)
            {
                openMusic = false;
                if (audioSource != null)
                {
                    audioSource.enabled = false;
                }
            }
            else
            {
                openMusic = true;
                if (audioSource != null)
                {
                    audioSource.enabled = true;
                }
            }
        }

        if (!PlayerPrefs.HasKey("shock"))
        {
            PlayerPrefs.SetInt("shock", 1);
            openShock = true;
            PlayerPrefs.Save();
        }
        else
        {
            if (PlayerPrefs.GetInt("shock") == 0)
            {
                openShock = false;
            }
            else
            {
                openShock = true;
            }
        }



        if (openMusic)
        {
            // The texture must exist under Resources and load as a Texture2D. The sprite spans the
            // whole texture with a centred pivot.
            Texture2D texToBtn = Resources.Load("button_open") as Texture2D;
            Sprite btnSprite = Sprite.Create(texToBtn, new Rect(0, 0, texToBtn.width, texToBtn.height), new Vector2(0.5f, 0.5f));
            // The sprite is only assigned when an active object named BGM_Button exists.
            if (GameObject.Find("BGM_Button")) GameObject.Find("BGM_Button").GetComponent<Image>().sprite = btnSprite;
        }
        else
        {
            Texture2D texToBtn = Resources.Load("button_close") as Texture2D;
            Sprite btnSprite = Sprite.Create(texToBtn, new Rect(0, 0, texToBtn.width, texToBtn.height), new Vector2(0.5f, 0.5f));
            if (GameObject.Find("BGM_Button")) GameObject.Find("BGM_Button").GetComponent<Image>().sprite = btnSprite;
        }

        if (openShock)
        {
            Texture2D texToBtn = Resources.Load("button_open") as Texture2D;
            Sprite btnSprite = Sprite.Create(texToBtn, new Rect(0, 0, texToBtn.width, texToBtn.height), new Vector2(0.5f, 0.5f));
            if (GameObject.Find("Shock_Button")) GameObject.Find("Shock_Button").GetComponent<Image>().sprite = btnSprite;
        }
        else
        {
            Texture2D texToBtn = Resources.Load("button_close") as Texture2D;
            Sprite btnSprite = Sprite.Create(texToBtn, new Rect(0, 0, texToBtn.width, texToBtn.height), new Vector2(0.5f, 0.5f));
            if (GameObject.Find("Shock_Button")) GameObject.Find("Shock_Button").GetComponent<Image>().sprite = btnSprite;
        }

    }
    /// <summary>
    /// Unlike Start, this does not check the Find result, so an active BGM_Button must be in the
    /// scene.
    /// </summary>
    public void MusicControl()
    {
        //按钮状态修改

        if (openMusic)
        {
            openMusic = false;
            Texture2D texToBtn = Resources.Load("button_close") as Texture2D;
            Sprite btnSprite = Sprite.Create(texToBtn, new Rect(0, 0, texToBtn.width, texToBtn.height), new Vector2(0.5f, 0.5f));
            GameObject.Find("BGM_Button").GetComponent<Image>().sprite = btnSprite;

        }
        else
        {
            openMusic = true;
            Texture2D texToBtn = Resources.Load("button_open") as Texture2D;
            Sprite btnSprite = Sprite.Create(texToBtn, new Rect(0, 0, texToBtn.width, texToBtn.height), new Vector2(0.5f, 0.5f));
            GameObject.Find("BGM_Button").GetComponent<Image>().sprite = btnSprite;
        }

        // Reads the value just flipped above, so the saved value and the audio state match the new
        // sprite.
        if (openMusic)
        {
            PlayerPrefs.SetInt("music", 1);
            if (audioSource != null)
            {
                audioSource.enabled = true;
            }
        }
        else
        {
            PlayerPrefs.SetInt("music", 0);
            if (audioSource != null)
            {
                audioSource.enabled = false;
            }
        }

        // Save writes the change now, not only at application quit.
        PlayerPrefs.Save();
    }

    private void Update()
    {
        if (startScale)
        {
            UpdateScale(menu);
        }
    }
    /// <summary>
    /// Deactivating hides the menu in this frame, because Destroy takes effect only after the
    /// frame's updates.
    /// </summary>
    public void CloseMenu()
    {


        Debug.Log("关闭菜单");
        gameObject.SetActive(false);
        gameObject.GetComponent<RectTransform>().localScale = new Vector3(0.1f, 0.1f, 0.1f);
        Destroy(gameObject);

    }
    public void ShowMenu()
    {

        //如果菜单已经是显示的，点击按钮则不响应
        if (GameObject.Find("Menu") != null)
        {
            return;
        }
        menu = Instantiate(menuPrefab);
        if (menu == null)
        {
            Debug.Log("场景中没有菜单");
            return;
        }
        // Needs an object tagged Tags.Menu in the scene, or the transform access throws.
        menu.transform.SetParent(GameObject.FindGameObjectWithTag(Tags.Menu).transform);
        menu.transform.localPosition = Vector3.zero;
        menu.name = "Menu";
        menu.SetActive(true);


        startScale = true;

    }
    /// <summary>
    /// Example: scale 0.1 with deltaTime 0.02 gives factor 0.2, so 0.1 + 0.9 × 0.2 = 0.28. For a
    /// uniform scale s the distance is √3 × (1 − s), so the scale snaps to 1 once s ≥ about 0.994.
    /// </summary>
    void UpdateScale(GameObject menu)
    {
        menu.GetComponent<RectTransform>().localScale = Vector3.Lerp(menu.GetComponent<RectTransform>().localScale, Vector3.one, Time.deltaTime * scaleSpeed);
        if (Vector3.Distance(menu.GetComponent<RectTransform>().localScale, Vector3.one) <= 0.01f)
        {
            menu.GetComponent<RectTransform>().localScale = Vector3.one;
            startScale = false;
        }
    }

    /// <summary>
    /// Works like MusicControl with no audio to switch. ShockController's per-frame poll of "shock"
    /// picks up the saved value.
    /// </summary>
    public void ShockControl()
    {
        if (openShock)
        {
            openShock = false;
            Texture2D texToBtn = Resources.Load("button_close") as Texture2D;
            Sprite btnSprite = Sprite.Create(texToBtn, new Rect(0, 0, texToBtn.width, texToBtn.height), new Vector2(0.5f, 0.5f));
            GameObject.Find("Shock_Button").GetComponent<Image>().sprite = btnSprite;
        }
        else
        {
            openShock = true;
            Texture2D texToBtn = Resources.Load("button_open") as Texture2D;
            Sprite btnSprite = Sprite.Create(texToBtn, new Rect(0, 0, texToBtn.width, texToBtn.height), new Vector2(0.5f, 0.5f));
            GameObject.Find("Shock_Button").GetComponent<Image>().sprite = btnSprite;
        }

        Debug.Log("openShock:" + openShock);
        if (openShock)
        {
            PlayerPrefs.SetInt("shock", 1);
        }
        else
        {
            PlayerPrefs.SetInt("shock", 0);
        }
        PlayerPrefs.Save();
    }

    public void JumpToPrivacyPolity()
    {
        // Opens the address held in Const with the platform's default handler.
        Application.OpenURL(Const.PRIVACY_POLICY);

        Debug.Log("隐私政策");
    }

    public void JumpToTermsOfUse()
    {
        Application.OpenURL(Const.TERMS_OF_USE);

        Debug.Log("使用条款");
    }

}
