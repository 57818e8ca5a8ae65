/*
 * Each test builds fighters with Unit, which gives a fixed enemy character set hit, dodge and crit
 * stats and resets an existing BattleUnit under the recorder with it. The test then calls
 * TakeAttack and MakeAttack by hand and checks hp strings and the recorder's lines. No BattleField
 * runs, so a unit's turn passes only when the test calls its MakeAttack, and dots, stuns and buffs
 * count down in those calls. Skill tests first rebuild the device database and import skills.json,
 * because those skills come from the hot update.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// BattleUnit's rules: fighters on plain objects under a recorder that stands where BattleField
/// receives AddBattleLog and Fanji. Unless a test says otherwise a fighter never dodges, never crits
/// and always hits, hand-made blows come from level 0, and no one counters.
/// </summary>
public class BattleUnitTests : IDisposable
{
    readonly World w = new World(false);
    /// <summary>
    /// The fighters are found under this object, and their log lines and counters land in its two
    /// lists.
    /// </summary>
    readonly Recorder rec = new GameObject("Field").AddComponent<Recorder>();

    public BattleUnitTests()
    {
        // xUnit builds a new instance per test, so every test starts with counters off and seed 7;
        // Dispose puts the shared static back to 10.
        BattleUnit.FanjiChance = 0;
        UnityEngine.Random.InitState(7);
    }

    public void Dispose()
    {
        BattleUnit.FanjiChance = 10;
        w.Dispose();
    }

    public class Recorder : MonoBehaviour
    {
        public readonly List<string> Lines = new List<string>();
        public readonly List<Fanji> Fanjis = new List<Fanji>();
        public string Log { get { return string.Join("\n", Lines); } }
        /// <summary>
        /// Both handlers are private, so they can be reached only by name, as Unity messages reach
        /// them, and not by direct calls.
        /// </summary>
        void AddBattleLog(string line) { Lines.Add(line); }
        void Fanji(Fanji f) { Fanjis.Add(f); }
    }

    BattleUnit Unit(string name, int def = 0, int hp = 1000, int speed = 10, int[] skills = null, string dodge = "-200")
    {
        // Max hp stays 1000 whatever hp is: the drain test's heal adds 200, 20% of 1000, to a unit
        // made with hp 500, and the label reads hp/1000.
        Character c = Character.InitEnemy(11, 1, name, 1, 0, 0, 1000, def, 100, 0, speed);
        c.Hp = hp.ToString();
        c.MinDex = c.MaxDex = "100";
        // Dodge -200, Hit 500 and Crt -500 give the never-dodge, always-hit, never-crit defaults;
        // a dodge of 10000 makes a sure dodge.
        c.Dodge = dodge;
        c.Hit = "500";
        c.Crt = "-500";
        c.ZhudongSkill = skills;
        // Transform.Find gives null for a name that is not under the recorder, and GetComponent
        // then throws, so only names already there (enemy1, enemy2, Player) work.
        BattleUnit u = rec.transform.Find(name).GetComponent<BattleUnit>();
        u.Reset(c);
        return u;
    }

    static Attack Blow(int damage, int hit = 10000, int crt = 0)
    {
        // Hit 10000 is a sure hit and crt 10000 a sure crit; Lv is left at its default, the level
        // 0 of the summary, and Count 1 means a single blow.
        return new Attack { From = "刺客", SkillName = "一刀", Damage = damage, Hit = hit, Crt = crt, Count = 1, Target = 1 };
    }

    /// <summary>The skills as the hot update imports them, into the device database.</summary>
    static void LoadSkills()
    {
        // The bundled database overwrites the device copy before the import, so the skills land in
        // a fresh copy and no earlier import carries over.
        File.Copy(Path.Combine(World.Root, "data/StreamingAssets/Swordman.sqlite"), Path.Combine(Application.persistentDataPath, "Swordman.sqlite"), true);
        World.Import("skills", File.ReadAllText(Path.Combine(World.Root, "data/update/data/skills.json")));
    }

    [Fact]
    public void HitDodgeCritAndDefenceDecideTheDamage()
    {
        BattleUnit t = Unit("enemy1", def: 100);
        // With hit 0 the blow misses: hp stays 1000 and the miss is logged.
        t.TakeAttack(Blow(100, hit: 0));
        Assert.Equal("1000", t.Hp);
        Assert.Contains("一刀没有命中", rec.Log);

        t.TakeAttack(Blow(100));                      // def 100 against level 0 halves the blow
        Assert.Equal("950", t.Hp);
        Attack strong = Blow(100);
        strong.Lv = 10;                                // 100 x (1 - 100 / 300)
        t.TakeAttack(strong);
        Assert.Equal("883", t.Hp);
        // A crit on the halved blow: 50 x 1.5 = 75, taking 883 to 808.
        t.TakeAttack(Blow(100, crt: 10000));           // x1.5
        Assert.Equal("808", t.Hp);
        Assert.Contains("（暴击）", rec.Log);
        Attack flurry = Blow(100, crt: 10000);
        // Three critical blows of 75 take 225, from 808 to 583; the log reports both the combo and
        // the crit count.
        flurry.Count = 3;
        t.TakeAttack(flurry);
        Assert.Equal("583", t.Hp);
        Assert.Contains("连击3次", rec.Log);
        Assert.Contains("（暴击3次）", rec.Log);
        Assert.Equal("583/1000", rec.transform.Find("enemy1/Hp").GetComponent<UILabel>().text);

        // A dodge of 10000 avoids the blow completely.
        BattleUnit nimble = Unit("enemy2", dodge: "10000");
        nimble.TakeAttack(Blow(100));
        Assert.Equal("1000", nimble.Hp);
        Assert.Contains("闪避了刺客的一刀", rec.Log);
    }

    [Fact]
    public void DotsHurtAtTheTargetsTurnsAndAStunCostsTurns()
    {
        BattleUnit t = Unit("enemy1", hp: 100);
        Attack poison = Blow(0);
        // 10 a round for 2 rounds; the blow itself does 0, so hp stays 100 until the target's own
        // turn.
        poison.Dot = Dot.MakeDot(Dot.DotType.Normal, 10, 2, "毒");
        t.TakeAttack(poison);
        Assert.Equal("100", t.Hp);
        Assert.Contains("中了毒，2回合内", rec.Log);
        // MakeAttack is the target's turn: the dot ticks (100 to 90) and the unit still acts.
        Assert.NotNull(t.MakeAttack());
        Assert.Equal("90", t.Hp);
        // Two more turns take only one more 10, 90 to 80, since the dot had only 2 rounds.
        t.MakeAttack();
        t.MakeAttack();
        Assert.Equal("80", t.Hp);

        Attack stun = Blow(0);
        stun.Dot = Dot.MakeDot(Dot.DotType.Xuanyun, 100, 1, "点穴");
        t.TakeAttack(stun);
        // The stun's one round makes this turn return null with the stunned line; the next turn
        // acts again.
        Assert.Null(t.MakeAttack());
        Assert.Contains("处于眩晕中", rec.Log);
        Assert.NotNull(t.MakeAttack());

        // 80 a round against the 80 left: the first tick brings hp to 0, the unit dies and its
        // turn returns null.
        poison.Dot = Dot.MakeDot(Dot.DotType.Normal, 80, 2, "剧毒");
        t.TakeAttack(poison);
        Assert.Null(t.MakeAttack());
        Assert.Equal(BattleUnit.UnitState.Dead, t.State);
        Assert.Contains("倒下了", rec.Log);
    }

    [Fact]
    public void BuffsAndDebuffsHoldForTheirRoundsThenExpire()
    {
        LoadSkills();
        // Slots 2 and 7 are cast in that order by the two MakeAttack calls below.
        BattleUnit me = Unit("Player", skills: new[] { 2, 7, 0, 0, 0 });
        Attack cast = me.MakeAttack();                 // 护剑式: 30% less damage for 3 rounds
        Assert.Equal(Attack.AttackType.SelfMagic, cast.Type);
        // Target 0 marks a cast on the caster, as the heal in the drain test does.
        Assert.Equal(0, cast.Target);
        Assert.Contains("护剑式[-]，效果持续3回合", rec.Log);
        // 30% off a full blow at def 0: 100 becomes 70, from 1000 to 930.
        me.TakeAttack(Blow(100));
        Assert.Equal("930", me.Hp);
        me.MakeAttack();                               // 金钟罩: the next attack does nothing
        me.TakeAttack(Blow(100));
        Assert.Equal("930", me.Hp);
        Assert.Contains("化解了", rec.Log);
        // 护剑式 is still in force, so this blow is again cut to 70: 930 to 860.
        me.MakeAttack();
        me.TakeAttack(Blow(100));
        Assert.Equal("860", me.Hp);
        // This turn ends 护剑式 after its 3 rounds, so the next blow is full: 860 to 760.
        me.MakeAttack();
        Assert.Contains("护剑式[-]的效果消失了", rec.Log);
        me.TakeAttack(Blow(100));
        Assert.Equal("760", me.Hp);

        BattleUnit foe = Unit("enemy1", def: 100);
        Attack weaken = Blow(0);
        weaken.Buffer = new Buffer { ExtDef = -50, Round = 1 };
        foe.TakeAttack(weaken);
        Assert.Contains("受到一刀的影响，持续1回合", rec.Log);
        foe.TakeAttack(Blow(100));                     // def 50: 100 x (1 - 50 / 150)
        Assert.Equal("933", foe.Hp);
        // The foe's turn uses up the one round; def is back to 100, the blow is halved again, 933
        // to 883.
        foe.MakeAttack();
        foe.TakeAttack(Blow(100));
        Assert.Equal("883", foe.Hp);
    }

    [Fact]
    public void AHitFighterStillStandingCountersButNotACounter()
    {
        BattleUnit.FanjiChance = 100;
        BattleUnit player = Unit("Player");
        BattleUnit enemy = Unit("enemy1");
        player.TakeAttack(Blow(10));
        Fanji f = Assert.Single(rec.Fanjis);
        Assert.True(f.Target);                         // BattleField aims the player's counter at the enemies
        // A counter carries SkillID 500.
        Assert.Equal(500, f.Attack.SkillID);
        Assert.InRange(f.Attack.Damage, 54, 66);       // 60% of a plain blow of 90..110
        Assert.Contains("奋起反击", rec.Log);

        // A counter that lands does not trigger another, so the list still holds one.
        enemy.TakeAttack(f.Attack);
        Assert.Single(rec.Fanjis);
        Assert.Equal(1000 - f.Attack.Damage, int.Parse(enemy.Hp));

        enemy.TakeAttack(Blow(10));
        Assert.False(rec.Fanjis[1].Target);
        // A fighter that dies from a blow does not counter: 5000 kills the player and the count
        // stays at 2.
        player.TakeAttack(Blow(5000));
        Assert.Equal(BattleUnit.UnitState.Dead, player.State);
        Assert.Equal(2, rec.Fanjis.Count);
    }

    [Fact]
    public void DrainHealAndLifeCostActOnTheCaster()
    {
        LoadSkills();
        // Slots 32, 16 and 38 are cast in turn: the drain, then the heal, then the attack that
        // costs life.
        BattleUnit me = Unit("Player", hp: 500, skills: new[] { 32, 16, 38, 0, 0 });
        BattleUnit foe = Unit("enemy1");
        Attack drain = me.MakeAttack();
        Assert.Equal(Attack.AttackType.Xixue, drain.Type);
        foe.TakeAttack(drain);
        int dealt = 1000 - int.Parse(foe.Hp);
        // The caster gains a tenth of the damage dealt, by integer division: dealing 95 adds 9,
        // from 500 to 509.
        Assert.Equal(500 + dealt / 10, int.Parse(me.Hp));
        Assert.Contains("吸取了", rec.Log);

        int hp = int.Parse(me.Hp);
        Assert.Equal(0, me.MakeAttack().Target);       // 回春术 heals 20% of max hp
        Assert.Equal(hp + 200, int.Parse(me.Hp));

        hp = int.Parse(me.Hp);
        Attack juming = me.MakeAttack();
        Assert.Equal(Attack.AttackType.Juming, juming.Type);
        // The cost is a tenth of current hp, rounded down: 709 becomes 709 - 70 = 639, and the
        // attack also carries a dot.
        Assert.Equal(hp - hp / 10, int.Parse(me.Hp));
        Assert.NotNull(juming.Dot);
    }

    [Fact]
    public void FasterFightersActMoreOften()
    {
        BattleUnit fast = Unit("Player", speed: 100);
        BattleUnit slow = Unit("enemy1", speed: 20);
        // Both are set up against the same 500; over ten steps speed 100 acts at every one and
        // speed 20 at only two.
        fast.SetupTurn(500);
        slow.SetupTurn(500);
        int f = 0, s = 0;
        for (int step = 1; step <= 10; step++)
        {
            if (fast.IsAttackAble(step)) f++;
            if (slow.IsAttackAble(step)) s++;
        }
        Assert.Equal(10, f);
        Assert.Equal(2, s);
    }
}
