// Stands in for Unity's runtime services: Application (levels through Engine's scene registry),
// Time (the real clock), Debug (the console), PlayerPrefs (a file), Resources (Engine's registry),
// TextAsset and WWW (files under $WWW_ROOT: http://<host>/<path> is <WWW_ROOT>/<host>/<path>).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Application
    {
        internal static int loadedLevel = -1;
        public static string loadedLevelName { get; internal set; } = "";
        public static int targetFrameRate { get; set; }
        // Unity's place on Linux, ~/.config/unity3d/<product>.
        public static string persistentDataPath
        {
            get { return Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d", "TeltaLor")).FullName; }
        }
        // The level is loaded at the end of the frame.
        public static void LoadLevel(int index) { Engine.pendingLevel = index; }
        public static AsyncOperation LoadLevelAsync(int index) { Engine.pendingLevel = index; return new AsyncOperation(); }
        // There is no browser: the address is printed.
        public static void OpenURL(string url) { Console.WriteLine("OpenURL " + url); }
        public static void Quit() { Engine.Quit(); }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        internal static float time;
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message ?? "Null"); }
        public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + (message ?? "Null")); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + (message ?? "Null")); }
    }

    // Kept in <persistentDataPath>/prefs, one "key=value" a line.
    public static class PlayerPrefs
    {
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "prefs"); } }
        static Dictionary<string, string> Read()
        {
            var d = new Dictionary<string, string>();
            if (File.Exists(FilePath))
                foreach (string l in File.ReadAllLines(FilePath))
                    if (l.IndexOf('=') > 0) d[l.Substring(0, l.IndexOf('='))] = l.Substring(l.IndexOf('=') + 1);
            return d;
        }
        public static bool HasKey(string key) { return Read().ContainsKey(key); }
        public static int GetInt(string key) { string v; int n; return Read().TryGetValue(key, out v) && int.TryParse(v, out n) ? n : 0; }
        public static void SetInt(string key, int value)
        {
            Dictionary<string, string> d = Read();
            d[key] = value.ToString();
            File.WriteAllLines(FilePath, d.Select(kv => kv.Key + "=" + kv.Value));
        }
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type systemTypeInstance)
        {
            Object o;
            return Engine.resources.TryGetValue(path, out o) && systemTypeInstance.IsInstanceOfType(o) ? o : null;
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; private set; }
    }

    // Done as soon as it is made: a coroutine that yields it resumes next frame.
    public class WWW
    {
        public WWW(string url)
        {
            try
            {
                var uri = new Uri(url);
                string path = Path.Combine(Environment.GetEnvironmentVariable("WWW_ROOT") ?? "stubs/www", uri.Host, Uri.UnescapeDataString(uri.AbsolutePath).TrimStart('/'));
                if (File.Exists(path)) bytes = File.ReadAllBytes(path);
                else error = "404 Not Found";
            }
            catch (Exception e) { error = e.Message; }
        }
        public byte[] bytes { get; private set; } = new byte[0];
        public string error { get; private set; }
        public string text { get { return new StreamReader(new MemoryStream(bytes)).ReadToEnd(); } }
    }
}
