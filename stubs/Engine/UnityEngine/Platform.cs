// Unity stand-in: the player's platform services (Application, SystemInfo, PlayerPrefs, Resources,
// WWW, ScreenCapture) and the Android bridge, which stands in for the device: no Java is called.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum RuntimePlatform { LinuxPlayer, Android, IPhonePlayer }
    public enum SystemLanguage { English, Chinese, Arabic }

    public static class Application
    {
        /// Set by the host.
        public static string identifier = "";
        /// Android when DEVICE_OS names an Android phone.
        public static RuntimePlatform platform
        {
            get { return SystemInfo.operatingSystem.StartsWith("Android") ? RuntimePlatform.Android : RuntimePlatform.LinuxPlayer; }
        }
        public static bool isEditor { get { return false; } }

        /// From LANG: ar is Arabic, zh Chinese, anything else English.
        public static SystemLanguage systemLanguage
        {
            get
            {
                string lang = Environment.GetEnvironmentVariable("LANG") ?? "";
                return lang.StartsWith("ar") ? SystemLanguage.Arabic : lang.StartsWith("zh") ? SystemLanguage.Chinese : SystemLanguage.English;
            }
        }

        public static string persistentDataPath
        {
            get { return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "unity-player", identifier)).FullName; }
        }
    }

    public static class SystemInfo
    {
        /// DEVICE_OS when set, such as "Android OS 10 / API-29", else this machine's own.
        public static string operatingSystem { get { return Environment.GetEnvironmentVariable("DEVICE_OS") ?? RuntimeInformation.OSDescription; } }
    }

    /// In memory for the run; a missing key reads 0 or "".
    public static class PlayerPrefs
    {
        internal static readonly Dictionary<string, object> prefs = new Dictionary<string, object>();
        public static void SetInt(string key, int value) { prefs[key] = value; }
        public static void SetString(string key, string value) { prefs[key] = value; }
        public static int GetInt(string key) { object v; return prefs.TryGetValue(key, out v) && v is int ? (int)v : 0; }
        public static string GetString(string key) { object v; prefs.TryGetValue(key, out v); return v as string ?? ""; }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
        public override string ToString() { return text; }
    }

    /// Files under Resources/ beside the program (.xml a TextAsset, .png a blank Sprite, .wav an
    /// AudioClip) and the prefabs that the host registers. A missing one is null.
    public static class Resources
    {
        internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static readonly string root = Path.Combine(AppContext.BaseDirectory, "Resources");

        /// The host's prefabs stay out of the scene and get no messages.
        public static void AddPrefab(string path, GameObject prefab)
        {
            prefabs[path] = prefab;
            foreach (var g in prefab.Subtree()) PlayerLoop.scene.Remove(g);
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type type)
        {
            GameObject prefab;
            if (prefabs.TryGetValue(path, out prefab)) return type.IsInstanceOfType(prefab) ? prefab : null;
            foreach (var ext in new[] { ".xml", ".png", ".wav" })
            {
                string file = Path.Combine(root, path + ext);
                if (!File.Exists(file)) continue;
                Object o = ext == ".xml" ? new TextAsset { text = File.ReadAllText(file) }
                    : ext == ".png" ? (Object)new Sprite() : new AudioClip();
                o.name = Path.GetFileName(path);
                if (type.IsInstanceOfType(o)) return o;
            }
            return null;
        }

        public static T[] LoadAll<T>(string folder) where T : Object
        {
            var paths = prefabs.Keys.Where(k => Path.GetDirectoryName(k) == folder).ToList();
            string dir = Path.Combine(root, folder);
            if (Directory.Exists(dir))
                paths.AddRange(Directory.GetFiles(dir).Select(f => folder + "/" + Path.GetFileNameWithoutExtension(f)));
            return paths.Distinct().Select(p => Load(p, typeof(T))).OfType<T>().ToArray();
        }

        public static void UnloadAsset(Object assetToUnload) { }
    }

    /// Reads a file:// URL; Dispose has nothing to free.
    public class WWW
    {
        public bool isDone { get { return true; } }
        public Texture2D texture { get; private set; }
        public WWW(string url)
        {
            string file = new Uri(url).LocalPath;
            File.ReadAllBytes(file);
            texture = new Texture2D(Screen.width, Screen.height) { name = Path.GetFileNameWithoutExtension(file) };
        }
        public void Dispose() { }
    }

    public static class ScreenCapture
    {
        /// A blank PNG of the screen's size times superSize, written under persistentDataPath.
        public static void CaptureScreenshot(string filename, int superSize)
        {
            var tex = new Texture2D(Screen.width * superSize, Screen.height * superSize);
            File.WriteAllBytes(Path.Combine(Application.persistentDataPath, filename), tex.EncodeToPNG());
        }
    }

    /// Remembers the calls made on it (setAction, setType, putExtra); startActivity prints what the
    /// device would receive.
    public class AndroidJavaObject
    {
        readonly string className;
        readonly object[] wrapped;
        readonly List<string> calls = new List<string>();

        public AndroidJavaObject(string className, params object[] args) { this.className = className; wrapped = args; }

        public void Call(string methodName, params object[] args)
        {
            if (methodName == "startActivity") Console.WriteLine("device startActivity: " + args[0]);
            else calls.Add(methodName + " " + string.Join(" ", args));
        }

        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            Call(methodName, args);
            return this is ReturnType ? (ReturnType)(object)this : default(ReturnType);
        }

        /// A field reads as its own name.
        public FieldType GetStatic<FieldType>(string fieldName)
        {
            object v = typeof(FieldType) == typeof(string) ? (object)fieldName : new AndroidJavaObject(fieldName);
            return v is FieldType ? (FieldType)v : default(FieldType);
        }

        /// createChooser, parse, decodeByteArray and the like return an object that wraps their
        /// arguments; Base64.decode and MediaStore's insertImage answer as the device would.
        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            object v;
            if (className == "android.util.Base64" && methodName == "decode") v = Convert.FromBase64String((string)args[0]);
            else if (className == "android.provider.MediaStore$Images$Media" && methodName == "insertImage") v = InsertImage((AndroidJavaObject)args[1]);
            else v = new AndroidJavaObject(methodName, args);
            return v is ReturnType ? (ReturnType)v : default(ReturnType);
        }

        /// Keeps the bitmap's bytes (decodeByteArray's first argument) in a gallery folder under
        /// persistentDataPath and returns a content:// URI for it.
        static string InsertImage(AndroidJavaObject bitmap)
        {
            string gallery = Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "gallery")).FullName;
            int id = Directory.GetFiles(gallery).Length + 1;
            File.WriteAllBytes(Path.Combine(gallery, id + ".png"), (byte[])bitmap.wrapped[0]);
            return "content://media/external/images/media/" + id;
        }

        public override string ToString()
        {
            if (calls.Count == 0) return className + "(" + string.Join(", ", wrapped) + ")";
            return className + "[" + string.Join("; ", calls) + "]";
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
