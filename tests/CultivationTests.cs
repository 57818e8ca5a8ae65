using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;

/// <summary>
/// The cultivation scene as the main scene's menu loads it, driven through its buttons against the
/// server stand-in; a double cultivation pairs with a second player, another host process.
/// </summary>
public class CultivationTests
{
    static Xiulian Enter(World w)
    {
        w.EnterGame();
        World.Menu("Xiulian");
        w.RunUntil(() => Application.loadedLevelName == "Xiulian", 5);
        w.Tick();
        return World.Find("UI Root").GetComponent<Xiulian>();
    }

    /// <summary>A gain label "[colour]n[-]" as a number.</summary>
    static int Gained(string what)
    {
        string t = World.Text("UI Root/Main/getBg/" + what);
        return int.Parse(t.Substring(8, t.Length - 11));
    }

    [Fact]
    public void SingleCultivationGainsEveryFiveSecondsAndLeavingReportsThemAndReturnsToTheMainScene()
    {
        using (World w = new World())
        {
            Xiulian x = Enter(w);
            Swordman s = Swordman.Instance;
            x.sendMsg();
            Assert.Equal("只有在双修下才能使用。", World.Toast());
            int coin = s.GetCoin(), cash = s.GetCash(), power = s.GetPower(), exp = int.Parse(s.Exp);

            x.startSingle();
            Assert.Equal(1, Xiulian.mode);
            Assert.NotNull(World.Find("UI Root/An/single"));
            Assert.Null(World.Find("UI Root/Main/player"));
            x.startSingle();
            Assert.Equal("已在单修！", World.Toast());
            w.RunUntil(() => World.Text("UI Root/update/Time/Label") == "00:00:07", 10);
            Assert.NotNull(World.Find("UI Root/An/result"));
            int[] all = { Gained("power"), Gained("coin"), Gained("cash"), Gained("exp") };
            Assert.True(all.Sum() > 0);
            Assert.Equal(new[] { power + all[0], coin + all[1], cash + all[2], exp + all[3] },
                new[] { s.GetPower(), s.GetCoin(), s.GetCash(), int.Parse(s.Exp) });

            // leaving asks first, reports the gains (u016) and goes back to GameMaster
            x.exit();
            Assert.Equal("正处于修炼状态，确定退出？", World.Text("UI Root/UITips/Content"));
            World.Tap("UI Root/UITips/Confirm");
            w.RunUntil(() => Application.loadedLevelName == "GameMaster", 5);
            w.Tick();
            World.Find("UI Root/BattleField").SetActive(false);
            w.Ask(SwordmanCommand.GetResouceInfo());
            Assert.Equal(new[] { power + all[0], coin + all[1], cash + all[2] }, new[] { s.GetPower(), s.GetCoin(), s.GetCash() });
        }
    }

    [Fact]
    public void DoubleCultivationPairsTwoPlayersMatchingAtOnceRelaysTheirMessagesAndSwitchesBackToSingle()
    {
        using (World w = new World())
        using (SecondPlayer other = new SecondPlayer(w))
        {
            Xiulian x = Enter(w);
            other.Until(w, "call Application.loadedLevelName", "Welcome");
            other.Send("tap \"UI Root\" GameWelcome.TryLogin1");
            other.Until(w, "call Application.loadedLevelName", "RegisterNewPlayer");
            other.Send("tap \"UI Root/Input_Name/NewName\" UILabel.text Daoyou");
            other.Send("tap \"UI Root\" RegisterNewPlayer.StartToGame");
            other.Until(w, "call Application.loadedLevelName", "GameMaster");
            other.Send("tap \"UI Root\" GameMaster.Action \"UI Root/Menu/Xiulian\"");
            other.Until(w, "call Application.loadedLevelName", "Xiulian");

            // alone, the player stays matching (u014 every five seconds)
            x.startDouble();
            Assert.NotNull(World.Find("UI Root/update/load"));
            x.startDouble();
            Assert.Equal("匹配中，请稍后……", World.Toast());
            w.Run(16);
            Assert.Equal(4, Xiulian.mode);

            // the second player starts matching too: both are paired with each other
            other.Send("tap \"UI Root\" Xiulian.startDouble");
            w.RunUntil(() => Xiulian.mode == 2, 15);
            Assert.Null(World.Find("UI Root/update/load"));
            Assert.Equal("Daoyou", World.Text("UI Root/Main/names/name_matched"));
            Assert.NotNull(World.Find("UI Root/An/double/matched/Task_01(Clone)"));     // the partner's school
            string me = Swordman.Instance.ScreemName;
            other.Until(w, "tree \"UI Root/Main/names/name_matched\"", "\"" + me + "\"");

            // a message shows at once and reaches the partner with its next update (u017, u016)
            World.Find("UI Root/Main/inputBg/input").GetComponent<UILabel>().text = "道友请了";
            x.sendMsg();
            UITextList log = World.Find("UI Root/Main/msgLog").GetComponent<UITextList>();
            Assert.StartsWith("[9900CC]我[-][000000]:道友请了[-]", log.Lines.Single());
            Assert.Equal("", World.Text("UI Root/Main/inputBg/input"));
            other.Send("tap \"UI Root/Main/inputBg/input\" UILabel.text hello");
            other.Send("tap \"UI Root\" Xiulian.sendMsg");
            w.RunUntil(() => log.Lines.Count == 2, 40);
            Assert.StartsWith("[0000FF]Daoyou[-][000000]:hello[-]", log.Lines[1]);
            other.Until(w, "tree \"UI Root/Main/msgLog\"", "[0000FF]" + me + "[-][000000]:道友请了[-]", 40);

            // single asks first, then ends the pairing (u015)
            x.startSingle();
            Assert.Equal("正处于双修状态，确定切换为单修？", World.Text("UI Root/UITips/Content"));
            World.Tap("UI Root/UITips/Confirm");
            Assert.Equal(1, Xiulian.mode);
            Assert.Null(World.Find("UI Root/Main/names"));
            Assert.Null(World.Find("UI Root/An/double/matched/Task_01(Clone)"));
            Assert.NotNull(World.Find("UI Root/An/single"));
        }
    }

    /// <summary>
    /// A second player: the host program as another process with its own device folder, against
    /// the same server, fed its commands on stdin.
    /// </summary>
    sealed class SecondPlayer : IDisposable
    {
        readonly Process host;
        readonly StringBuilder output = new StringBuilder();

        public SecondPlayer(World w)
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Host.exe");
            host = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" \"" + Path.Combine(w.Dir, "device2") + "\" \"" + Path.Combine(w.Dir, "streaming") + "\"")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                StandardOutputEncoding = Encoding.UTF8
            });
            host.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            host.ErrorDataReceived += (s, e) => { };
            host.BeginOutputReadLine();
            host.BeginErrorReadLine();
        }

        public void Send(string command)
        {
            host.StandardInput.WriteLine(command);     // the process's stdin writer flushes each write
        }

        /// <summary>Sends the command once a second, running the first player's loop meanwhile,
        /// until the host's answers to it hold the text.</summary>
        public void Until(World w, string command, string text, double seconds = 60)
        {
            int from;
            lock (output) from = output.Length;
            DateTime next = DateTime.MinValue;
            w.RunUntil(() =>
            {
                lock (output) if (output.ToString(from, output.Length - from).Contains(text)) return true;
                if (DateTime.Now >= next)
                {
                    Send(command);
                    next = DateTime.Now.AddSeconds(1);
                }
                return false;
            }, seconds);
        }

        public void Dispose()
        {
            host.StandardInput.Close();
            if (!host.WaitForExit(10000)) host.Kill();
        }
    }
}
