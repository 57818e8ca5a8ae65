// Stand-in for the engine's platform services: Application (scenes through EngineHost's table),
// Resources (blank assets), PlayerPrefs (a file under persistentDataPath), SystemInfo, Screen,
// Input (no device: no key is ever pressed) and Debug (stderr).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public static class Application
    {
        public static int targetFrameRate { get; set; }
        public static string persistentDataPath { get { return EngineHost.persistentDataPath; } }
        public static string streamingAssetsPath { get { return EngineHost.streamingAssetsPath; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        public static string loadedLevelName { get { return EngineHost.loadedLevelName; } }

        // Applied at the end of the current frame.
        public static void LoadLevel(string name) { EngineHost.LoadLevel(name); }

        // OnApplicationQuit runs at the end of the current frame; then the host stops.
        public static void Quit() { EngineHost.Quit(); }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        // Prefabs whose script is named otherwise than the prefab.
        private static readonly Dictionary<string, string> scripts = new Dictionary<string, string> { { "SkillName", "SkillNameFx" } };

        // A blank prefab named after the path's last part, carrying the game's script of that name
        // (or the one the scripts table gives).
        public static Object Load(string path)
        {
            GameObject prefab;
            if (prefabs.TryGetValue(path, out prefab)) return prefab;
            string name = path.Substring(path.LastIndexOf('/') + 1);
            prefab = new GameObject(name, true);
            string scriptName;
            if (!scripts.TryGetValue(name, out scriptName)) scriptName = name;
            Type script = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic)
                .Select(a => a.GetType(scriptName, false))
                .FirstOrDefault(t => t != null && typeof(MonoBehaviour).IsAssignableFrom(t));
            if (script != null) prefab.AddComponent(script);
            prefabs[path] = prefab;
            return prefab;
        }

        // The scripts load only sprites by type: a blank sprite named after the path's last part.
        public static T Load<T>(string path) where T : Object
        {
            Sprite blank = new Sprite();
            blank.name = path.Substring(path.LastIndexOf('/') + 1);
            return (T)(Object)blank;
        }

        public static void UnloadUnusedAssets() { }
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, string> values;

        private static string File { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        internal static void Reload() { values = null; }

        private static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, string>();
                    if (System.IO.File.Exists(File))
                        foreach (string line in System.IO.File.ReadAllLines(File))
                        {
                            int tab = line.IndexOf('\t');
                            if (tab > 0) values[line.Substring(0, tab)] = line.Substring(tab + 1);
                        }
                }
                return values;
            }
        }

        public static void SetInt(string key, int value) { Values[key] = value.ToString(); Save(); }

        public static int GetInt(string key)
        {
            string v;
            int i;
            return Values.TryGetValue(key, out v) && int.TryParse(v, out i) ? i : 0;
        }

        public static void SetString(string key, string value) { Values[key] = value.Replace("\n", " "); Save(); }

        public static string GetString(string key)
        {
            string v;
            return Values.TryGetValue(key, out v) ? v : string.Empty;
        }

        public static void Save()
        {
            System.IO.File.WriteAllLines(File, Values.Select(p => p.Key + "\t" + p.Value).ToArray());
        }
    }

    public static class SystemInfo
    {
        // One data folder stands for one device.
        public static string deviceUniqueIdentifier
        {
            get
            {
                return ImmortalSoul.ResmgrNative.Md5(Encoding.UTF8.GetBytes(Path.GetFullPath(Application.persistentDataPath)));
            }
        }

        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
        public static string deviceModel { get { return "Host"; } }
    }

    public static class Screen
    {
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) { return false; }
        public static bool GetKeyUp(KeyCode key) { return false; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }

        public static void LogException(Exception e)
        {
            Console.Error.WriteLine("Exception: " + e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }
    }
}
