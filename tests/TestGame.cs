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
