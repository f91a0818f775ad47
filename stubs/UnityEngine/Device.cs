// Stand-in for UnityEngine (Unity's engine, not rebuilt here): the device. Input as the host sets it (one
// finger with phases, the mouse, keys; no axes), Screen (a phone), Application (an Android player), LayerMask
// (the scene's layer table), Handheld and the Android Java bridge (startActivity prints the intent).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Console = System.Console;

namespace UnityEngine
{
    /// <summary>
    /// The host pushes input through SetTouch, SetMouse and PressKey, and EndFrame clears the
    /// one-frame state after each frame; the other classes return fixed device values or print what
    /// the native call would have done.
    /// </summary>
    public struct Touch
    {
        public int fingerId { get; internal set; }
        public Vector2 position { get; internal set; }
        public TouchPhase phase { get; internal set; }
    }

    public static class Input
    {
        static readonly List<Touch> s_touches = new List<Touch>();
        static readonly HashSet<KeyCode> s_keysDown = new HashSet<KeyCode>();
        static bool s_mouse, s_mouseDown, s_mouseUp;

        public static int touchCount => s_touches.Count;
        public static Touch GetTouch(int index) => s_touches[index];
        public static Vector3 mousePosition { get; private set; }
        /// <summary>
        /// Only button 0 is tracked here; Unity also reports the right and middle buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && s_mouseDown;
        public static bool GetMouseButtonUp(int button) => button == 0 && s_mouseUp;
        public static bool GetKeyDown(KeyCode key) => s_keysDown.Contains(key);
        public static float GetAxisRaw(string axisName) => 0f;

        // Host: one finger (fingerId 0). Down starts it (Began) or moves it (Moved/Stationary); up ends it (Ended).
        public static void SetTouch(bool down, Vector2 position)
        {
            if (down)
            {
                if (s_touches.Count == 0 || s_touches[0].phase == TouchPhase.Ended)
                    s_touches.Clear();
                TouchPhase phase = s_touches.Count == 0 ? TouchPhase.Began
                    : s_touches[0].phase == TouchPhase.Began ? TouchPhase.Began
                    : s_touches[0].position == position ? TouchPhase.Stationary : TouchPhase.Moved;
                s_touches.Clear();
                s_touches.Add(new Touch { fingerId = 0, position = position, phase = phase });
            }
            else if (s_touches.Count > 0)
                s_touches[0] = new Touch { fingerId = 0, position = position, phase = TouchPhase.Ended };
        }

        public static void SetMouse(bool down, Vector3 position)
        {
            mousePosition = position;
            if (down && !s_mouse) s_mouseDown = true;
            if (!down && s_mouse) s_mouseUp = true;
            s_mouse = down;
        }

        public static void PressKey(KeyCode key) => s_keysDown.Add(key);

        // After a frame: Began/Moved become Stationary, Ended is gone; the one-frame flags clear.
        internal static void EndFrame()
        {
            s_touches.RemoveAll(t => t.phase == TouchPhase.Ended);
            for (int i = 0; i < s_touches.Count; i++)
                s_touches[i] = new Touch { fingerId = s_touches[i].fingerId, position = s_touches[i].position, phase = TouchPhase.Stationary };
            s_keysDown.Clear();
            s_mouseDown = s_mouseUp = false;
        }

        internal static void Reset()
        {
            s_touches.Clear();
            s_keysDown.Clear();
            s_mouse = s_mouseDown = s_mouseUp = false;
            mousePosition = Vector3.zero;
        }
    }

    public static class Screen
    {
        public static int width => 1080;
        public static int height => 1920;
        public static float dpi => 420f;
    }

    public static class Application
    {
        public static bool isEditor => false;
        public static bool isMobilePlatform => true;
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static int targetFrameRate { get; set; } = -1;
        public static string persistentDataPath { get; set; } = ".";
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static void OpenURL(string url) => Console.Out.WriteLine("[OpenURL] " + url);

        // A blank (white) 1x1 PNG stands for the screen; a relative name goes into persistentDataPath, as on Android.
        public static void CaptureScreenshot(string filename)
        {
            string path = Path.Combine(persistentDataPath, filename);
            // The file is written at once here, whereas Unity writes it at the end of the current
            // frame.
            File.WriteAllBytes(path, System.Convert.FromBase64String(
                "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR4nGP4DwQACfsD/fteaysAAAAASUVORK5CYII="));
            Console.Out.WriteLine("[Screenshot] " + path);
        }
    }

    [System.Serializable]
    public struct LayerMask
    {
        static readonly Dictionary<int, string> s_names = new Dictionary<int, string>();

        public int value { get; set; }

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int mask) => new LayerMask { value = mask };

        public static int NameToLayer(string layerName) => s_names.FirstOrDefault(p => p.Value == layerName, new KeyValuePair<int, string>(-1, null)).Key;

        // Host: the scene's layer table (Unity's project settings).
        public static void Define(int layer, string name) => s_names[layer] = name;

        internal static void Reset() => s_names.Clear();
    }

    public static class Handheld
    {
        /// <summary>
        /// These do nothing here; on a device Unity shows or hides the system activity spinner.
        /// </summary>
        public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style) { }
        public static void StartActivityIndicator() { }
        public static void StopActivityIndicator() { }
    }

    // The Java side as the share code uses it: Intent constants, Uri.parse, an intent's action, type and
    // extras, Intent.createChooser, and the activity's startActivity, which prints the intent it receives.
    public class AndroidJavaObject
    {
        readonly string m_class;
        readonly Dictionary<string, object> m_values = new Dictionary<string, object>();

        public AndroidJavaObject(string className, params object[] args)
        {
            m_class = className;
            if (args.Length > 0) m_values["value"] = args[0];
        }

        public void Call(string methodName, params object[] args)
        {
            if (methodName == "startActivity") Console.Out.WriteLine("[Share] startActivity " + args[0]);
        }

        public T Call<T>(string methodName, params object[] args)
        {
            if (methodName == "setAction") m_values["action"] = args[0];
            else if (methodName == "setType") m_values["type"] = args[0];
            else if (methodName == "putExtra") m_values[(string)args[0]] = args[1];
            // Any method is answered with this object; only setAction, setType and putExtra record
            // anything, and no Java code runs.
            return (T)(object)this;
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            if (methodName == "createChooser")
            {
                var chooser = new AndroidJavaObject("android.content.Intent");
                chooser.m_values["action"] = "android.intent.action.CHOOSER";
                chooser.m_values["android.intent.extra.INTENT"] = args[0];
                chooser.m_values["android.intent.extra.TITLE"] = args[1];
                return (T)(object)chooser;
            }
            // Other static calls return a new object of this class holding the first argument, not
            // a Java method's result.
            return (T)(object)new AndroidJavaObject(m_class, args);
        }

        public T GetStatic<T>(string fieldName)
        {
            if (typeof(T) == typeof(string))
                return (T)(object)(fieldName.StartsWith("ACTION_") ? "android.intent.action." + fieldName.Substring(7)
                    : fieldName.StartsWith("EXTRA_") ? "android.intent.extra." + fieldName.Substring(6) : fieldName);
            return (T)(object)new AndroidJavaObject(m_class + "." + fieldName);
        }

        public override string ToString() =>
            m_values.Count == 1 && m_values.ContainsKey("value") ? "" + m_values["value"]
            : m_class + " {" + string.Join(", ", m_values.Select(p => p.Key + "=" + (p.Value is string s ? "\"" + s + "\"" : p.Value))) + "}";
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
