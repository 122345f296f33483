/*
 * Drives the loading scene through TestStart.Run and checks which scene it asks for next. The
 * starts covered are offline from the shipped Game.zip, from a saved player, from a zip that
 * cannot be unpacked, and online against a local AssetServer. On the online start, request counts
 * show when Game.zip is fetched again. Shared static state such as streamingAssetsPath and the
 * server is put back in finally blocks.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class StartTests
{
    /// <summary>
    /// The version folder and platform match the "1.0.0" the AssetServer is built with below.
    /// </summary>
    const string ZipPath = "/ChatGame/1.0.0/android/Game.zip";

    /// <summary>
    /// xUnit makes a new instance for each test, so every test starts with no save, no unpacked
    /// game and no version file.
    /// </summary>
    public StartTests()
    {
        TestStart.CleanSaveDir();
    }

    [Fact]
    public void OfflineStartUnpacksTheDefaultAssetsAndPlaysLevelOne()
    {
        Assert.Equal("dialog", TestStart.Run(null));
        Assert.Equal("level_1", GameManager.Instance.dialog.GetDialogInfo().UUID);
        Assert.Equal(1, GameManager.Instance.dialog.GetLevel());
        Assert.True(File.Exists(ResourceInstance.Instance.AssetRoot + "/ResDescribe.json"));
        Assert.False(File.Exists(TestGame.SaveDir + "/Game.zip"));
        Assert.Equal(6, ConfigInstance.Instance.MainLevelCount);
    }

    [Fact]
    public void SavedPlayerPastLevelOneStartsAtHomeFromTheUnpackedAssets()
    {
        TestStart.Run(null);
        GameManager.Instance.player.MainLevel = 3;
        GameManager.Instance.SaveGame();

        // With MainLevel 3 saved, the next start goes to the Game scene instead of dialog.
        Assert.Equal("Game", TestStart.Run(null));
        Assert.Equal(3, GameManager.Instance.player.MainLevel);
    }

    [Fact]
    public void BrokenDefaultZipLoadsNothing()
    {
        string streaming = Application.streamingAssetsPath;
        string broken = Path.Combine(TestGame.SaveDir, "broken");
        Directory.CreateDirectory(broken);
        File.WriteAllText(broken + "/Game.zip", "not a zip");
        // This path is static and shared by every test, so the finally block restores it even if
        // an assertion fails.
        Application.streamingAssetsPath = broken;
        try
        {
            Assert.Null(TestStart.Run(null));
            Assert.Contains("解压失败，不加载资源", Debug.Logs);
        }
        finally
        {
            Application.streamingAssetsPath = streaming;
        }
    }

    [Fact]
    public void OnlineStartDownloadsOnceThenOnlyChecksTheVersion()
    {
        AssetServer server = new AssetServer(TestStart.AssetsGameDir(), "1.0.0");
        string url = "http://127.0.0.1:" + server.Start(0);
        try
        {
            Assert.Equal("dialog", TestStart.Run(url));
            Assert.Equal(1, server.Requests(ZipPath));
            Assert.True(Engine.RunUntil(() => server.Stats.Count == 1, 300));
            // The login stat carries the device id, num=1 and level=0 for a fresh player.
            Assert.Contains("chanId=5&act=login&uId=" + SystemInfo.deviceUniqueIdentifier + "&num=1&gameId=1&level=0", server.Stats[0]);

            Assert.Equal("dialog", TestStart.Run(url));
            Assert.Equal(1, server.Requests(ZipPath));
            // Each start asks for version.json, so two starts make two requests while Game.zip
            // stays at one.
            Assert.Equal(2, server.Requests("/ChatGame/1.0.0/android/version.json"));

            // 本地记录的 hash 不同或缺少 key 时重新下载
            File.WriteAllText(TestGame.SaveDir + "/localVersion.json", "{\"Game.zip\":\"changed\"}");
            Assert.Equal("dialog", TestStart.Run(url));
            Assert.Equal(2, server.Requests(ZipPath));
            File.WriteAllText(TestGame.SaveDir + "/localVersion.json", "{}");
            Assert.Equal("dialog", TestStart.Run(url));
            Assert.Equal(3, server.Requests(ZipPath));

            // Game 文件夹缺失时重新下载，资源只加载一次
            Directory.Delete(ResourceInstance.Instance.AssetRoot, true);
            Assert.Equal("dialog", TestStart.Run(url));
            Assert.Equal(4, server.Requests(ZipPath));
            Assert.Single(Debug.Logs.FindAll(log => log == "load Resource"));

            // 与 version.json 的 md5 不符的 Game.zip 不解压，下次启动再下载
            string md5 = server.ZipMd5;
            server.ZipMd5 = "0123456789abcdef0123456789abcdef";
            Assert.Null(TestStart.Run(url));
            Assert.Null(TestStart.Run(url));
            // Both failed starts download again, so the 4 earlier requests plus 2 make 6.
            Assert.Equal(6, server.Requests(ZipPath));
            server.ZipMd5 = md5;
            Assert.Equal("dialog", TestStart.Run(url));

            // 服务器连不上时用已有的资源
            server.Stop();
            Assert.Equal("dialog", TestStart.Run(url));
        }
        finally
        {
            // This runs even after the Stop above, so the server is shut down whichever assertion
            // fails.
            server.Stop();
        }
    }

    [Fact]
    public void ResourcesAreFoundThroughResDescribe()
    {
        TestGame.LoadShipped();
        ResourceInstance res = ResourceInstance.Instance;
        Assert.Contains("ENERGY_MAX", res.Load("const_json").ToString());
        Assert.Equal(200, res.Load<Texture2D>("photo_1_png").width);
        Assert.Null(res.Load("no_such_key"));

        // TEXT 类型的资源从 ResourceMap 里取
        res.loadDescribeJson("{\"describe\":{\"Type\":1,\"Path\":\"ResDescribe.json\"}}");
        Assert.Contains("dialogue_json", res.Load("describe").ToString());
    }
}
