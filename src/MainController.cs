/*
 * Startup bootstrap that makes sure the game's asset archive is on disk, then loads resources and
 * opens the first scene. Start launches ReadyScene and also loads the player and adds a persistent
 * detector object. When offline, ReadyScene unpacks the bundled Game.zip. When online, it fetches
 * a version string and that version's version.json, then compares the file hashes with
 * localVersion.json. Any difference, or a missing local file or Game folder, triggers a fresh
 * download. The unzip callback calls LoadResource, which loads the bundle and description file,
 * initialises GameManager and fades into the game or the dialog scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using LitJson;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class MainController : MonoBehaviour
{
    public static string HTTP_ASSET_URL = "http://assets.example/ChatGame";

    public static string GET_VERSION_URL = "http://version.example:6500";

    public Scrollbar loadingProgress;

    ResourceLoader loader;

    string versionStr;

    /// <summary>
    /// Platform folder appended to the asset URL, giving root/version/platform/file.
    /// </summary>
    string assetFile = "android";

    IEnumerator ReadyScene(bool offline = false)
    {
        string httpVersionPath = null;
        string localVersionPath = null;

        if (offline || Application.internetReachability == NetworkReachability.NotReachable)
        {
            Debug.Log("无网络进入 默认资源处理");
            // The bundled archive is copied only when the asset root is missing; otherwise what is
            // already extracted is loaded.
            if (!Directory.Exists(ResourceInstance.Instance.AssetRoot))
            {
                Debug.Log("准备默认资源");
                yield return ReadyDefaultAsset();
                Debug.Log("解压默认资源");
                ZipWrapper.UnzipFile(Application.persistentDataPath + "/Game.zip", Application.persistentDataPath + "/Game", "ZIP_PASSWORD_PLACEHOLDER", new UnZipCallbackContext(onUnZipFinished));
                // From here loading continues in onUnZipFinished, not in this coroutine.
                yield break;
            }
            LoadResource();
            Debug.Log("NoNet");
            yield break;
        }

        httpVersionPath = Application.persistentDataPath + "/version.json";
        localVersionPath = Application.persistentDataPath + "/localVersion.json";

        // GetVersion leaves versionStr null on failure, and the download below then builds its
        // path without a version.
        yield return GetVersion();

        yield return downloadToWritePath("version.json", HTTP_ASSET_URL + "/" + versionStr + "/" + assetFile, Application.persistentDataPath);

        // downloadToWritePath writes nothing on error, so the file's absence means the download
        // failed, and the offline path runs through a recursive call.
        if (!File.Exists(httpVersionPath))
        {
            //版本文件下载失败，按无网络处理
            yield return ReadyScene(true);
            yield break;
        }

        if (File.Exists(localVersionPath))
        {
            using StreamReader LocalJstrReader = new StreamReader(localVersionPath);
            Dictionary<string, string> localHashs = LitJson.JsonMapper.ToObject<Dictionary<string, string>>(LocalJstrReader);
            LocalJstrReader.Close();

            using StreamReader HttpJstrReader = new StreamReader(httpVersionPath);
            Dictionary<string, string> httpHashs = LitJson.JsonMapper.ToObject<Dictionary<string, string>>(HttpJstrReader);
            HttpJstrReader.Close();

            // Only keys in the server file are checked, and the first changed or missing hash
            // forces a reload; extra local keys are ignored.
            foreach (string key in httpHashs.Keys)
            {
                if (localHashs.ContainsKey(key))
                {
                    if (httpHashs[key] != localHashs[key])
                    {
                        //不相等重新加载资源
                        File.Delete(localVersionPath);
                        yield return ReloadAsset();
                        yield break;
                    }
                }
                else
                {
                    File.Delete(localVersionPath);
                    yield return ReloadAsset();
                    yield break;
                }
            }
        }
        else
        {
            Debug.Log("不存在 localVersionPath");
            //重新加载
            yield return ReloadAsset();
            yield break;
        }

        // Matching hashes still force a download when the extracted folder is gone.
        if (!Directory.Exists(Application.persistentDataPath + "/Game"))
        {
            //重新加载资源
            yield return ReloadAsset();
            yield break;
        }
        // Removing the downloaded file means the next launch's existence check reflects only a
        // fresh download.
        File.Delete(httpVersionPath);
        LoadResource();

        // Makes the server version file the new local one, then downloads Game.zip checked against
        // that file's "Game.zip" hash.
        IEnumerator ReloadAsset()
        {
            Debug.Log("重新加载ReloadAsset");
            if (File.Exists(localVersionPath))
            {
                File.Delete(localVersionPath);
            }
            File.Copy(httpVersionPath, localVersionPath);
            File.Delete(httpVersionPath);
            yield return loadByHttp(LitJson.JsonMapper.ToObject<Dictionary<string, string>>(File.ReadAllText(localVersionPath))["Game.zip"]);
        }
    }

    void AddLoginCheck()
    {
        GameObject go = new GameObject();
        go.name = typeof(EgretGameStateDetection).Name;
        // Keeps the detector object alive across the scene loads triggered later.
        DontDestroyOnLoad(go);
        go.AddComponent<EgretGameStateDetection>().Init();
    }

    void Start()
    {
        Debug.Log("调用 加载广告");
        loader = gameObject.GetComponent<ResourceLoader>();

        assetFile = "android";
        StartCoroutine(ReadyScene());

        GameManager.Instance.LoadOrCreatePlayer();

        AddLoginCheck();
        Application.targetFrameRate = 300;
    }

    /// <summary>
    /// 编辑器下加载动态资源
    /// </summary>
    IEnumerator EditorLoad()
    {
        yield return GetVersion();

        // Passes no md5, so the archive is written without a hash check.
        yield return loadByHttp();

        yield return null;
    }

    IEnumerator loadByHttp(string md5 = null)
    {
        Debug.Log("load by Http ,version:" + versionStr);

        string writePath = Application.persistentDataPath;

        yield return downloadToWritePath("Game.zip", HTTP_ASSET_URL + "/" + versionStr + "/" + assetFile, writePath, null, md5);

        // The outcome arrives through onUnZipFinished.
        ZipWrapper.UnzipFile(writePath + "/Game.zip", writePath + "/Game", "ZIP_PASSWORD_PLACEHOLDER", new UnZipCallbackContext(onUnZipFinished));
    }

    IEnumerator downloadToWritePath(string assetName, string httpRoot, string writePath, Action callback = null, string md5 = null)
    {
        Debug.Log("下载文件:" + httpRoot + "/" + assetName);

        // The file is written only when the request succeeded and, if md5 was given, the hash
        // matches.
        yield return loader.LoadAsset(httpRoot + "/" + assetName, new DownloadHandlerBuffer(), (request) =>
            {
                if (!string.IsNullOrEmpty(request.error))
                {
                    Debug.LogError(request.error);
                    Debug.LogError("MainController加载资源失败");
                    return;
                }
                //统计md5值，与版本文件里的不符则不写入
                if (md5 != null && MD5Util.BuildFileMd5(request.downloadHandler.data) != md5)
                {
                    Debug.LogError("md5校验失败:" + assetName);
                    return;
                }
                //创建文件夹，写入资源
                if (!Directory.Exists(writePath))
                {
                    Directory.CreateDirectory(writePath);
                }
                File.WriteAllBytes(writePath + "/" + assetName, request.downloadHandler.data);
            }, loadingProgress);

        // Runs whether or not the file was written.
        if (callback != null)
        {
            callback();
        }
    }

    IEnumerator ReadyDefaultAsset()
    {
        string path = Application.streamingAssetsPath + "/Game.zip";
        // Reads streaming assets through a web request, which is needed where that folder sits
        // inside the app package, as on Android.
        var request = UnityWebRequest.Get(path);
        yield return request.SendWebRequest();

        bool isError = !string.IsNullOrEmpty(request.error);
        string error = request.error;
        byte[] data = request.downloadHandler.data;

        if (isError)
        {
            Debug.LogError("默认资源错误，找不到:" + Application.streamingAssetsPath + "/Game.zip");
            // Throwing ends the coroutine, so no archive is written and nothing is unzipped.
            throw new Exception(error);
        }
        File.WriteAllBytes(Application.persistentDataPath + "/Game.zip", data);
    }

    void onUnZipFinished(bool result)
    {
        Debug.Log("解压完成，结果:" + result);
        if (result)
        {
            // On success the archive is deleted and loading proceeds.
            File.Delete(Application.persistentDataPath + "/Game.zip");
            LoadResource();
        }
        else
        {
            Debug.Log("解压失败，不加载资源");
            //下次启动重新下载
            File.Delete(Application.persistentDataPath + "/localVersion.json");
        }
    }

    /// <summary>
    /// 加载资源
    /// </summary>
    public void LoadResource()
    {
        // The progress bar is filled before loading starts.
        loadingProgress.size = 1f;
        Debug.Log("load Resource");

        string platString = "Android";

        AssetItem[] loadItems = new AssetItem[] {
            new AssetItem() {
                type = ResourceEnum.ASSETBUNDLE,
                ObjName = "AssetsBundle/" + platString + "/assetbundle01.ab"
            },
            new AssetItem() {
                type = ResourceEnum.TEXT,
                ObjName = "ResDescribe.json"
            }
        };
        // Catches exceptions thrown inside the loadAssets call itself.
        try
        {
            gameObject.GetComponent<ResourceLoader>().loadAssets(loadItems, () =>
                {
                    // The description file is looked up by the lowercase form of the name
                    // requested above.
                    string resJson = ResourceInstance.Instance.ResourceMap["resdescribe.json"].ToString();
                    ResourceInstance.Instance.loadDescribeJson(resJson);
                    GameManager.Instance.init();

                    // Players past level 1 go straight to the game. Otherwise the dialog for level
                    // MainLevel+1 is set up, e.g. MainLevel 0 opens the dialog for level 1.
                    if (GameManager.Instance.player.MainLevel > 1)
                    {
                        FadeInOut.Instance.EndFadeAndLoadScene("Game");
                    }
                    else
                    {
                        FadeInOut.Instance.EndFadeAndLoadScene("dialog");


                        GameManager.Instance.dialog.Init(ConfigInstance.Instance.GetDialogInfoByLevel(GameManager.Instance.player.MainLevel + 1), DialogueEnum.MAINLEVEL_DIALOGUE, GameManager.Instance.player.MainLevel + 1, "");
                    }
                });
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }

    }

    IEnumerator GetVersion()
    {
        UnityWebRequest request = UnityWebRequest.Get(GET_VERSION_URL);
        yield return request.SendWebRequest();

        // On failure versionStr is cleared, and ReadyScene's version.json check then sends the
        // flow offline.
        if (request.isHttpError || request.isNetworkError)
        {
            Debug.Log(request.error);
            versionStr = null;
        }
        else
        {
            Debug.Log(request.downloadHandler.text);
            versionStr = request.downloadHandler.text;
        }
    }
}

/// <summary>
/// Adapts ZipWrapper's callback object to a plain delegate. OnFinished forwards the unzip result
/// unchanged to the method given at construction, here onUnZipFinished.
/// </summary>
public class UnZipCallbackContext : ZipWrapper.UnzipCallback
{
    System.Action<bool> Callback;
    public UnZipCallbackContext(System.Action<bool> callback)
    {
        Callback = callback;
    }

    public override void OnFinished(bool _result)
    {
        Callback(_result);
    }
}
