// The host's part of the start, as Unity would do it: it sets the engine stand-in's paths,
// creates the loading scene's object (MainController, ResourceLoader and the progress bar), runs
// frames until the game asks for its next scene, and prints where the game went.
//
//   dotnet run --project example                          offline: the Game.zip beside the program
//   dotnet run --project example -- http://127.0.0.1:PORT online: the server stand-in (stubs/Server)
//
// The player's save and the unpacked assets go to ./save (or to the folder after --save).
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    public static int Main(string[] args)
    {
        string server = null;
        string save = Path.GetFullPath("save");
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--save" && i + 1 < args.Length) save = Path.GetFullPath(args[++i]);
            else server = args[i].TrimEnd('/');
        }
        Directory.CreateDirectory(save);
        Application.persistentDataPath = save;
        Application.dataPath = AppContext.BaseDirectory;
        Application.streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        if (server != null)
        {
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            MainController.GET_VERSION_URL = server + "/";
            MainController.HTTP_ASSET_URL = server + "/ChatGame";
            EgretGameStateDetection.HTTP_STAT_URL = server;
        }

        string nextScene = null;
        SceneManager.sceneLoaded += (scene, mode) => nextScene = scene.name;

        // 加载场景: MainController, ResourceLoader 和进度条
        Scrollbar progress = new GameObject("LoadingProgress").AddComponent<Scrollbar>();
        GameObject main = new GameObject("Main");
        main.AddComponent<ResourceLoader>();
        main.AddComponent<MainController>().loadingProgress = progress;

        // 最多 30 秒的帧
        Engine.RunUntil(() => nextScene != null, 1800);
        if (nextScene == null)
        {
            Console.WriteLine("no scene was loaded");
            return 1;
        }
        Player player = GameManager.Instance.player;
        DialoguesConfig dialogue = GameManager.Instance.dialog.GetDialogInfo();
        Console.WriteLine("scene: " + nextScene);
        Console.WriteLine("player: MainLevel " + player.MainLevel + ", Charm " + player.Charm + ", Energy " + player.Energy);
        Console.WriteLine("dialogue: " + (dialogue == null ? "none" : dialogue.UUID + " " + dialogue.Title));
        return 0;
    }
}
