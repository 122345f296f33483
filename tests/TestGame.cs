using System;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

// GameManager, ConfigInstance and ResourceInstance are process-wide singletons.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The test host: a save folder of its own (set before GameManager first reads it), and the
/// shipped game loaded the way MainController loads it.
/// </summary>
public static class TestGame
{
    public static string SaveDir;

    [ModuleInitializer]
    internal static void SetPaths()
    {
        SaveDir = Path.Combine(Path.GetTempPath(), "chatgame-tests-" + Environment.ProcessId);
        Directory.CreateDirectory(SaveDir);
        Application.persistentDataPath = SaveDir;
    }

    /// <summary>A clean engine, the Game.zip beside the program unpacked, the bundle and
    /// ResDescribe.json loaded, every config parsed and a new player made.</summary>
    public static void LoadShipped()
    {
        Engine.Reset();
        GameManager.Instance.ClearSave();
        if (!Directory.Exists(ResourceInstance.Instance.AssetRoot))
        {
            ZipWrapper.UnzipFile(Application.streamingAssetsPath + "/Game.zip", ResourceInstance.Instance.AssetRoot, "", null);
        }
        bool loaded = false;
        new GameObject("Loader").AddComponent<ResourceLoader>().loadAssets(new AssetItem[] {
            new AssetItem() { type = ResourceEnum.ASSETBUNDLE, ObjName = "AssetsBundle/Android/assetbundle01.ab" },
            new AssetItem() { type = ResourceEnum.TEXT, ObjName = "ResDescribe.json" }
        }, () => loaded = true);
        Assert.True(Engine.RunUntil(() => loaded, 10));
        ResourceInstance.Instance.loadDescribeJson(ResourceInstance.Instance.ResourceMap["resdescribe.json"].ToString());
        GameManager.Instance.LoadOrCreatePlayer();
        GameManager.Instance.init();
    }

    /// <summary>A shipped config file, as unpacked from Game.zip.</summary>
    public static string ConfigPath(string name)
    {
        return ResourceInstance.Instance.AssetRoot + "/AssetsBundle/Android/assetbundle01.ab/" + name;
    }
}

public static class TestStart
{
    /// <summary>The repo's Assets/Game, which the server stand-in serves.</summary>
    public static string AssetsGameDir()
    {
        DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (!Directory.Exists(Path.Combine(dir.FullName, "Assets", "Game")))
        {
            dir = dir.Parent;
        }
        return Path.Combine(dir.FullName, "Assets", "Game");
    }

    /// <summary>Empties the save folder: no save, no unpacked game, no version files.</summary>
    public static void CleanSaveDir()
    {
        foreach (string dir in Directory.GetDirectories(TestGame.SaveDir)) Directory.Delete(dir, true);
        foreach (string file in Directory.GetFiles(TestGame.SaveDir)) File.Delete(file);
    }

    /// <summary>The loading scene as the host builds it; runs frames until the game asks for
    /// its next scene, whose name it returns (null when none was asked for).</summary>
    public static string Run(string server)
    {
        Engine.Reset();
        string next = null;
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += (scene, mode) => next = scene.name;
        Application.internetReachability = server == null ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
        MainController.GET_VERSION_URL = server + "/";
        MainController.HTTP_ASSET_URL = server + "/ChatGame";
        EgretGameStateDetection.HTTP_STAT_URL = server ?? "http://127.0.0.1:9";

        UnityEngine.UI.Scrollbar progress = new GameObject("LoadingProgress").AddComponent<UnityEngine.UI.Scrollbar>();
        GameObject main = new GameObject("Main");
        main.AddComponent<ResourceLoader>();
        main.AddComponent<MainController>().loadingProgress = progress;
        Engine.RunUntil(() => next != null, 600);
        return next;
    }
}
