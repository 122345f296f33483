// Stand-in for Unity's Application (paths, reachability, OpenURL, targetFrameRate), SystemInfo,
// Screen, PlayerPrefs (kept in a file under persistentDataPath) and Debug (console plus a list of
// every message, for the host).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    /// <summary>The paths are settable by the host; they default to the program's folder
    /// (AppContext.BaseDirectory), streamingAssetsPath to that + "/StreamingAssets".</summary>
    public static class Application
    {
        static readonly string programDir = AppContext.BaseDirectory.TrimEnd('/', '\\');

        public static string dataPath { get; set; } = programDir;
        public static string persistentDataPath { get; set; } = programDir;
        public static string streamingAssetsPath { get; set; } = programDir + "/StreamingAssets";
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.NotReachable;
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>Stand-in state: every URL passed to OpenURL.</summary>
        public static readonly List<string> OpenedURLs = new List<string>();

        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL: " + url);
            OpenedURLs.Add(url);
        }
    }

    public static class SystemInfo
    {
        /// <summary>This machine's id (an MD5 of its name) unless the host sets another.</summary>
        public static string deviceUniqueIdentifier { get; set; } =
            Convert.ToHexStringLower(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName)));
    }

    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
    }

    /// <summary>Kept in persistentDataPath/PlayerPrefs.txt, one "key=value" a line, written by
    /// Save; read again whenever persistentDataPath has changed since the last read.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, int> values;
        static string readFrom;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        static Dictionary<string, int> Values
        {
            get
            {
                if (values != null && readFrom == Application.persistentDataPath) return values;
                readFrom = Application.persistentDataPath;
                values = new Dictionary<string, int>();
                if (File.Exists(FilePath))
                    foreach (string line in File.ReadAllLines(FilePath))
                    {
                        int eq = line.LastIndexOf('=');
                        if (eq > 0 && int.TryParse(line.Substring(eq + 1), out int v)) values[line.Substring(0, eq)] = v;
                    }
                return values;
            }
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out int v) ? v : defaultValue; }

        public static void SetInt(string key, int value) { Values[key] = value; }

        public static void Save()
        {
            Dictionary<string, int> v = Values;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(FilePath, v.Select(kv => kv.Key + "=" + kv.Value));
        }

        /// <summary>Clears the keys and deletes the file.</summary>
        public static void DeleteAll()
        {
            Values.Clear();
            if (File.Exists(FilePath)) File.Delete(FilePath);
        }
    }

    public static class Debug
    {
        /// <summary>Stand-in state: the text of every Log and LogError, in order.</summary>
        public static readonly List<string> Logs = new List<string>();

        static string Text(object message) { return message == null ? "Null" : message.ToString(); }

        public static void Log(object message)
        {
            string s = Text(message);
            Logs.Add(s);
            Console.WriteLine(s);
        }

        public static void LogError(object message)
        {
            string s = Text(message);
            Logs.Add(s);
            Console.Error.WriteLine(s);
        }

        public static void LogError(object message, Object context) { LogError(message); }
    }
}
