using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ImmortalSoul;
using Mono.Data.Sqlite;
using UnityEngine;
using Xunit;

// The engine stand-in and the game's statics are shared, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The game as the host runs it: fresh device and streaming folders (the start database with its
/// addresses pointed at this test's server), the host's scene table, and the server stand-in as a
/// process on free ports.
/// </summary>
public sealed class World : IDisposable
{
    public readonly string Dir = Path.Combine(Path.GetTempPath(), "swordman-test-" + Guid.NewGuid().ToString("N"));
    readonly int Port = FreePort(), HttpPort = FreePort();
    Process server;

    public World(bool startServer = true, params string[] serverArgs)
    {
        EngineHost.Reset();
        SocketManager.GetInstance().close();
        DBManager.closeConnection();
        Global.LAST_SERVER = 0;
        UserInfo.uid = null;
        string streaming = Path.Combine(Dir, "streaming");
        Directory.CreateDirectory(streaming);
        string db = Path.Combine(streaming, "Swordman.sqlite");
        File.Copy(Path.Combine(Root, "data/StreamingAssets/Swordman.sqlite"), db);
        using (SqliteConnection c = new SqliteConnection("Data Source=" + db))
        {
            c.Open();
            SetConfig(c, "default_port", Port.ToString());
            SetConfig(c, "update_server_address", "http://127.0.0.1:" + HttpPort + "/update");
            SetConfig(c, "online_update_address", "http://127.0.0.1:" + HttpPort + "/update/data/products.json");
        }
        EngineHost.Configure(Path.Combine(Dir, "device"), streaming);
        Program.RegisterScenes();
        if (startServer) StartServer(serverArgs);
    }

    static void SetConfig(SqliteConnection c, string key, string value)
    {
        using (SqliteCommand cmd = c.CreateCommand())
        {
            cmd.CommandText = "UPDATE config SET VALUE = @v WHERE KEY = @k";
            cmd.Parameters.Add(new SqliteParameter("@v", value));
            cmd.Parameters.Add(new SqliteParameter("@k", key));
            cmd.ExecuteNonQuery();
        }
    }

    public static string Root
    {
        get
        {
            for (DirectoryInfo d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); d != null; d = d.Parent)
                if (Directory.Exists(Path.Combine(d.FullName, "data/update"))) return d.FullName;
            return Environment.GetEnvironmentVariable("SWORDMAN_ROOT") ?? ".";
        }
    }

    static int FreePort()
    {
        TcpListener l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    void StartServer(params string[] args)
    {
        string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Server.exe");
        ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + exe + "\" --port " + Port + " --http-port " + HttpPort + " --data \"" + Path.Combine(Root, "data/update") + "\" " + string.Join(" ", args))
        {
            UseShellExecute = false,
            RedirectStandardOutput = true
        };
        server = Process.Start(info);
        server.StandardOutput.ReadLine(); // "game server on ..." once both listeners are up
        Process p = server;
        new Thread(() => p.StandardOutput.ReadToEnd()) { IsBackground = true }.Start();
    }

    public void StopServer()
    {
        if (server == null || server.HasExited) return;
        server.Kill();
        server.WaitForExit();
    }

    public void Tick()
    {
        EngineHost.Tick();
        Thread.Sleep(5);
    }

    public void Run(double seconds)
    {
        DateTime end = DateTime.Now.AddSeconds(seconds);
        while (DateTime.Now < end) Tick();
    }

    public void RunUntil(Func<bool> done, double seconds = 30)
    {
        DateTime end = DateTime.Now.AddSeconds(seconds);
        while (!done())
        {
            if (DateTime.Now > end) throw new TimeoutException("condition not reached in " + seconds + " s");
            Tick();
        }
    }

    public static GameObject Find(string path)
    {
        return GameObject.Find(path);
    }

    public static string Text(string path)
    {
        GameObject go = GameObject.Find(path);
        return go == null ? null : go.GetComponent<UILabel>().text;
    }

    /// <summary>The newest toast's text (toasts sit on the UI root).</summary>
    public static string Toast()
    {
        string text = null;
        foreach (Transform t in GameObject.Find("UI Root").transform)
            if (t.name == "TelsavanToast") text = t.GetComponent<UILabel>().text;
        return text;
    }

    public static void Tap(string path)
    {
        GameObject.Find(path).GetComponent<UIButton>().OnClick();
    }

    /// <summary>A tap on the main scene's menu button of that name (GameMaster.Action).</summary>
    public static void Menu(string button)
    {
        Transform root = GameObject.Find("UI Root").transform;
        root.GetComponent<GameMaster>().Action(root.Find("Menu/" + button).gameObject);
    }

    /// <summary>The panel a menu button opens, one frame on, found at its path.</summary>
    public T Open<T>(string button, string path) where T : Component
    {
        Menu(button);
        Tick();
        return GameObject.Find(path).GetComponent<T>();
    }

    /// <summary>Sends one request in a message box and plays on until its reply is handled.</summary>
    public void Ask(MessageStructure m)
    {
        bool done = false;
        TelsavanSocket.SendSingleMessage(GameObject.Find("UI Root"), m, () => done = true);
        RunUntil(() => done, 10);
    }

    /// <summary>A content file (data/name.json) imported as the hot update imports it
    /// (UpdateHandler.FileHandler), into the device database.</summary>
    public static void Import(string name, string json)
    {
        LocalVersion.ResInfo res = new LocalVersion.ResInfo { name = "data/" + name + ".json", group = "data" };
        Directory.CreateDirectory(Path.GetDirectoryName(res.LocalPath));
        File.WriteAllText(res.LocalPath, json);
        UpdateHandler.FileHandler(res, null);
    }

    /// <summary>Launch: first-run copy, s001, hot update, up to the Welcome scene.</summary>
    public void Launch()
    {
        Application.LoadLevel("GameLanucher");
        RunUntil(() => Application.loadedLevelName == "Welcome");
    }

    /// <summary>Launch, a login (the device login unless one is given) and a new character, up to
    /// the first fight of GameMaster.</summary>
    public void EnterGame(Action login = null)
    {
        Launch();
        if (login != null) login();
        else GameObject.Find("UI Root").GetComponent<GameWelcome>().TryLogin1();
        RunUntil(() => Application.loadedLevelName == "RegisterNewPlayer");
        Tick();
        GameObject.Find("UI Root").GetComponent<RegisterNewPlayer>().StartToGame();
        RunUntil(() => Application.loadedLevelName == "GameMaster");
        Tick();
    }

    /// <summary>A new character in GameMaster with the battle stopped, so values change only
    /// through the panels.</summary>
    public static World AtPanels()
    {
        World w = new World();
        w.EnterGame();
        GameObject.Find("UI Root/BattleField").SetActive(false);
        return w;
    }

    public void Dispose()
    {
        EngineHost.Reset();
        SocketManager.GetInstance().close();
        DBManager.closeConnection();
        StopServer();
        try { Directory.Delete(Dir, true); } catch (IOException) { }
    }
}
