/*
 * Bridges Unity to Java methods on the Android activity, which it reaches each time through
 * UnityPlayer.currentActivity. Outgoing calls such as Login, pay and exit return nothing, and
 * results come back later through the one-string handlers such as onLoginSuccess and onPayFail.
 * The static isLogin flag joins the two sides: it is set only by onLoginSuccess and cleared only
 * by onLogout. So pay, charge and Logout work only after a successful login and show a toast
 * instead. Exit paths all end in closeApp, which releases SDK resources before quitting.
 */
using UnityEngine;
using System;
using LitJson;

public class LJSDK : MonoBehaviour {
    /// <summary>
    /// True from an Escape press until that key is released, so holding Escape calls exit only
    /// once.
    /// </summary>
    private static bool isExit = false;
    private static LJSDK _instance = null;
    /// <summary>
    /// Created on first access and reused after that.
    /// </summary>
    public static LJSDK Instance {
        get {
            if (_instance == null)
            {
                _instance = new LJSDK();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Static, so it is shared by every LJSDK object.
    /// </summary>
    private static bool isLogin = false;

    /// <summary>
    /// Not gated by isLogin; the outcome only shows when onLoginSuccess or onLoginFailed runs.
    /// </summary>
    public void Login(String customparams)
    {
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                jo.Call("Login", customparams);
            }
        }
    }

    /// <summary>
    /// Same login gate as pay, but it takes a unit price and count instead of a total.
    /// </summary>
    void charge(string itemName, int unitPrice, int defaultCount, string callBackInfo, string callBackUrl)
    {
        if (isLogin)
        {
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    jo.Call("charge", itemName, unitPrice, defaultCount, callBackInfo, callBackUrl);
                }
            }
        }
        else
        {
            showAndroidToast("please login first");
        }
    }

    /// <summary>
    /// Passes total through unchanged; AndroidPay.BuySomething has already scaled the price by 100.
    /// </summary>
    public void pay(int total, string unitName, int count, string callbackInfo, string callbackUrl)
    {
        if (isLogin)
        {
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    jo.Call("pay", total, unitName, count, callbackInfo, callbackUrl);
                }
            }
        }
        else
        {
            showAndroidToast("please login first");
        }
    }

    /// <summary>
    /// Does not clear isLogin itself; that happens only in onLogout.
    /// </summary>
    public void Logout(String customparams)
    {
        if (isLogin)
        {
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    jo.Call("Logout", customparams);
                }
            }
        }
        else
        {
            showAndroidToast("please login first");
        }
    }

    //作为CP角色信息上报接口之一,游戏进入前上报gameSever(区服ID)和gameServerName（区服名称）
    public void setExtData(string id, string roleId, string roleName, int roleLevel, int zoneId, string zoneName, int balance, int vip, string partyName)
    {
        // Unlike pay, this is not gated by isLogin.
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                jo.Call("setExtData", id, roleId, roleName, roleLevel, zoneId, zoneName, balance, vip, partyName);
            }
        }
    }

    void onLoginSuccess(string msg)
    {
        Debug.Log("onLoginSuccess");

        isLogin = true;
        // The parsed fields are only logged; the raw msg is what goes on to the game server.
        JsonData jd = JsonMapper.ToObject(msg);
        string username = (string)jd["username"];
        string uid = (string)jd["uid"];
        string channelid = (string)jd["channelid"];
        string productcode = (string)jd["productcode"];
        string token = (string)jd["token"];
        string channeluid = (string)jd["channeluid"];
        string customparams = (string)jd["customparams"];
        string channellabel = (string)jd["channellabel"];
        Debug.Log(" username:" + username + " uid:" + uid + " channelid:" + channelid + " productcode:" + productcode + " channeluid:" + channeluid + " customparams:" + customparams + " channellabel:" + channellabel);

        // Forwards the SDK login payload to the server, and OnLoginLJComplete runs once the reply
        // arrives.
        TelsavanSocket.SendSingleMessage(ApplicationInit.uiRoot, SwordmanCommand.UserLoginLJ(msg), OnLoginLJComplete);

    }

    //处理联运登陆后台返回的数据
    public void OnLoginLJComplete()
    {
        // A null uid after the server reply counts as failure, so the tip is shown and the server
        // list is not opened.
        if (UserInfo.isUidNull())
        {
            LoggerHelper.Log("Login LJ Failed");

            UITips tips = new UITips(ApplicationInit.uiRoot);
            tips.show("提示", "登陆失败，请重新登陆！");

            return;
        }

        ApplicationInit.uiRoot.GetComponent<Welcome>().ShowLoginServer();

        LoggerHelper.Log("Login LJ Complete");
    }

    void onLoginFailed(string msg)
    {
        LoggerHelper.Log("onLoginFailed" + msg);

        UITips tips = new UITips(ApplicationInit.uiRoot);
        // closeApp is passed as the dialog callback, so dismissing it quits the game.
        tips.show("提示", "登陆失败，游戏将自动退出！", closeApp);
    }

    void onLogout(string msg)
    {
        Debug.Log("onLogout" + msg);
        // From here on, pay, charge and Logout show the login toast.
        isLogin = false;
    }

    void onChargeSuccess(string msg)
    {
        Debug.Log("onChargeSuccess=" + msg);
    }

    void onChargeFail(string msg)
    {
        Debug.Log("onChargeFail=" + msg);
    }

    void onPaySuccess(string msg)
    {
        LoggerHelper.Log("payonSuccess=" + msg);
        //购买完成
        GameObject plane = GameObject.Find("waitting_plane");
        if (plane != null)
        {
            UnityEngine.Object.Destroy(plane);
        }
        Resources.UnloadUnusedAssets();
        UITips tips = new UITips(ApplicationInit.uiRoot);

        // The SDK message is appended to the success text.
        tips.show("提示", "您购买的商品支付成功，我们会尽快将商品发放到您的账号中！"+msg);
    }

    void onPayFail(string msg)
    {
        LoggerHelper.Log("payonFail=" + msg);
        // Same cleanup as onPaySuccess, but the message is not shown to the player.
        GameObject plane = GameObject.Find("waitting_plane");
        if (plane != null)
        {
            UnityEngine.Object.Destroy(plane);
        }
        Resources.UnloadUnusedAssets();
        UITips tips = new UITips(ApplicationInit.uiRoot);
        tips.show("提示", "支付失败，请重新购买！");
    }

    void afterSuccess(string msg)
    {
        Debug.Log("afterSuccess=" + msg);
        // Reports enterServer, createRole and levelUp in turn, each with the same fixed role
        // arguments.
        Instance.setExtData("enterServer", "13524696", "hero01", 24, 1, "mutu1qu", 88, 2, "wujintianya");
        Instance.setExtData("createRole", "13524696", "hero01", 24, 1, "mutu1qu", 88, 2, "wujintianya");
        Instance.setExtData("levelUp", "13524696", "hero01", 24, 1, "mutu1qu", 88, 2, "wujintianya");
    }

    void afterFailed(string msg)
    {
        Debug.Log("afterFailed=" + msg);
    }

    /// <summary>
    /// Update calls this when Escape is pressed.
    /// </summary>
    public void exit()
    {
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                jo.Call("exit");
            }
        }
    }

    /// <summary>
    /// closeApp calls this just before Application.Quit.
    /// </summary>
    public void releaseResource()
    {
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                jo.Call("releaseResource");
            }
        }
    }

    public void showAndroidToast(string info)
    {
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                jo.Call("showToast", info);
            }
        }
    }

    public string getManifestData(string name)
    {
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                // The Java method name is spelled exactly as the activity defines it.
                String value = jo.Call<String>("getMainifestMetaData", name);
                print("The key is:" + name + " The value is:" + value);
                return value;
            }
        }
    }

    public string getChannelLabel()
    {
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                return jo.Call<String>("getChannelLabel");
            }
        }
    }

    void onNo3rdExiterProvide(string msg)
    {
        LoggerHelper.Log("onExitListeningProvid" + msg);

        UITips tips = new UITips(ApplicationInit.uiRoot);
        // The quit dialog's callback closes the app only after the player dismisses it.
        tips.show("退出", "青山不改，绿水长流，大侠有空再来。", closeApp);
    }

    void onExit(string msg)
    {
        LoggerHelper.Log("onExitListeningExit" + msg);

        // Unlike onNo3rdExiterProvide, this quits at once with no dialog.
        closeApp();
    }

    void Update()
    {
        // Trace: Escape goes down, isExit becomes true and exit runs once; later frames skip it
        // until key-up resets the flag.
        if (!isExit && Input.GetKeyDown(KeyCode.Escape))
        {
            isExit = true;
            Instance.exit();
        }
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            isExit = false;
        }
    }

    void closeApp()
    {
        // SDK resources are released before Application.Quit ends the process.
        Instance.releaseResource();
        Application.Quit();
    }
}
