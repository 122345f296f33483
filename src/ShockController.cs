/*
 * Adds a vibration call to the click of every active Button in the scene. Each button gets one
 * listener, which calls the Android activity's setVibrator when the saved "shock" setting is on.
 * Update polls that key every frame and rescans for buttons and the setting whenever the value
 * changes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShockController : MonoBehaviour
{

    private bool openShock;
    private int shockValue;
    /// <summary>
    /// Tracks buttons that already have the listener, so a rescan never adds it twice.
    /// </summary>
    List<Button> buttons = new List<Button>();
    GameObject[] gameObjects;

    public void setVibrator()
    {
        using AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        using AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        // Calls a Java method named setVibrator on the current Unity activity, which works only in
        // an Android player. The using declarations release the JNI references.
        jo.Call("setVibrator");
    }

    private void Awake()
    {
        UpdateSwitch();
    }
    // Start is called before the first frame update
    void Start()
    {


    }

    private bool doOneTime = true;
    // Update is called once per frame
    void Update()
    {

        if (doOneTime)
        {
            // Rescans once after every Awake, catching buttons created after this object's Awake.
            UpdateSwitch();
            doOneTime = false;
        }

        if (shockValue == PlayerPrefs.GetInt("shock"))
        {
            return;
        }
        UpdateSwitch();
    }


    private void UpdateSwitch()
    {
        // GetInt yields 0 for a missing key, so shockValue is 0 until the key is first written.
        shockValue = PlayerPrefs.GetInt("shock");
            
        // Writes 1 while shockValue already holds 0, so the next Update sees a mismatch and
        // rescans, storing 1.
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
            
        // Returns only active objects, so buttons enabled later are picked up only on the next
        // rescan.
        gameObjects = GameObject.FindObjectsOfType<GameObject>();
        foreach (GameObject go in gameObjects)
        {
            if (go.GetComponent<Button>())
            {
                Button button = go.GetComponent<Button>();
                if (!buttons.Contains(button))
                {
                    button.onClick.AddListener(OnClickToShock);
                    buttons.Add(button);
                }
            }
        }
    }

    public void OnClickToShock()
    {
        if (openShock)
        {
            setVibrator();
        }
    }

    private void OnDestroy()
    {
        buttons.Clear();
    }
}
