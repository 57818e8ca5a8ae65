// The host plays the engine: it sets the two data folders, registers the scene table, loads the
// launcher scene and runs the player loop in real time, reading typed commands that stand for a
// player's taps:
//   tree [path]                                  the live object tree (the screen)
//   tap <path> <Component>.<method> [args]       what a button wired to that method does
//   call <Type>.<member>... [args]               a static path walked by reflection; `it` is the
//                                                last result; a MessageStructure result is sent
//   wait <seconds>     quit
// Usage: Host.exe [persistentDataPath] [streamingAssetsPath]
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;

public static class Program
{
    /// <summary>
    /// Last value given to Show by a tap or call, kept across commands; Convert returns it for an
    /// argument written as it, and Call starts its walk from it when the path begins with it.
    /// </summary>
    static object it;

    static void Main(string[] args)
    {
        Console.OutputEncoding = Encoding.UTF8;
        // Relative defaults are made absolute against the current directory by GetFullPath below;
        // the streaming folder defaults to the first data/StreamingAssets found by FindUp above
        // the executable.
        string persistent = args.Length > 0 ? args[0] : "run/persistent";
        string streaming = args.Length > 1 ? args[1] : FindUp("data/StreamingAssets");
        EngineHost.Configure(Path.GetFullPath(persistent), Path.GetFullPath(streaming));

        RegisterScenes();
        Application.LoadLevel("GameLanucher");

        Queue<string> input = new Queue<string>();
        // Console.ReadLine blocks, so a background thread reads input and queues each line under a
        // lock on the queue; when input ends it queues quit, so a piped command file ends the run,
        // and IsBackground keeps the thread from holding the process open.
        Thread reader = new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) lock (input) input.Enqueue(line);
            lock (input) input.Enqueue("quit");
        });
        reader.IsBackground = true;
        reader.Start();

        // Commands are held back until this time, which wait moves forward, while Tick keeps
        // running, so the game advances in real time during a wait.
        DateTime resume = DateTime.Now;
        while (!EngineHost.QuitRequested)
        {
            EngineHost.Tick();
            // The 15 ms sleep caps the loop at about 66 ticks per second, fewer when a tick itself
            // takes time.
            Thread.Sleep(15);
            if (DateTime.Now < resume) continue;
            string command = null;
            // At most one command is taken per pass, so every command sees the world after at
            // least one Tick following the previous command.
            lock (input) if (input.Count > 0) command = input.Dequeue();
            if (command == null) continue;
            List<string> words = Split(command);
            if (words.Count == 0) continue;
            try
            {
                switch (words[0])
                {
                    case "tree": Tree(words.Count > 1 ? words[1] : null); break;
                    case "tap": Tap(words); break;
                    case "call": Call(words); break;
                    // For example wait 2.5 lets about 2.5 s of ticks pass before the next command;
                    // a missing or non-numeric value throws and is reported by the catch below.
                    case "wait": resume = DateTime.Now.AddSeconds(double.Parse(words[1])); break;
                    case "quit": Application.Quit(); break;
                    default: Console.WriteLine("commands: tree [path] | tap <path> <Component>.<method> [args] | call <Type>.<member>... [args] | wait <s> | quit"); break;
                }
            }
            catch (Exception e)
            {
                // Reflection wraps an exception thrown by the invoked member in
                // TargetInvocationException, so one level is unwrapped to report the game's own
                // exception.
                if (e is TargetInvocationException) e = e.InnerException;
                Console.WriteLine("error: " + e.GetType().Name + ": " + e.Message);
            }
        }
        EngineHost.Tick();
    }

    // The scene table: scene name -> the scripts on its "UI Root" object and children.
    public static void RegisterScenes()
    {
        // Each builder receives the scene's root object; children looked up with transform.Find
        // must exist in the scene data, since a null result fails on .gameObject.
        EngineHost.RegisterScene("GameLanucher", root => root.AddComponent<GameLanucher>());
        EngineHost.RegisterScene("Welcome", root => { root.AddComponent<Welcome>(); root.AddComponent<GameWelcome>(); });
        EngineHost.RegisterScene("RegisterNewPlayer", root => root.AddComponent<RegisterNewPlayer>());
        EngineHost.RegisterScene("GameMaster", root =>
        {
            root.AddComponent<GameMaster>();
            root.transform.Find("BattleField").gameObject.AddComponent<BattleField>();
            root.transform.Find("DashBoard").gameObject.AddComponent<DashBoard>();
        });
        EngineHost.RegisterScene("Xiulian", root => root.AddComponent<Xiulian>());
        EngineHost.RegisterScene("OnlineUpdate", root =>
        {
            root.AddComponent<OnlineUpdate>();
            root.transform.Find("ProcessBar").gameObject.AddComponent<UISlider>();
        });
    }

    static string FindUp(string relative)
    {
        // Walks from the executable's folder up to the file system root and returns the first
        // match, e.g. with the executable in repo/bin/Debug, repo/data/StreamingAssets; with no
        // match the relative path is returned unchanged.
        for (DirectoryInfo d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); d != null; d = d.Parent)
            if (Directory.Exists(Path.Combine(d.FullName, relative))) return Path.Combine(d.FullName, relative);
        return relative;
    }

    /// <summary>
    /// Splits on whitespace outside double quotes and drops the quotes, so tap "UI Root/Panel" X.Y
    /// gives tap, UI Root/Panel and X.Y; an unclosed quote keeps the rest of the line in one word.
    /// </summary>
    static List<string> Split(string line)
    {
        List<string> words = new List<string>();
        StringBuilder word = null;
        bool quoted = false;
        foreach (char c in line)
        {
            // Starting a word at a quote lets "" produce an empty-string argument instead of
            // nothing.
            if (c == '"') { quoted = !quoted; if (word == null) word = new StringBuilder(); continue; }
            if (char.IsWhiteSpace(c) && !quoted) { if (word != null) words.Add(word.ToString()); word = null; continue; }
            if (word == null) word = new StringBuilder();
            word.Append(c);
        }
        if (word != null) words.Add(word.ToString());
        return words;
    }

    // ---- tree ----
    static void Tree(string path)
    {
        // Without a path every root is printed, inactive ones included; with a path
        // GameObject.Find finds only active objects.
        if (path == null) foreach (GameObject root in EngineHost.Roots) Print(root, 0);
        else
        {
            GameObject go = GameObject.Find(path);
            if (go == null) Console.WriteLine("no active object at " + path); else Print(go, 0);
        }
    }

    /// <summary>
    /// Prints one line per object, indented two spaces per depth, with its components and their
    /// short state in brackets, e.g. Title [UILabel "Hello"], then text-list lines marked with a
    /// bar, then all children, active or not.
    /// </summary>
    static void Print(GameObject go, int depth)
    {
        string pad = new string(' ', depth * 2);
        List<string> parts = new List<string>();
        List<string> lines = new List<string>();
        foreach (Component c in go.GetComponents<Component>())
        {
            if (c is Transform) continue;
            string state = State(c, lines);
            parts.Add(state == null ? c.GetType().Name : c.GetType().Name + " " + state);
        }
        Console.WriteLine(pad + go.name + (go.activeSelf ? "" : " (inactive)") + (parts.Count > 0 ? " [" + string.Join(", ", parts) + "]" : ""));
        foreach (string l in lines) Console.WriteLine(pad + "  | " + l);
        foreach (Transform child in go.transform) Print(child.gameObject, depth + 1);
    }

    /// <summary>
    /// Returns a short state for known widget types, or null for the type name alone; the first
    /// matching check wins, so a subclass of one of these shows that type's state, and UITextList
    /// lines go into lines instead.
    /// </summary>
    static string State(Component c, List<string> lines)
    {
        if (c is UILabel) return Quote(((UILabel)c).text);
        if (c is UIInput) return Quote(((UIInput)c).value);
        if (c is UIProgressBar) return ((UIProgressBar)c).value.ToString("0.##");
        if (c is UISprite) return Quote(((UISprite)c).spriteName);
        // Enabled buttons show only their type name; disabled ones read UIButton disabled.
        if (c is UIButton) return ((UIButton)c).isEnabled ? null : "disabled";
        if (c is UITextList) { lines.AddRange(((UITextList)c).Lines); return null; }
        return null;
    }

    /// <summary>
    /// Null reads as an empty quoted string, and newlines are escaped so a label stays on one
    /// printed line.
    /// </summary>
    static string Quote(string s) { return "\"" + (s ?? "").Replace("\n", "\\n") + "\""; }

    // ---- tap ----
    static void Tap(List<string> words)
    {
        // words[1] is the object path, words[2] the Component.method and the rest its arguments;
        // missing words throw out of range and are reported by the main loop.
        GameObject go = GameObject.Find(words[1]);
        if (go == null) throw new Exception("no active object at " + words[1]);
        string[] cm = words[2].Split('.');
        Component target = go.GetComponents<Component>().FirstOrDefault(c => c.GetType().Name == cm[0]);
        if (target == null) throw new Exception(words[1] + " has no " + cm[0]);
        Show(Invoke(target.GetType(), target, cm[1], words.Skip(3).ToList()));
    }

    // ---- call ----
    static void Call(List<string> words)
    {
        // For a type path the longest prefix that names a type wins, always leaving at least one
        // member: in Swordman.Instance.GetLevel, Swordman.Instance is tried as a type, then
        // Swordman, and the walk then reads Instance and calls GetLevel.
        string[] segments = words[1].Split('.');
        object current = null;
        Type type = null;
        int i = 0;
        if (segments[0] == "it") { current = it; type = it == null ? null : it.GetType(); i = 1; }
        else
        {
            for (int n = segments.Length - 1; n > 0 && type == null; n--)
            {
                string name = string.Join(".", segments, 0, n);
                // Each candidate is looked up as written and as a UnityEngine type in every loaded
                // assembly, so PlayerPrefs.GetInt needs no namespace.
                type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name, false) ?? a.GetType("UnityEngine." + name, false)).FirstOrDefault(t => t != null);
                i = n;
            }
            if (type == null) throw new Exception("no type in " + words[1]);
        }
        List<string> args = words.Skip(2).ToList();
        for (; i < segments.Length; i++)
        {
            bool last = i == segments.Length - 1;
            // Only the last member receives the typed arguments; earlier ones are read or called
            // with none, and each result's runtime type picks the next member.
            current = Invoke(type, current, segments[i], last ? args : new List<string>());
            // A null in the middle stops the walk; a null last result is allowed and shows as ok.
            if (current == null && !last) throw new Exception(segments[i] + " is null");
            if (current != null) type = current.GetType();
        }
        Show(current);
        // Show runs first, so it already holds the message; sending numbers that same object with
        // a fresh sn.
        if (current is MessageStructure) TelsavanSocket.SendMessageSilently((MessageStructure)current);
    }

    /// <summary>
    /// NonPublic and Static widen the search to every member declared on the type; FlattenHierarchy
    /// adds inherited public and protected statics, while private members of base classes stay out
    /// of reach.
    /// </summary>
    const BindingFlags Members = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy;

    /// <summary>
    /// With a field or property of that name, no arguments reads it and one argument converts and
    /// writes it, returning the new value and ignoring extra arguments; otherwise the first method
    /// of that name and argument count whose arguments all convert is invoked, static ones without
    /// a target.
    /// </summary>
    static object Invoke(Type type, object target, string member, List<string> args)
    {
        FieldInfo f = type.GetField(member, Members);
        PropertyInfo p = type.GetProperty(member, Members);
        if (f != null || p != null)
        {
            Type valueType = f != null ? f.FieldType : p.PropertyType;
            if (args.Count == 0) return f != null ? f.GetValue(target) : p.GetValue(target, null);
            object value = Convert(args[0], valueType);
            if (f != null) f.SetValue(target, value); else p.SetValue(target, value, null);
            return value;
        }
        foreach (MethodInfo m in type.GetMethods(Members).Where(m => m.Name == member && m.GetParameters().Length == args.Count))
        {
            object[] values;
            // Convert signals a mismatch with FormatException or InvalidCastException, which move
            // on to the next overload; any other conversion error, such as an overflow from
            // ChangeType, ends the command.
            try { values = m.GetParameters().Select((ps, k) => Convert(args[k], ps.ParameterType)).ToArray(); }
            catch (FormatException) { continue; }
            catch (InvalidCastException) { continue; }
            return m.Invoke(m.IsStatic ? null : target, values);
        }
        throw new Exception("no member " + type.Name + "." + member + " taking " + args.Count + " argument(s)");
    }

    // Numbers, strings, object paths or `it`, converted to the parameter's type.
    static object Convert(string arg, Type to)
    {
        // The words it and null are checked before the type, so a string parameter never receives
        // those two words as text.
        if (arg == "it") return it;
        if (arg == "null") return null;
        if (to == typeof(string)) return arg;
        if (to == typeof(GameObject) || to == typeof(Transform))
        {
            // Splitting only at the first slash keeps the deeper path whole: UI Root/DashBoard/Lv
            // names root UI Root and child path DashBoard/Lv for transform.Find.
            string[] parts = arg.Split(new[] { '/' }, 2);
            // Roots include inactive objects, unlike GameObject.Find used by tap.
            GameObject root = EngineHost.Roots.FirstOrDefault(r => r.name == parts[0]);
            if (root == null) throw new FormatException("no root object " + parts[0]);
            Transform t = parts.Length > 1 ? root.transform.Find(parts[1]) : root.transform;
            return to == typeof(Transform) ? (object)t : t.gameObject;
        }
        if (to.IsEnum) return Enum.Parse(to, arg);
        // The invariant culture makes 1.5 parse with a dot whatever the machine's locale.
        if (to.IsPrimitive || to == typeof(decimal)) return System.Convert.ChangeType(arg, to, System.Globalization.CultureInfo.InvariantCulture);
        throw new InvalidCastException("can't make a " + to.Name + " from " + arg);
    }

    static void Show(object result)
    {
        // Stored before printing, even when null, so a null result clears the previous it.
        it = result;
        if (result == null) { Console.WriteLine("ok"); return; }
        // Strings are matched here before the IEnumerable case, so they print whole instead of one
        // character per line.
        if (result is string || result.GetType().IsPrimitive || result is UnityEngine.Object || result is Enum) { Console.WriteLine(result); return; }
        if (result is LitJson.JsonData) { Console.WriteLine(((LitJson.JsonData)result).ToJson()); return; }
        if (result is IEnumerable)
        {
            int n = 0;
            foreach (object item in (IEnumerable)result) { Console.WriteLine("[" + n + "] " + Describe(item)); n++; }
            Console.WriteLine(n + " item(s)");
            return;
        }
        Console.WriteLine(Describe(result));
    }

    static string Describe(object o)
    {
        if (o == null) return "null";
        Type t = o.GetType();
        // The name check matches the generic KeyValuePair type, whose ToString prints [key,
        // value].
        if (o is string || t.IsPrimitive || o is Enum || t.Name.StartsWith("KeyValuePair")) return o.ToString();
        // Only public instance fields and non-indexed properties are listed; a getter that throws
        // is caught by Read and shown as ?.
        IEnumerable<string> fields = t.GetFields(BindingFlags.Public | BindingFlags.Instance).Select(f => f.Name + "=" + Short(f.GetValue(o)))
            .Concat(t.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.GetIndexParameters().Length == 0).Select(p => p.Name + "=" + Short(Read(p, o))));
        return t.Name + " {" + string.Join(", ", fields) + "}";
    }

    static object Read(PropertyInfo p, object o)
    {
        try { return p.GetValue(o, null); }
        catch (Exception e) { return e; }
    }

    static string Short(object v)
    {
        if (v == null) return "null";
        if (v is Exception) return "?";
        // Non-string collections print one level deep as [a,b,c], with null items written null.
        if (v is string || !(v is IEnumerable)) return v.ToString();
        return "[" + string.Join(",", ((IEnumerable)v).Cast<object>().Select(x => x == null ? "null" : x.ToString())) + "]";
    }
}
