using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The panels the main scene's menu opens on the player's progress: the roads
/// (RoadList), the treasure bowl (TreasureSelect) and the profile (PlayerInfo), driven through their
/// button methods against the server stand-in.
/// </summary>
public class ProfileTests
{
    const string Road = "UI Root/GodRoad", Grid = Road + "/panel/List/View/Grid/";
    const string Bowl = "UI Root/TreasureSelect", Slot = Bowl + "/Treasure/TreasureSelector/TreasureList/Treasure";
    const string Info = "UI Root/PlayerInfo(Clone)";

    [Fact]
    public void RoadListShowsEachRoadsNextStageGivesAnOpenOnesRewardsAndRefusesAClosedOne()
    {
        using (World w = World.AtPanels())
        {
            RoadList list = w.Open<RoadList>("RoadList", Road);
            w.RunUntil(() => World.Find(Grid + "0") != null, 10);
            Assert.Equal(new[] { "7", "8", "0", "1", "2", "3", "4", "5", "6" },
                World.Find(Grid.TrimEnd('/')).transform.Cast<Transform>().Select(t => t.name));
            Assert.Equal("初入江湖", World.Text(Grid + "0/name"));
            Assert.Equal("1000", World.Text(Grid + "0/Item0/Label"));
            Assert.Equal("可领取", World.Text(Grid + "0/Status"));
            Assert.Equal("未完成", World.Text(Grid + "1/Status"));
            Assert.Null(World.Find(Grid + "7/Item0"));
            Assert.Equal("五项基础属性各加50", World.Text(Grid + "7/rewardL"));
            Assert.Equal("未完成", World.Text(Grid + "3/Status"));
            Swordman s = Swordman.Instance;
            int coin = s.GetCoin(), cash = s.GetCash(), power = s.GetPower();

            // closed (VIP1): says why, nothing given, nothing sent
            list.clickRoad(World.Find(Grid + "1"));
            Assert.Equal("条件不足！", World.Toast());
            Assert.Equal(0, s.Roads[1]);
            Assert.Equal(cash, s.GetCash());

            // open: its items given, the finished road's row gone
            list.clickRoad(World.Find(Grid + "0"));
            Assert.Equal("获取奖励成功！", World.Toast());
            Assert.Equal(coin + 1000, s.GetCoin());
            Assert.Equal(cash + 50, s.GetCash());
            Assert.Null(World.Find(Grid + "0"));

            // rule 7 costs 10n coin and n power, shows the next stage and opens road 3 (Roads[3] < Roads[7])
            list.clickRoad(World.Find(Grid + "7"));
            Assert.Equal(coin, s.GetCoin());
            Assert.Equal(power - 100, s.GetPower());
            Assert.Equal("境界提升·2", World.Text(Grid + "7/name"));
            Assert.Equal("五项基础属性各加100", World.Text(Grid + "7/rewardL"));
            Assert.Equal("可领取", World.Text(Grid + "3/Status"));

            // the server agrees (u011's reply carries its road progress, and road 7 is the soul)
            w.RunUntil(() => s.Soul == "1", 10);
            Assert.Equal(new[] { 1, 0, 0, 0, 0, 0, 0, 1, 0 }, s.Roads);
            w.Ask(SwordmanCommand.GetResouceInfo());
            Assert.Equal(coin, s.GetCoin());
            Assert.Equal(cash + 50, s.GetCash());
            Assert.Equal(power - 100, s.GetPower());
        }
    }

    /// <summary>
    /// What a fresh character can't reach in a test, set up on both sides through the protocol: level
    /// 20 (a fight report worth 19000 exp, w003), which opens the bowl, and the ring (treasure 4)
    /// bought in 聚宝阁 (u009, goods 997 for 3000 cash, the cash reported by cultivation, u016); the
    /// client then reloads the player (w001) and the resources (w010).
    /// </summary>
    static void LevelTwentyWithTheRing(World w)
    {
        TelsavanSocket.SendMessageSilently(SwordmanCommand.UploadBattleInfo(1, 19000, 0, 1, 0, null));
        TelsavanSocket.SendMessageSilently(UserCommand.xiulianUpdate(new[] { 0, 0, 3000, 0 }, 1));
        Shop.storeType = 2;
        TelsavanSocket.SendMessageSilently(UserCommand.buyGoods(223, 3000, 997, new Gear(), "三清龙灵戒"));
        TelsavanSocket.SendMessageSilently(SwordmanCommand.GetPlayerInfo());
        w.Ask(SwordmanCommand.GetResouceInfo());
        Assert.Equal(20, Swordman.Instance.GetLevel());
        Assert.Equal("1", Swordman.Instance.treasure["treasureList"][3].ToString());
    }

    static int TreasureValue(string key, int i = -1)
    {
        LitJson.JsonData t = Swordman.Instance.treasure[key];
        return int.Parse((i < 0 ? t : t[i]).ToString());
    }

    [Fact]
    public void TreasureBowlEquipsATreasureTrainsItWithPillsOrPowerAndTheRingGathersPowerByTheHour()
    {
        using (World w = World.AtPanels())
        {
            // a new character's bowl is locked
            TreasureSelect bowl = w.Open<TreasureSelect>("TreasureSelect", Bowl);
            bowl.ChangeTreasure(World.Find(Slot + "1"));
            Assert.Equal("聚宝盆未开启", World.Toast());
            bowl.Close();
            w.RunUntil(() => World.Find(Bowl) == null, 5);

            LevelTwentyWithTheRing(w);
            Swordman s = Swordman.Instance;
            bowl = w.Open<TreasureSelect>("TreasureSelect", Bowl);
            bowl.ChangeTreasure(World.Find(Slot + "1"));
            Assert.Equal("祭出", World.Text(Bowl + "/Treasure/TreasureSelector/TreasureList/up/Label"));
            Assert.Null(World.Find(Bowl + "/Treasure/Action"));
            bowl.shangZhen();
            Assert.Equal("祭出成功！", World.Toast());
            Assert.Equal(1, TreasureValue("treasureId"));
            Assert.Equal("收回", World.Text(Bowl + "/Treasure/TreasureSelector/TreasureList/up/Label"));
            Assert.Equal("5/10", World.Text(Bowl + "/Treasure/Action/medicine/icon/Label"));

            // five pills, then 200 power, each give 200 exp; too little power is refused
            bowl.medicineUp();
            Assert.Equal(5, s.GetJewelleryVolume("31108"));
            Assert.False(World.Find(Bowl + "/Treasure/Action/power").GetComponent<UIButton>().enabled);
            w.RunUntil(() => World.Text(Bowl + "/Treasure/Name/current") == "200", 5);
            int power = s.GetPower();
            bowl.powerUp();
            Assert.Equal(power - 200, s.GetPower());
            w.RunUntil(() => World.Text(Bowl + "/Treasure/Name/current") == "400", 5);
            Assert.Equal(0.4f, World.Find(Bowl + "/Treasure/ProcessBar").GetComponent<UISlider>().value, 3);
            bowl.powerUp();
            Assert.Equal("没有足够的真气。", World.Text(Bowl + "/SwordmanTips/Text"));
            Assert.Equal(400, TreasureValue("treasureExp", 0));

            // the ring: its hourly timer runs; nothing to gather yet
            bowl.ChangeTreasure(World.Find(Slot + "4"));
            bowl.shangZhen();
            Assert.Equal(4, TreasureValue("treasureId"));
            w.RunUntil(() => World.Text(Bowl + "/Treasure/Time/TimeLeft") == "59:57", 5);
            GameObject once = World.Find(Bowl).transform.Find("getPower/1").gameObject, twice = World.Find(Bowl).transform.Find("getPower/2").gameObject;
            bowl.toGetPower(once);
            Assert.Equal("没有真气，无法领取！", World.Toast());
            int fix = Global.TIME_FIX;
            try
            {
                // half a minute before the hour is up the countdown shows under a minute
                Global.TIME_FIX -= 3570;
                bowl.ChangeTreasure(World.Find(Slot + "4"));
                w.RunUntil(() => World.Text(Bowl + "/Treasure/Time/TimeLeft").StartsWith("0:"), 3);
                Global.TIME_FIX = fix;

                // two hours on: 20 power an hour (level 1 ring), doubled for 50 cash
                Global.TIME_FIX -= 2 * 3600;
                bowl.showGetPower();
                Assert.Equal("40", World.Text(Bowl + "/getPower/pCount"));
                Assert.Equal("80", World.Text(Bowl + "/getPower/gGet"));
                power = s.GetPower();
                int cash = s.GetCash();
                bowl.toGetPower(twice);
                Assert.Equal("领取成功！", World.Toast());
                Assert.Equal(power + 80, s.GetPower());
                Assert.Equal(cash - 50, s.GetCash());
                Assert.InRange(Global.getServerTimestamp() - TreasureValue("useTime"), 0, 1);

                // twelve hours on: capped at the ring's 200
                Global.TIME_FIX -= 12 * 3600;
                bowl.ChangeTreasure(World.Find(Slot + "4"));
                Assert.Equal("已达上限", World.Text(Bowl + "/Treasure/Time/TimeLeft"));
                bowl.showGetPower();
                Assert.Equal("200", World.Text(Bowl + "/getPower/pCount"));
            }
            finally
            {
                Global.TIME_FIX = fix;
            }

            // closed, the server's bowl (u012) is the one the panel left
            bowl.Close();
            w.RunUntil(() => World.Find(Bowl) == null, 5);
            w.Ask(UserCommand.getTreasure());
            Assert.Equal(4, TreasureValue("treasureId"));
            Assert.Equal(400, TreasureValue("treasureExp", 0));
        }
    }

    static PlayerInfo OpenProfile(World w)
    {
        World.Menu("PlayerInfo");
        w.RunUntil(() => World.Text(Info + "/info/BaseInfo/Name/Edit") == Swordman.Instance.ScreemName, 5);
        return World.Find(Info).GetComponent<PlayerInfo>();
    }

    static void Press(PlayerInfo info, string button)
    {
        info.Action(World.Find(Info).transform.Find(button).gameObject);
    }

    static void Rename(PlayerInfo info, string name)
    {
        World.Find(Info + "/info/BaseInfo/Name/ChangeName").GetComponent<UIInput>().value = name;
        info.OnChangeNameSubmit();
    }

    [Fact]
    public void ProfileBrowsesVipPagesWithinZeroToFiveAndRenamesForFiftyCashRefusingATakenName()
    {
        using (World w = World.AtPanels())
        {
            PlayerInfo info = OpenProfile(w);
            Swordman s = Swordman.Instance;
            string name = s.ScreemName, vip = Info + "/info/VIP/Info";
            Assert.Equal(TextResource.Instance.Text("vip.detail.0"), World.Text(vip));
            Press(info, "info/VIP/Left");
            Assert.Equal(TextResource.Instance.Text("vip.detail.0"), World.Text(vip));
            for (int i = 0; i < 6; i++) Press(info, "info/VIP/Right");
            Assert.Equal(TextResource.Instance.Text("vip.detail.5"), World.Text(vip));
            Press(info, "info/VIP/Left");
            Assert.Equal(TextResource.Instance.Text("vip.detail.4"), World.Text(vip));

            // the same name asks nothing; a taken one is refused by the server, nothing spent
            Rename(info, name);
            Assert.Null(World.Find(Info + "/SwordmanTips"));
            Rename(info, "青城剑客");
            Assert.Equal("改名需要花费50宝玉，确定修改？", World.Text(Info + "/SwordmanTips/Text"));
            World.Tap(Info + "/SwordmanTips/Confirm");
            w.RunUntil(() => World.Toast() != null, 10);
            Assert.Equal(TextResource.Instance.Text("name.unvailed"), World.Toast());
            Assert.Equal(name, s.ScreemName);
            int cash = s.GetCash();

            // a free name costs 50 cash
            Rename(info, "林清风");
            World.Tap(Info + "/SwordmanTips/Confirm");
            w.RunUntil(() => s.ScreemName == "林清风", 10);
            Assert.Equal(TextResource.Instance.Text("name.changed"), World.Toast());
            Assert.Equal(cash - 50, s.GetCash());

            // below 50 cash the dialog offers the payment screen instead
            s.Cash = "49";
            Rename(info, "林清云");
            Assert.Equal(TextResource.Instance.FormatedText("generic.not.have.enough.cash", "改名", "50"), World.Text(Info + "/SwordmanTips/Text"));
            World.Tap(Info + "/SwordmanTips/Confirm");
            Assert.NotNull(World.Find("UI Root/Payment"));
            Assert.Equal("林清风", s.ScreemName);
        }
    }

    [Fact]
    public void ProfileRedeemsAGiftCodeOnceRefusesAnEmptyOneLocallyAndKeepsTheSoundTogglesInPlayerPrefs()
    {
        using (World w = World.AtPanels())
        {
            PlayerInfo info = OpenProfile(w);
            UILabel code = World.Find(Info).transform.Find("cdKey/Value").GetComponent<UILabel>();
            Press(info, "info/CDKey");
            foreach (string empty in new[] { "", "  ", "请输入密钥" })
            {
                code.text = empty;
                Press(info, "cdKey/enter");
                Assert.Equal("请输入正确的密钥。", World.Toast());
                Assert.Null(World.Find(Info + "/SocketMessageBox"));
            }
            code.text = " XINSHOU ";
            Press(info, "cdKey/enter");
            w.RunUntil(() => World.Find(Info + "/UITips") != null, 10);
            Assert.Equal("兑换成功，请通过邮件领取！", World.Text(Info + "/UITips/Content"));
            World.Tap(Info + "/UITips/Confirm");
            w.RunUntil(() => World.Find(Info + "/UITips") == null, 5);
            Press(info, "cdKey/enter");
            w.RunUntil(() => World.Find(Info + "/UITips") != null, 10);
            Assert.Equal("兑换失败，请确认后重新兑换！", World.Text(Info + "/UITips/Content"));

            // unset prefs read as sound on; each toggle is saved at once and mutes the audio centre
            Assert.NotNull(World.Find(Info + "/config/music/check"));
            Press(info, "config/music");
            Press(info, "config/sound");
            Assert.Equal(1, PlayerPrefs.GetInt("system.sound.music"));
            Assert.Equal(1, PlayerPrefs.GetInt("system.sound.effect"));
            Assert.True(AudioCentre.INSTANCE.BGMusicMute);
            Assert.True(AudioCentre.INSTANCE.FXMusicMute);
            Assert.Null(World.Find(Info + "/config/music/check"));
            Press(info, "config/music");
            Assert.Equal(0, PlayerPrefs.GetInt("system.sound.music"));
            Assert.False(AudioCentre.INSTANCE.BGMusicMute);

            // a profile opened later shows what is kept
            info.Exit();
            w.RunUntil(() => World.Find(Info) == null, 5);
            OpenProfile(w);
            Assert.NotNull(World.Find(Info + "/config/music/check"));
            Assert.Null(World.Find(Info + "/config/sound/check"));
        }
    }
}
