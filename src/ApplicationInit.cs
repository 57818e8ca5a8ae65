/*
 * Bootstraps the game's persistent services and watches for idle or stalled sessions. Init builds
 * one hidden object that survives scene loads and attaches this component to it, so Start
 * schedules IdleGuard only after Init has run. IdleGuard compares timestamps across repeated calls
 * and reloads the GameLanucher scene when the gap is too large or too small. showExit opens a quit
 * prompt whose callbacks are close and cancel. OnApplicationQuit shuts down the socket thread, the
 * connection and the database in that order.
 */
using System.Security.Cryptography;
using System;
using UnityEngine;
using Object = UnityEngine.Object;
using DateTime = System.DateTime;

public class ApplicationInit : MonoBehaviour
{
    /// <summary>
    /// Non-null once Init has run, so later Init calls skip all setup and only refresh gameuser.
    /// </summary>
    private static GameObject _instance;

    public static GameObject uiRoot;
	public static volatile int usercardInitStatus = 0;

    private float deltaTime = 0.0f;
    private int _lastIdleGuardTime = 0;
    private GameUtils gameUtils = null;
    private static Swordman gameuser;
    private Global _global = new Global();
    private DBManager _dbManager = new DBManager();
    private static bool _quitShow = false;

    /// <summary>
    /// The "UI Root" object is looked up only when uiRoot is still null, then reused on later
    /// calls.
    /// </summary>
    public static void showExit()
    {
        _quitShow = true;
        if (uiRoot == null)
        {
            uiRoot = GameObject.Find ("UI Root");
        }

        new UITips(uiRoot).show("退出", "青山不改，绿水长流，大侠有空常来。", cancel, close);
    }

    public static void Init()
    {
        if (_instance == null)
        {
            SqliteInit.Init();
            gotye.GotyeAPI.GetInstance().Init(ConfigDao.getStringValue("chatAppKey"), Global.PACKAGE_NAME);
            _instance = new GameObject("ApplicationInit");
            // Keeping this object across scene loads lets IdleGuard keep running after it reloads
            // GameLanucher.
            DontDestroyOnLoad(_instance);
            _instance.AddComponent<ApplicationInit>();
            _instance.AddComponent<LJSDK>();
            Application.targetFrameRate = 60;
            GameObject audioPrefab = Instantiate(Resources.Load("Prefab/AudioCenter")) as GameObject;
            DontDestroyOnLoad(audioPrefab);

            SocketManager.GetInstance();
        }


        gameuser = Swordman.Instance;

    }

    // Use this for initialization
    void Start()
    {
        // IdleGuard first runs one second after Start, then every three seconds.
        InvokeRepeating("IdleGuard", 1, 3);
    }

    public static void close()
    {
        Application.Quit();
    }

    static void cancel()
    {
        _quitShow = false;
    }

    void SetupDailyAlert()
    {
		if (UserInfo.getPushState ()) {
			DateTime _noon12 = Convert.ToDateTime("12:00");
			DateTime _noon18 = Convert.ToDateTime("18:00");
			
			int _secondsNoon12 = Convert.ToInt32((DateTime.Now - _noon12).TotalSeconds);
			int _secondsNoon18 = Convert.ToInt32((DateTime.Now - _noon18).TotalSeconds);
		}

    }

    void OnApplicationQuit()
    {
        if (SocketManager.thread != null && SocketManager.thread.IsAlive)
        {
            SocketManager.thread.Abort();
        }
        
        // If connected, "i999" is sent with an empty body before the socket is closed.
        if (SocketManager.GetInstance().isConnect())
        {
            SocketManager.GetInstance().send(String.Empty ,"i999");
            SocketManager.GetInstance().close();
        }

        DBManager.closeConnection();
    }

    public void initUserCard()
    {

    }

    void IdleGuard()
    {
        // The field starts at zero, so any value under 10000 counts as unset and the first call
        // only records the current timestamp.
        if (_lastIdleGuardTime < 10000)
        {
            _lastIdleGuardTime = Global.getTimestamp();
        }
        else
        {
            var currentTime = Global.getTimestamp();
            var currentGap = currentTime - _lastIdleGuardTime;

            // A gap of 301 reloads GameLanucher unless GameLanucher or Welcome is already loaded.
            // A gap of 0 or less always reloads. Every branch stores the new timestamp.
            if (currentGap > 300)
            {
                if (IsInLoadingScene())
                {
                    _lastIdleGuardTime = Global.getTimestamp();
                    return;
                }

                _lastIdleGuardTime = Global.getTimestamp();
                Application.LoadLevel("GameLanucher");
                LoggerHelper.Log("Idel time more than 3oo secs.");
            }
            else if (currentGap < 1)
            {
                _lastIdleGuardTime = Global.getTimestamp();
                Application.LoadLevel("GameLanucher");
                LoggerHelper.Log("Idle check exception, time gap less than 1 sec.");
            }
            else
            {
                _lastIdleGuardTime = Global.getTimestamp();
            }
        }
    }
    /// <summary>
    /// Compares scene names exactly and is case-sensitive.
    /// </summary>
    bool IsInLoadingScene()
    {
        var sceneName = Application.loadedLevelName;
        if (sceneName.Equals("GameLanucher") || sceneName.Equals("Welcome"))
        {
            return true;
        }
        return false;
    }
}
