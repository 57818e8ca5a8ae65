/*
 * Exercises login from the Welcome screen: creating a character on a new device, logging in again
 * on the next launch, channel login through LJSDK, refused and failed logins, the exit dialog and
 * ApplicationInit's idle guard. Welcome launches and tries the device login, ChangeChar taps one
 * arrow of the character picker, and level changes are awaited through
 * Application.loadedLevelName. The idle test reaches the private IdleGuard and its time mark by
 * reflection so it can set the last check time directly.
 */
using System;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class LoginTests
{
    static GameObject Root { get { return World.Find("UI Root"); } }

    static void Welcome(World w)
    {
        w.Launch();
        Root.GetComponent<GameWelcome>().TryLogin1();
    }

    static void ChangeChar(string side)
    {
        Root.GetComponent<RegisterNewPlayer>().ChangeChar(Root.transform.Find("ChoosePlayer/" + side).gameObject);
    }

    [Fact]
    public void ANewDeviceCreatesItsCharacterAndTheNextLaunchGoesStraightIntoTheGameAndClaimsTheTimeAway()
    {
        // With a one-second offline battle time, the three-second sleep below yields at least
        // three battles, as the final check expects.
        using (World w = new World(true, "--offline-battle-secs", "1"))
        {
            Welcome(w);
            w.RunUntil(() => Application.loadedLevelName == "RegisterNewPlayer");
            w.Tick();
            ChangeChar("Right");
            Assert.Equal(GameUtils.GetSchoolName(3), World.Text("UI Root/ChoosePlayer/School/Label"));
            ChangeChar("Left");
            ChangeChar("Left");
            Assert.Equal(GameUtils.GetSchoolName(2), World.Text("UI Root/ChoosePlayer/School/Label"));
            // Clearing the name field first means the non-empty check below shows that
            // RandomPlayerName filled it.
            GameObject.Find("UI Root/Input_Name/NewName").GetComponent<UILabel>().text = "";
            Root.GetComponent<RegisterNewPlayer>().RandomPlayerName();
            string name = World.Text("UI Root/Input_Name/NewName");
            Assert.False(string.IsNullOrEmpty(name));
            Root.GetComponent<RegisterNewPlayer>().StartToGame();
            w.RunUntil(() => Application.loadedLevelName == "GameMaster");
            // The uid is kept to show that the second launch logs into the same character instead
            // of making a new one.
            string uid = Swordman.Instance.Uid;

            // Second launch on the same device, after time away: the stand-in's name and school, no
            // new character, and the reward of the offline battles (w044) shown and claimed (w004).
            w.Launch();
            // Real time has to pass for the offline battles to accumulate before the next login.
            System.Threading.Thread.Sleep(3000);
            Assert.NotEqual(name, Swordman.Instance.ScreemName);
            Root.GetComponent<GameWelcome>().TryLogin1();
            w.RunUntil(() => Application.loadedLevelName != "Welcome");
            Assert.Equal("GameMaster", Application.loadedLevelName);
            Assert.Equal(name, Swordman.Instance.ScreemName);
            Assert.Equal("2", Swordman.Instance.School);
            Assert.Equal(uid, Swordman.Instance.Uid);
            // The experience is read before the reward is claimed, so the later wait checks the
            // old value plus the reward shown in the dialog.
            int exp = int.Parse(Swordman.Instance.Exp);
            w.RunUntil(() => World.Find("UI Root/UITips") != null, 5);
            Assert.Equal("离线战斗", World.Text("UI Root/UITips/Title"));
            // The two groups capture the battle count and the experience gained from the dialog
            // text.
            Match got = Regex.Match(World.Text("UI Root/UITips/Content"), "战斗(\\d+)次\n获得历练: (\\d+)");
            Assert.True(int.Parse(got.Groups[1].Value) >= 3);
            w.RunUntil(() => Swordman.Instance.Exp == (exp + int.Parse(got.Groups[2].Value)).ToString(), 5);
        }
    }

    [Fact]
    public void TheChannelLoginGoesOnToTheServerLogin()
    {
        using (World w = new World())
        {
            w.Launch();
            LJSDK.Instance.Login("player2");
            w.RunUntil(() => Application.loadedLevelName == "RegisterNewPlayer");
            // A set uid shows that the channel login completed its first step before registration
            // opened.
            Assert.False(UserInfo.isUidNull());
        }
    }

    [Fact]
    public void RefusedOrFailedLoginsShowTheirDialogsAndStayOnWelcome()
    {
        // "--refuse-login" makes the login requests fail, so the device and channel logins each
        // show their failure dialog.
        using (World w = new World(true, "--refuse-login"))
        {
            Welcome(w);
            w.RunUntil(() => World.Find("UI Root/UITips") != null);
            Assert.Equal("登陆失败！", World.Text("UI Root/UITips/Content"));
            World.Tap("UI Root/UITips/Confirm");
            w.Tick();

            LJSDK.Instance.Login("player2");
            w.RunUntil(() => World.Find("UI Root/UITips") != null);
            Assert.Equal("登陆失败，请重新登陆！", World.Text("UI Root/UITips/Content"));
            World.Tap("UI Root/UITips/Confirm");
            w.Tick();
            Assert.True(UserInfo.isUidNull());

            // The server login (i002) failing: the server is gone.
            UserInfo.uid = "10001";
            w.StopServer();
            Root.GetComponent<Welcome>().ShowLoginServer();
            w.RunUntil(() => World.Find("UI Root/UITips") != null);
            Assert.Equal("登陆服务器失败，请重新登陆！", World.Text("UI Root/UITips/Content"));
            Assert.Equal("Welcome", Application.loadedLevelName);
        }
    }

    [Fact]
    public void TheExitDialogCancelsOrQuitsClosingTheConnection()
    {
        using (World w = new World())
        {
            w.Launch();
            ApplicationInit.showExit();
            World.Tap("UI Root/UITips/Cancel");
            w.Tick();
            Assert.Null(World.Find("UI Root/UITips"));
            // Cancel only closes the dialog; the Confirm below requests quit and drops the socket
            // connection.
            Assert.False(EngineHost.QuitRequested);

            ApplicationInit.showExit();
            World.Tap("UI Root/UITips/Confirm");
            w.Tick();
            Assert.True(EngineHost.QuitRequested);
            Assert.False(SocketManager.GetInstance().isConnect());
        }
    }

    [Fact]
    public void AnIdleGapOver300SecondsReloadsTheLauncherOutsideTheLauncherAndWelcome()
    {
        using (World w = new World())
        {
            w.Launch();
            ApplicationInit guard = GameObject.Find("ApplicationInit").GetComponent<ApplicationInit>();
            // Stopping the scheduled IdleGuard means only the calls made below can change the
            // level.
            guard.CancelInvoke("IdleGuard");
            FieldInfo mark = typeof(ApplicationInit).GetField("_lastIdleGuardTime", BindingFlags.NonPublic | BindingFlags.Instance);
            Action<int> checkWithMarkAt = time =>
            {
                mark.SetValue(guard, time);
                typeof(ApplicationInit).GetMethod("IdleGuard", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(guard, null);
                w.Tick();
            };
            // A mark 301 seconds back puts the gap just over the 300-second limit.
            Action idleFor301 = () => checkWithMarkAt(Global.getTimestamp() - 301);

            idleFor301();
            // On Welcome the guard leaves the level alone.
            Assert.Equal("Welcome", Application.loadedLevelName);

            Root.GetComponent<GameWelcome>().TryLogin1();
            w.RunUntil(() => Application.loadedLevelName == "RegisterNewPlayer");
            idleFor301();
            // From RegisterNewPlayer the guard reloads GameLanucher.
            Assert.Equal("GameLanucher", Application.loadedLevelName);
            GameObject launcher = Root;
            idleFor301();
            // The launcher is exempt, so the same Root stays, unless it has already moved on to
            // Welcome; either way no second reload happened.
            Assert.True(Root == launcher || Application.loadedLevelName == "Welcome");
            w.RunUntil(() => Application.loadedLevelName == "Welcome");

            // a clock moved back reloads the launcher once, and the mark follows the clock
            checkWithMarkAt(Global.getTimestamp() + 60);
            Assert.Equal("GameLanucher", Application.loadedLevelName);
            Assert.InRange((int)mark.GetValue(guard), Global.getTimestamp() - 1, Global.getTimestamp());
        }
    }
}
