// The start: loads the main scene and runs Unity's player loop at 60 frames a second on a command script
// (a file, or standard input line by line), printing what the game and the stand-ins do.
//   dotnet run --project host -- [--data DIR] [--seed N] [--lang LANGUAGE] [--unicycle] [SCRIPT]
// Commands: wait S | tap [X Y] | touch X Y S | click NAME | drag NAME DX | key NAME | pause | resume |
//           offline | online | state
// Screen points are pixels from the lower left of a 1080x1920 screen; a bare tap lands at (540, 480), in
// the lower part where the game takes taps (it ignores touches above y = 0.75 * screen width).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Console = System.Console;
using Enum = System.Enum;

public static class Program
{
    static string s_script;

    public static int Main(string[] args)
    {
        Start(args);
        IEnumerable<string> lines = s_script != null ? File.ReadLines(s_script) : ReadStdin();
        foreach (string line in lines)
        {
            Run(line);
            Console.Out.Flush();
        }
        return 0;
    }

    static IEnumerable<string> ReadStdin()
    {
        string line;
        while ((line = Console.In.ReadLine()) != null) yield return line;
    }

    public static void Start(string[] args)
    {
        string data = null;
        int seed = 0;
        SystemLanguage lang = SystemLanguage.English;
        bool unicycle = false;
        s_script = null;
        for (int i = 0; i < args.Length; i++)
        {
            switch (args[i])
            {
                case "--data": data = args[++i]; break;
                case "--seed": seed = int.Parse(args[++i]); break;
                case "--lang": lang = Enum.Parse<SystemLanguage>(args[++i], true); break;
                case "--unicycle": unicycle = true; break;
                default: s_script = args[i]; break;
            }
        }
        // Without --data every run starts as a fresh install.
        data = data ?? Directory.CreateTempSubdirectory("game-").FullName;
        Directory.CreateDirectory(data);

        PlayerLoop.Reset();
        Random.InitState(seed);
        Application.persistentDataPath = data;
        Application.systemLanguage = lang;
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Scene.Load(unicycle);
    }

    public static void Run(string command)
    {
        string[] w = command.Trim().Split((char[])null, System.StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0 || w[0].StartsWith("#")) return;
        Console.Out.WriteLine("> " + string.Join(" ", w));
        try
        {
            switch (w[0])
            {
                case "wait": Frames(Seconds(Num(w[1]))); break;
                case "tap": Touch(w.Length > 2 ? Point(w[1], w[2]) : new Vector2(Screen.width / 2, Screen.height / 4), 1); break;
                case "touch": Touch(Point(w[1], w[2]), Seconds(Num(w[3]))); break;
                case "click": Click(Element(w[1])); break;
                case "drag": Drag(Element(w[1]), Num(w[2])); break;
                case "key":
                    if (!Enum.TryParse(w[1], true, out KeyCode key)) throw new System.FormatException("no key named " + w[1]);
                    Input.PressKey(key);
                    PlayerLoop.Frame();
                    break;
                case "pause": AppPause(true); break;
                case "resume": AppPause(false); break;
                case "offline": Application.internetReachability = NetworkReachability.NotReachable; break;
                case "online": Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork; break;
                case "state": State(); break;
                default: Console.Out.WriteLine("[host] unknown command: " + w[0]); break;
            }
        }
        catch (TargetInvocationException e)
        {
            Console.Out.WriteLine("[Exception] " + e.InnerException);
        }
        catch (System.FormatException e)
        {
            Console.Out.WriteLine("[host] " + command.Trim() + ": " + e.Message);
        }
        catch (System.IndexOutOfRangeException)
        {
            Console.Out.WriteLine("[host] " + command.Trim() + ": missing argument");
        }
        catch (System.Exception e)
        {
            Console.Out.WriteLine("[Exception] " + e);
        }
    }

    static int Seconds(float s) => (int)System.Math.Round(s * 60f);

    static float Num(string s) => float.Parse(s, System.Globalization.CultureInfo.InvariantCulture);
    static Vector2 Point(string x, string y) => new Vector2(Num(x), Num(y));

    static void Frames(int n)
    {
        for (int i = 0; i < n; i++) PlayerLoop.Frame();
    }

    // A finger (and the mouse button) down for the given frames, then lifted for one more frame.
    static void Touch(Vector2 p, int frames)
    {
        for (int i = 0; i < System.Math.Max(1, frames); i++)
        {
            Input.SetTouch(true, p);
            Input.SetMouse(true, p);
            PlayerLoop.Frame();
        }
        Input.SetTouch(false, p);
        Input.SetMouse(false, p);
        PlayerLoop.Frame();
    }

    // The active object of that name; "A/B" is a B below an A.
    static GameObject Element(string path)
    {
        string[] names = path.Split('/');
        foreach (GameObject go in Object.FindObjectsOfType<Transform>().Select(t => t.gameObject))
        {
            if (go.name != names[names.Length - 1]) continue;
            int i = names.Length - 2;
            for (Transform t = go.transform.parent; t != null && i >= 0; t = t.parent)
                if (t.name == names[i]) i--;
            if (i < 0) return go;
        }
        Console.Out.WriteLine("[host] no active object named " + path);
        return null;
    }

    // A DynamicUI widget takes the press directly (its public Press()); anything else goes through the
    // event system.
    static void Click(GameObject go)
    {
        if (go == null) return;
        MethodInfo press = null;
        Component widget = go.GetComponents<Component>().FirstOrDefault(c =>
            (press = c.GetType().GetMethod("Press", BindingFlags.Public | BindingFlags.Instance, null, System.Type.EmptyTypes, null)) != null);
        Vector2 p = ScreenPoint(go);
        Input.SetMouse(true, p);
        if (widget != null) press.Invoke(widget, null);
        else if (!EventSystem.Press(go)) Console.Out.WriteLine("[host] " + go.name + " did not take the press");
        PlayerLoop.Frame();
        Input.SetMouse(false, p);
        PlayerLoop.Frame();
    }

    // Press on the element, move the pointer by DX pixels over ten frames, release and drop.
    static void Drag(GameObject go, float dx)
    {
        if (go == null) return;
        Vector2 p = ScreenPoint(go);
        Input.SetMouse(true, p);
        if (!EventSystem.Press(go)) Console.Out.WriteLine("[host] " + go.name + " did not take the press");
        PlayerLoop.Frame();
        for (int i = 1; i <= 10; i++)
        {
            p = ScreenPoint(go) + new Vector2(dx * i / 10f, 0f);
            Input.SetMouse(true, p);
            EventSystem.Drag(go, p);
            PlayerLoop.Frame();
        }
        Input.SetMouse(false, p);
        EventSystem.Drop(go, p);
        PlayerLoop.Frame();
    }

    // Where an element sits on the screen: the screen's centre, as the UI is laid out around it.
    static Vector2 ScreenPoint(GameObject go) => new Vector2(Screen.width / 2, Screen.height / 2);

    static void AppPause(bool pause)
    {
        PlayerLoop.Broadcast("OnApplicationFocus", !pause);
        PlayerLoop.Broadcast("OnApplicationPause", pause);
        PlayerLoop.Frame();
    }

    // The visible panels with their texts, the counters, and the controller's inspector values.
    static void State()
    {
        foreach (Canvas canvas in Object.FindObjectsOfType<Canvas>())
            foreach (Transform panel in canvas.transform)
                if (panel.gameObject.activeInHierarchy)
                {
                    var texts = panel.GetComponentsInChildren<Text>().Where(t => t.enabled)
                        .Select(t => "\"" + t.text.Replace("\n", "\\n") + "\"" + (t.alpha < 0.01f ? "(faded)" : ""));
                    CanvasGroup group = panel.GetComponent<CanvasGroup>();
                    Console.Out.WriteLine("panel " + panel.name + (group != null && group.alpha < 0.01f ? "(faded)" : "") + ": " + string.Join(" ", texts));
                }
        foreach (TextMesh m in Object.FindObjectsOfType<TextMesh>())
            Console.Out.WriteLine("text3d " + m.name + ": \"" + m.text + "\"");
        if (Game.instance == null) return;
        Game.UserData d = Game.userData;
        Console.Out.WriteLine("coins " + d.coins + ", score " + Game.score + ", level " + d.currentLevel + ", tries " +
            (d.endlessMode ? d.endlessAttemptsCount : d.currentLevelAttempts) + ", mode " + (d.endlessMode ? "endless" : "level") +
            ", best " + d.highscore + ", timeScale " + Time.timeScale);
        Controller c = Game.controller;
        var values = new List<string>();
        foreach (FieldInfo f in JsonUtility.SerializedFields(c.GetType()))
            if (f.FieldType.IsPrimitive || f.FieldType.IsEnum)
                values.Add(f.Name + "=" + System.Convert.ToString(f.GetValue(c), System.Globalization.CultureInfo.InvariantCulture));
        values.Add("active=" + c.active);
        if (c.player) values.Add("player dead=" + c.player.dead + " dropped=" + c.player.dropped);
        Console.Out.WriteLine("controller " + string.Join(", ", values));
    }
}
