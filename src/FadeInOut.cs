/*
 * Lazily creates a single GameObject that is kept across scene loads and reached through Instance.
 * EndFadeAndLoadScene loads the named scene straight away through SceneManager.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// 切换场景，第一次使用时创建，跨场景保留
/// </summary>
public class FadeInOut : MonoBehaviour
{
    private static FadeInOut _instance;

    public static FadeInOut Instance
    {
        get
        {
            // The first access creates the object; DontDestroyOnLoad keeps it, and with it the
            // cached component, across scene changes.
            if (_instance == null)
            {
                GameObject go = new GameObject("FadeInOut");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<FadeInOut>();
            }
            return _instance;
        }
    }

    public void EndFadeAndLoadScene(string sceneName)
    {
        SceneManager.LoadScene(sceneName);
    }
}
