using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The cultivation scene as the main scene loads it (ScenceLoading.Loading(obj, "Xiulian")), driven
/// through its buttons against the server stand-in, whose own partner answers a double cultivation.
/// </summary>
public class CultivationTests
{
    static Xiulian Enter(World w)
    {
        w.EnterGame();
        ScenceLoading.Loading(World.Find("UI Root"), "Xiulian");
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
            bool done = false;
            TelsavanSocket.SendSingleMessage(World.Find("UI Root"), SwordmanCommand.GetResouceInfo(), () => done = true);
            w.RunUntil(() => done, 10);
            Assert.Equal(new[] { power + all[0], coin + all[1], cash + all[2] }, new[] { s.GetPower(), s.GetCoin(), s.GetCash() });
        }
    }

    [Fact]
    public void DoubleCultivationMatchesAPartnerTradesMessagesAndSwitchesBackToSingle()
    {
        using (World w = new World())
        {
            Xiulian x = Enter(w);
            x.startDouble();
            Assert.NotNull(World.Find("UI Root/update/load"));
            x.startDouble();
            Assert.Equal("匹配中，请稍后……", World.Toast());

            // the stand-in pairs after three u014 tries, five seconds apart
            w.RunUntil(() => Xiulian.mode == 2, 20);
            Assert.Null(World.Find("UI Root/update/load"));
            Assert.Equal("云游道人", World.Text("UI Root/Main/names/name_matched"));
            Assert.NotNull(World.Find("UI Root/An/double/matched/Task_02(Clone)"));
            w.RunUntil(() => World.Text("UI Root/update/Time/Label") == "00:00:02", 4);

            // a message shows at once; the partner's answer comes with the next update (u017, u016)
            World.Find("UI Root/Main/inputBg/input").GetComponent<UILabel>().text = "道友请了";
            x.sendMsg();
            UITextList log = World.Find("UI Root/Main/msgLog").GetComponent<UITextList>();
            Assert.StartsWith("[9900CC]我[-][000000]:道友请了[-]", log.Lines.Single());
            Assert.Equal("", World.Text("UI Root/Main/inputBg/input"));
            w.RunUntil(() => log.Lines.Count == 2, 35);
            Assert.StartsWith("[0000FF]云游道人[-][000000]:道友所言极是", log.Lines[1]);

            // single asks first, then ends the pairing (u015)
            x.startSingle();
            Assert.Equal("正处于双修状态，确定切换为单修？", World.Text("UI Root/UITips/Content"));
            World.Tap("UI Root/UITips/Confirm");
            Assert.Equal(1, Xiulian.mode);
            Assert.Null(World.Find("UI Root/Main/names"));
            Assert.Null(World.Find("UI Root/An/double/matched/Task_02(Clone)"));
            Assert.NotNull(World.Find("UI Root/An/single"));
        }
    }
}
