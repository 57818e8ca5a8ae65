/*
 * Each test builds a fresh World, enters the game, fixes the random seed and then drives the
 * battle screen by calling BattleField, the map panel items and server commands directly. It then
 * waits with World.RunUntil for the battle log, the dashboard or a server reply to change. Most
 * checks read the battle log through Log, which joins every line kept since Enter. Wallet and
 * ServerWallet pair the client's coins with a fresh reload from the server, so a reward that was
 * applied locally but never sent shows as a mismatch. Dispose restores the shared counter chance
 * and tears the world down after each test.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using LitJson;
using UnityEngine;
using Xunit;

/// <summary>
/// The main scene's battle as the host plays it: BattleField's fights, its buttons and the map
/// panel, against the server stand-in. The first fight starts 5 s after the scene.
/// </summary>
public class BattleTests : IDisposable
{
    readonly World w = new World();
    BattleField field;

    /// <summary>
    /// xUnit calls this after every test; FanjiChance is static, so a test that raised it to 100
    /// would otherwise leak into later tests of any class, and 10 is the value both test classes
    /// restore.
    /// </summary>
    public void Dispose()
    {
        BattleUnit.FanjiChance = 10;
        w.Dispose();
    }

    /// <summary>In GameMaster, before the first fight; the battle log keeps every line.</summary>
    void Enter(bool strong = false)
    {
        w.EnterGame();
        // Seeding after EnterGame makes the fights that follow repeat from run to run, whatever
        // the entry itself drew.
        UnityEngine.Random.InitState(3);
        field = World.Find("UI Root/BattleField").GetComponent<BattleField>();
        // Raising the history keeps early lines, such as the first enemy found, in Lines, so
        // Log.Contains still sees them after many rounds.
        World.Find("UI Root/BattleField/battlelog").GetComponent<UITextList>().paragraphHistory = 1000;
        if (strong) Swordman.Instance.Soul = "10";     // soul counts ten levels each: every fight is won
    }

    static string Log
    {
        // Lines are joined with newlines, so a Regex pattern using "." cannot match across two log
        // lines.
        get { return string.Join("\n", World.Find("UI Root/BattleField/battlelog").GetComponent<UITextList>().Lines); }
    }

    GameObject Button(string path)
    {
        return field.transform.Find(path).gameObject;
    }

    PveMapItem OpenMap(int stage)
    {
        // The Tick between the map request and the lookup gives the panel clone a step to appear
        // before the stage item is searched for.
        field.CallChangeMap();
        w.Tick();
        return World.Find("UI Root/MapPanel(Clone)/Grid/Stage" + stage).GetComponent<PveMapItem>();
    }

    static string[] Wallet()
    {
        // The order is coin, power, boss coin; ServerWallet returns the same shape, so
        // Assert.Equal compares the three strings pairwise.
        return new[] { Swordman.Instance.Coin, Swordman.Instance.Power, Swordman.Instance.BossCoin };
    }

    /// <summary>What the server holds, through a w010 reload: coin, power and boss coins.</summary>
    string[] ServerWallet()
    {
        // Clearing Coin marks the reload: the wait (limit 10) can only be met once the server's
        // resource reply fills it again, so the values read afterwards come from the server.
        Swordman.Instance.Coin = null;
        TelsavanSocket.SendMessageSilently(SwordmanCommand.GetResouceInfo());
        w.RunUntil(() => Swordman.Instance.Coin != null, 10);
        return Wallet();
    }

    [Fact]
    public void AWonFightGivesItsRewardsToThePlayerTheDashBoardAndTheServer()
    {
        Enter(true);
        // Slot 1 set to skill 1 is what the 破剑式 line checked below comes from; strong stats make
        // the victory certain within the limit of 20.
        Swordman.Instance.Skills.SetZhuDongSkill(new[] { 1, 0, 0, 0, 0 });
        w.RunUntil(() => Log.Contains("战斗胜利"), 20);
        Assert.Contains("发现敌人 [-][0000FF]", Log);
        Assert.Matches("\\[9933FF\\].+\\[-\\]的\\[CC0000\\]破剑式\\[-\\]对\\[0000FF\\].+造成", Log);
        // The experience is read from the victory line, e.g. 获得历练: [-][ff0000]35 gives "35", and
        // it must equal both the model's Exp and the dashboard label, so the reward reached both.
        string exp = Regex.Match(Log, "获得历练: \\[-\\]\\[ff0000\\](\\d+)").Groups[1].Value;
        Assert.Equal(exp, Swordman.Instance.Exp);
        Assert.Equal(exp, World.Text("UI Root/DashBoard/Exp"));
        Assert.Equal(Swordman.Instance.Coin, World.Text("UI Root/DashBoard/Coin"));
        // Coin is compared to the dashboard as text, then as a number above 2000.
        Assert.True(Swordman.Instance.GetCoin() > 2000);
        Assert.Equal(Swordman.Instance.Power, World.Text("UI Root/DashBoard/Power"));
        // The reload must match the local wallet, showing that the win's coin and power were sent
        // to the server.
        Assert.Equal(Wallet(), ServerWallet());
    }

    [Fact]
    public void ALostFightRestsThirtySecondsWithTheBlessingAndCountersGoThroughTheField()
    {
        Enter();
        // At 100 every hit the player survives counters, so the counter line against 光明左使 is sure
        // to appear before the loss.
        BattleUnit.FanjiChance = 100;
        Swordman.Instance.AddNextBattle(1015);          // the last boss, far above a new character
        w.RunUntil(() => Log.Contains("战斗失败"), 30);
        Assert.Contains("玩家获得门派武学祝福", Log);
        Assert.Contains("[9933FF]" + Swordman.Instance.ScreemName + "[-]的反击对[0000FF]光明左使[-]造成", Log);
        Assert.Contains("剩30", World.Text("UI Root/BattleField/battle_field/NextFight"));
        // The rest ends 29 to 30 ahead on the server clock, the same 30 the label shows; the range
        // allows for the clock ticking between the defeat and this read.
        Assert.InRange(Swordman.Instance.NextFight - Global.getServerTimestamp(), 29, 30);
    }

    [Fact]
    public void TogglingAutoSaleFlipsTheConfigAndSavingSendsIt()
    {
        Enter();
        // Action takes the tapped button's object; this first tap opens the config panel.
        field.Action(Button("battlelog/border/ActionArea/BattleConfig"));
        Assert.True(Button("Interacter/BattleConfig").activeSelf);
        field.Action(Button("Interacter/BattleConfig/Config/AutoSale_2"));
        // Five flags, one per AutoSale_n box: tapping box 2 sets only index 2 and turns its sprite
        // to checked.
        Assert.Equal(new[] { 0, 0, 1, 0, 0 }, Swordman.Instance.BattleAutoConfig);
        Assert.Equal("checked", World.Find("UI Root/BattleField/Interacter/BattleConfig/Config/AutoSale_2/Sprite").GetComponent<UISprite>().spriteName);
        // This button closes the panel; the reload below shows that it also saved.
        field.Action(Button("Interacter/BattleConfig/AutoSaleConfig"));
        Assert.False(Button("Interacter/BattleConfig").activeSelf);

        // Zeroing the local copy and reloading player info means index 2 can only come back as 1
        // from the server's stored config.
        Swordman.Instance.BattleAutoConfig = new int[5];
        TelsavanSocket.SendMessageSilently(SwordmanCommand.GetPlayerInfo());
        w.RunUntil(() => Swordman.Instance.BattleAutoConfig[2] == 1, 10);
    }

    [Fact]
    public void TheBossChallengedFromTheMapIsBeatenAndTheStoryMovesOn()
    {
        Enter(true);
        // Challenging spends the character's one boss coin (the sweep test shows it starts at 1),
        // leaving 0.
        OpenMap(1).ChallengeBoss();
        Assert.Equal("0", Swordman.Instance.BossCoin);
        w.RunUntil(() => World.Find("UI Root/MapPanel(Clone)") == null, 2);
        // The toast is read after the panel has closed, so it is shown outside the panel.
        Assert.Equal("下一场战斗将挑战首领：竹林恶霸", World.Toast());    // outlives the panel
        OpenMap(1).ChallengeBoss();                    // no coin left: refused, nothing queued
        Assert.Equal(TextResource.Instance.Text("battle.noBossCoin"), World.Toast());

        // The queued boss fight is won with strong stats and opens the story scene; the limit of
        // 30 covers the wait for that fight.
        w.RunUntil(() => World.Find("UI Root/StoryMode(Clone)") != null, 30);
        Assert.Contains("发现敌人 [-][0000FF]竹林恶霸", Log);
        Assert.Contains(TextResource.Instance.Text("battle.pve.autonextlevel"), Log);
        // Beating stage 1's boss moves the step to 2 and the map to chapter 2, whose title the
        // story scene shows.
        Assert.Equal("2", Swordman.Instance.Step);
        Assert.Equal(2, Swordman.Instance.MapID);
        Assert.Equal("第二章 青石古道", World.Text("UI Root/StoryMode(Clone)/Title"));
    }

    [Fact]
    public void TheMapListsTheReachedChaptersAndSetMapSwitchesTheMap()
    {
        Enter(true);
        PveMapItem second = OpenMap(2);
        MapPanel panel = World.Find("UI Root/MapPanel(Clone)").GetComponent<MapPanel>();
        // The grid is looked up on every call, so names() reads whichever panel is open at that
        // moment, including the one reopened further down.
        Func<string[]> names = () => World.Find("UI Root/MapPanel(Clone)/Grid").GetComponent<UIGrid>().GetChildList().Select(t => t.name).ToArray();
        Assert.Equal(new[] { "Stage1", "Stage2", "Stage3", "Stage4", "Stage5" }, names());
        Assert.Equal("青石古道", World.Text("UI Root/MapPanel(Clone)/Grid/Stage2/name"));
        panel.NextGroup();                             // chapter 2 is not reached at step 1
        Assert.Equal("第1章", World.Text("UI Root/MapPanel(Clone)/Title"));

        // SetMap changes MapID at once and closes the panel; the toast names the new stage.
        second.SetMap();
        Assert.Equal(2, Swordman.Instance.MapID);
        w.RunUntil(() => World.Find("UI Root/MapPanel(Clone)") == null, 2);
        Assert.Equal("关卡切换为：青石古道", World.Toast());
        w.RunUntil(() => Log.Contains("战斗胜利"), 20);
        // After the switch only stage 2's enemies, 剑客 or 强盗, may be met.
        Assert.Matches("发现敌人 \\[-\\]\\[0000FF\\](剑客|强盗)", Log);
        // Zeroing MapID and reloading shows that the server stored map 2.
        Swordman.Instance.MapID = 0;
        TelsavanSocket.SendMessageSilently(SwordmanCommand.GetPlayerInfo());
        w.RunUntil(() => Swordman.Instance.MapID == 2, 10);
        Assert.Equal("1", Swordman.Instance.Step);      // a stage past the step is no story progress
        // The per-stage battle count starts at 0 here, so one call gives 1.
        Swordman.Instance.AddBattleCount(2);
        Assert.Equal(1, Swordman.Instance.GetBattleCount(2));
        Assert.Null(World.Find("UI Root/StoryMode(Clone)"));

        // At step 6 chapter 2 is reached: NextGroup now moves to it, and its grid starts at
        // Stage6, following chapter 1's Stage1 to Stage5.
        Swordman.Instance.Step = "6";
        OpenMap(1);
        panel = World.Find("UI Root/MapPanel(Clone)").GetComponent<MapPanel>();
        panel.NextGroup();
        Assert.Equal("第2章", World.Text("UI Root/MapPanel(Clone)/Title"));
        Assert.Equal("Stage6", names()[0]);
    }

    [Fact]
    public void SweepIsRefusedBelowVip2AndClearsTheBossAbove()
    {
        Enter();
        Swordman.Instance.Step = "2";                   // stage 1's boss beaten: it can be swept
        PveMapItem first = OpenMap(1);
        // The Sweep button shows only on a stage whose boss is beaten.
        Assert.True(first.transform.Find("Sweep").gameObject.activeSelf);
        first.TrySweep();
        // Below VIP 2 the stage's tips box shows the vip.sweep text and the boss coin stays at 1.
        Assert.Equal(TextResource.Instance.Text("vip.sweep"), World.Text("UI Root/MapPanel(Clone)/Grid/Stage1/SwordmanTips/Text"));
        Assert.Equal("1", Swordman.Instance.BossCoin);

        Swordman.Instance.Vip = "100";                  // paid 100: VIP 2
        first.TrySweep();
        // Sweeping spends the coin like a challenge; VIP 2 gives 100 x (1 + 2 x 5%) = 110
        // experience.
        Assert.Equal("0", Swordman.Instance.BossCoin);
        Assert.Equal("竹林恶霸 扫荡完成", World.Text("UI Root/Sweep(Clone)/Title"));
        Assert.Equal("110", Swordman.Instance.Exp);     // the boss's 100 and 5% per VIP level
        Assert.Equal("110", World.Text("UI Root/DashBoard/Exp"));
        Assert.Equal(Wallet(), ServerWallet());   // the boss coin too
    }

    [Fact]
    public void FastBattleAsksThenShowsAndClaimsTheOfflineReward()
    {
        Enter();
        // The first call only asks; nothing is spent until Confirm is tapped.
        field.TryFastBattle();
        Assert.Equal("花费20宝玉立即获得一次快速探险的收益，是否继续？", World.Text("UI Root/BattleField/SwordmanTips/Text"));
        World.Tap("UI Root/BattleField/SwordmanTips/Confirm");
        // Confirming takes 20 of the starting 200 cash.
        Assert.Equal("180", Swordman.Instance.Cash);
        w.RunUntil(() => World.Find("UI Root/UITips") != null, 10);
        Assert.Equal("离线战斗", World.Text("UI Root/UITips/Title"));
        // 60 fights of stage 1 at 12 experience each make the 720 shown.
        Assert.Contains("战斗60次\n获得历练: 720", World.Text("UI Root/UITips/Content"));
        w.RunUntil(() => Swordman.Instance.GetLevel() == 4, 10);     // 60 fights of stage 1 at 12 exp
        Assert.Equal("Lv.4", World.Text("UI Root/DashBoard/Lv"));
    }

    [Fact]
    public void APvpEnemyIsFoughtAndTheResultUploaded()
    {
        Enter(true);
        TelsavanSocket.SendMessageSilently(SwordmanCommand.GetPvpState(null));
        // The enemies list fills from the reply to the PvP state request sent just before.
        w.RunUntil(() => Swordman.Instance.PvpEnemys.Count > 0, 10);
        // The last listed enemy ranks above the player (a lower number), so a win means a climb.
        PvpState foe = Swordman.Instance.PvpEnemys.Last();
        Assert.True(foe.rank < StringUtils.GetIntValue(Swordman.Instance.PvpRank));
        Swordman.Instance.NextPvpEnemy = foe.ToCharacter();
        // The fight meets the NextPvpEnemy set just before, as the enemy-found line checked below
        // shows; 论剑结束 marks the end of that fight in the log.
        Swordman.Instance.AddNextBattle(-3);
        w.RunUntil(() => Log.Contains("论剑结束"), 30);
        Assert.Contains("发现敌人 [-][0000FF]" + foe.battleUnitName, Log);
        Assert.Equal("4", Swordman.Instance.PvpCoin);
        w.RunUntil(() => Swordman.Instance.PvpRank == foe.rank.ToString(), 10);   // the win takes the enemy's place
    }

    [Fact]
    public void ThePvpTop20IsListedWithRankItems()
    {
        Enter();
        string top = null;
        // top stays null until the callback gets the reply's text, and RunUntil waits for that.
        TelsavanSocket.SendSingleMessage(World.Find("UI Root"), SwordmanCommand.GetPvpTop20(), (r, e) => top = r);
        w.RunUntil(() => top != null, 10);
        // The reply is a JSON array of strings, one per row, and each row becomes a rank item
        // under PvpTop with its 1-based rank.
        string[] rows = JsonMapper.ToObject<string[]>(top);
        GameObject list = World.Find("UI Root").transform.Find("PvpTop").gameObject;
        for (int i = 0; i < rows.Length; i++) PvpRankItem.MakePvpRankItem(rows[i], list, i + 1);
        // Four rows: three other fighters, then the player's own row in 4th place.
        Assert.Equal(4, list.transform.childCount);
        Transform first = list.transform.GetChild(0), mine = list.transform.GetChild(3);
        Assert.Equal("[000000]青城剑客[-]", first.Find("detail/Head/Name").GetComponent<UILabel>().text);
        // The first rank's label gets font size 55.
        Assert.Equal(55, first.Find("detail/Rank").GetComponent<UILabel>().fontSize);
        Assert.Equal("[000000]" + Swordman.Instance.ScreemName + "[-]", mine.Find("detail/Head/Name").GetComponent<UILabel>().text);
        Assert.Equal("Lv. 1", mine.Find("detail/Head/border/Lv").GetComponent<UILabel>().text);
    }

    [Fact]
    public void ChatSendsAndShowsAMessageAndRefusesAnEmptyOne()
    {
        Enter();
        gotye.GotyeAPI api = gotye.GotyeAPI.GetInstance();
        // Waiting until the chat login carries the player's nickname ties the chat user to the
        // character before anything is sent.
        w.RunUntil(() => api.GetLoginUser() != null && api.GetLoginUser().NickName == Swordman.Instance.ScreemName, 10);
        UILabel input = World.Find("UI Root/BattleField/battlelog/chatLog/chatInput/textWidget/text").GetComponent<UILabel>();
        GameObject send = Button("battlelog/chatLog/chatInput/sendButton");
        // With the input empty the send is refused and only the 请输入文字 toast shows.
        field.Action(send);
        Assert.Equal("请输入文字", World.Toast());

        input.text = "各位少侠好";
        field.Action(send);
        // A send clears the input at once; the line shows later in chatLog as the blue name, a
        // colon and the text.
        Assert.Equal(string.Empty, input.text);
        UITextList chat = World.Find("UI Root/BattleField/battlelog/chatLog").GetComponent<UITextList>();
        w.RunUntil(() => chat.Lines.Any(l => l.Contains("[0000FF]" + Swordman.Instance.ScreemName + "[-]:各位少侠好")), 5);
    }
}
