/*
 * Holds one fighter's stats, mostly as numeric strings that are read and written through
 * StringUtils, and builds them up in stages. InitBasePower derives the base attributes from
 * school, level, soul and root plus account-wide extras. WearGear adds equipment, and
 * UsePassiveSkills turns passive skills into bonuses collected in the ext fields and then folds
 * those into the base values. AttachPet, AttachJinMai and EnchanceBySuit add further bonuses. Most
 * stages end with CalcDexAndHp, which rebuilds the damage range and HP from attack, stamina, level
 * and the ext totals. Gear must be worn before passive skills run, because the armor and weapon
 * bonuses walk the gears list.
 */
using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// 角色类，提供连接界面完成服务的程序接口
/// </summary>
public class Character
{

    /// <summary>
    /// 人物档次定义
    /// </summary>
    public enum Schools
    {
        /// <summary>
        /// These values are compared against the int school field. InitBasePower has growth tables
        /// only for Power, Banlance and Speed.
        /// </summary>
        Power = 1, Banlance = 2, Speed = 3, Enemy = 11
    }
    /// <summary>
    /// Running total returned by GetBattlePower. InitBasePower adds its base point and each worn
    /// gear adds its own power. Nothing in this class resets it, so repeating either call counts
    /// that amount again.
    /// </summary>
    int BattlePower = 0;

    #region 基础数据
    private int pvpRank;
    private int elo;
    private int uid;
    private int avatorID;
    private string name;
    /// <summary>
    /// Stats are kept as strings. All arithmetic converts them with StringUtils.GetIntValue or
    /// IncreaseIntValue and writes the result back as a string.
    /// </summary>
    private string hp;
    private string maxhp;
    private string lv;
    private string exp;

    private string speed;
    private string skill;
    private string atk;
    private string def;

    private string stamina;
    private string root;
    private string soul;

    private string minDex;
    private string maxDex;


    /// <summary>
    /// Matched against Schools values cast to int, in InitBasePower and anywhere else the school is
    /// checked.
    /// </summary>
    private int school;


    private string crt;
    private string dodge;
    private string hit;
    private string pvp;


    #endregion
    //保存角色的装备栏
    private List<Gear> gears = new List<Gear>();
    #region 角色积分附加数值 int
    /// <summary>
    /// Bonuses wait here before they are applied. extHp, extMinDex and extMaxDex are read directly
    /// by CalcDexAndHp on every recalculation. The others reach the base stats only when
    /// UsePassiveSkills folds them in at the end of its loop.
    /// </summary>
    string extMinDex;
    string extMaxDex;
    string extHp;
    string extSpeed;
    string extSkill;
    string extAtk;
    string extDef;
    string extStamina;
    string extCrt;
    string extDodge;
    string extHit;
    string extPvp;

    #endregion
    #region Pair
    /// <summary>
    /// Refilled from the Swordman skill list each time UsePassiveSkills starts.
    /// </summary>
    private int[] zhudongSkill;

    #endregion
    #region 构造函数
    /// <summary>
    /// Leaves every stat unset. Callers fill the stats through the properties, or use InitEnemy,
    /// before any calculation.
    /// </summary>
    public Character()
    {

    }

    #endregion
    #region 被动技能特效

    /// <summary>
    /// 根据人物性格，等级，悟性算出基础战斗力
    /// </summary>
    public  void InitBasePower()
    {
        float[] grow = null;
        float[] soulGrow = null;
        switch (this.school)
        {
            case (int)Schools.Power:
                grow = GameUtils.getInstance().PowerGrow;
                soulGrow = GameUtils.getInstance().PowerSoulGrow;
                break;
            case (int)Schools.Banlance:
                grow = GameUtils.getInstance().BanlanceGrow;
                soulGrow = GameUtils.getInstance().BanlanceSoulGrow;
                break;
            case (int)Schools.Speed:
                grow = GameUtils.getInstance().SpeedGrow;
                soulGrow = GameUtils.getInstance().SpeedSoulGrow;
                break;
            default:
                break;
        }
        // Lv, Soul and Root must already be set, since the base point comes from them.
        int lv = StringUtils.GetIntValue(this.Lv);
        int wuxing = StringUtils.GetIntValue(this.Soul);
        int gengu = StringUtils.GetIntValue(this.Root);

        // Soul is weighted tenfold and added to level before LevelPower: level 20 with soul 3
        // passes 50. Root goes through RootPower separately, and 10 is added on top. The same
        // point is later added to BattlePower.
        int point = GameUtils.LevelPower(lv + wuxing * 10) + GameUtils.RootPower(gengu) + 10;

        // The grow indices map in order to attack, speed, defense, skill and stamina. For example,
        // point 200 with grow[0] of 0.25 gives an attack base of 50. RoundToInt rounds to the
        // nearest integer.
        int atkBase = Mathf.RoundToInt(point * grow[0]);
        int speBase = Mathf.RoundToInt(point * grow[1]);
        int defBase = Mathf.RoundToInt(point * grow[2]);
        int skiBase = Mathf.RoundToInt(point * grow[3]);
        int staBase = Mathf.RoundToInt(point * grow[4]);


        this.Atk = atkBase.ToString();
        this.Speed = speBase.ToString();
        this.Def = defBase.ToString();
        this.Skill = skiBase.ToString();
        this.Stamina = staBase.ToString();
        // Account-wide extra values come from the Swordman singleton, which must be ready before
        // this runs.
        ExtPower ep = Swordman.Instance.ExtPower;
        // A flat amount added to the five core attributes below. It is 50 times LevelPower of soul
        // alone, without level.
        int levelPower = 50 * GameUtils.LevelPower(wuxing);




        // These three lines assign rather than add. They replace any earlier extMinDex, extMaxDex
        // and extHp with the current MinDex, MaxDex or Hp plus the account extra. The remaining
        // stats get their extra added straight onto the base value.
        ExtMinDex = StringUtils.IncreaseIntValue(MinDex, StringUtils.GetIntValue(ep.ExtMinDex));
        ExtMaxDex = StringUtils.IncreaseIntValue(MaxDex, StringUtils.GetIntValue(ep.ExtMaxDex));
        extHp = StringUtils.IncreaseIntValue(Hp, StringUtils.GetIntValue(ep.ExtHp));
        Speed = StringUtils.IncreaseIntValue(Speed, StringUtils.GetIntValue(ep.ExtSpeed) + levelPower);
        Skill = StringUtils.IncreaseIntValue(Skill, StringUtils.GetIntValue(ep.ExtSkill) + levelPower);
        Atk = StringUtils.IncreaseIntValue(Atk, StringUtils.GetIntValue(ep.ExtAtk) + levelPower);
        Def = StringUtils.IncreaseIntValue(Def, StringUtils.GetIntValue(ep.ExtDef) + levelPower);
        Stamina = StringUtils.IncreaseIntValue(Stamina, StringUtils.GetIntValue(ep.ExtStamina) + levelPower);
        Crt = StringUtils.IncreaseIntValue(Crt, StringUtils.GetIntValue(ep.ExtCrt));
        Dodge = StringUtils.IncreaseIntValue(Dodge, StringUtils.GetIntValue(ep.ExtDodge));
        Hit = StringUtils.IncreaseIntValue(Hit, StringUtils.GetIntValue(ep.ExtHit));
        Pvp = StringUtils.IncreaseIntValue(Pvp, StringUtils.GetIntValue(ep.ExtPvp));


        // Damage range and HP depend on the attack and stamina that were just raised, so they are
        // rebuilt here.
        CalcDexAndHp();


        // This adds rather than sets, so a second call to InitBasePower counts point twice.
        this.BattlePower += point;
        LoggerHelper.Log(
            "  ---------------    Player State  ---------------\n" +
            "Atk :" + this.Atk + "\n" +
            "Speed:" + this.Speed + "\n" +
            "Def:" + this.Def + "\n" +
            "Skill:" + this.Skill + "\n" +
            "Hp:" + this.Hp + "\n" +
            "Maxhp:" + this.Maxhp + "\n" +
            "Dex:" + this.MinDex + "/" + this.MaxDex);
    }
    /// <summary>
    /// The damage range is 40% and 60% of attack, using integer division, plus the ext bonuses.
    /// Attack 1005 with extMinDex 10 gives 412 and 603. HP is stamina + 9 per level + 100 + extHp,
    /// so stamina 500 at level 10 gives 690. Maxhp is set equal to Hp, which overwrites any lower
    /// current HP.
    /// </summary>
    public void CalcDexAndHp()
    {
        MinDex =( (StringUtils.GetIntValue(atk) * 4 / 10) +StringUtils.GetIntValue(extMinDex)).ToString();
        MaxDex = ((StringUtils.GetIntValue(atk) * 6 / 10) + StringUtils.GetIntValue(extMaxDex)).ToString();
        Hp = (StringUtils.GetIntValue(stamina) + StringUtils.GetIntValue(Lv)*9 + 100 + StringUtils.GetIntValue(extHp)).ToString();
        Maxhp = Hp;
    }

    /// <summary>
    /// The parameter hides the gears field. The loop reads the argument, while each single-gear
    /// call appends to the field. The recalculation runs once, after every piece has been added.
    /// </summary>
    public void WearGear(List<Gear> gears)
    {
        foreach (Gear g in gears)
        {
            WearGear(g);
        }
        CalcDexAndHp();
    }
    /// <summary>
    /// Damage and HP bonuses go into the ext fields for CalcDexAndHp to pick up; every other stat
    /// goes straight onto its base value. This overload does not recalculate, so a caller using it
    /// alone must call CalcDexAndHp afterwards. The gear is recorded in the list that the armor and
    /// weapon bonuses read.
    /// </summary>
    public void WearGear(Gear g)
    {

        ExtMinDex = StringUtils.IncreaseIntValue(ExtMinDex, g.MinDex);
        ExtMaxDex = StringUtils.IncreaseIntValue(ExtMaxDex, g.MaxDex);
        Def = StringUtils.IncreaseIntValue(Def, g.Def);
        extHp = StringUtils.IncreaseIntValue(extHp, g.Hp);
        Atk = StringUtils.IncreaseIntValue(Atk, g.Atk);
        Skill = StringUtils.IncreaseIntValue(Skill, g.Skill);
        Speed = StringUtils.IncreaseIntValue(Speed, g.Speed);
        Stamina = StringUtils.IncreaseIntValue(Stamina, g.Stamina);
        Crt = StringUtils.IncreaseIntValue(Crt, g.Crit);
        Hit = StringUtils.IncreaseIntValue(Hit, g.Hit);
        Dodge = StringUtils.IncreaseIntValue(Dodge, g.Dodge);
        Pvp = StringUtils.IncreaseIntValue(Pvp, g.Pvp);

        this.BattlePower += g.GetGearPower();
        gears.Add(g);
    }

    /// <summary>
    /// Percentage bonuses are computed from base values as they stood on entry, because the base
    /// values change only after the loop. Several bonuses on one stat therefore add instead of
    /// compounding: stamina 1000 with ids 43 and 54 gains 20 + 50 = 70. The ext fields are not
    /// cleared here, so a second call folds their totals in again.
    /// </summary>
    public void UsePassiveSkills(List<Skill> skills)
    {
        zhudongSkill = Swordman.Instance.Skills.GetZhuDongSkill();
        for (int i = 0; i < skills.Count; i++)
        {
            Skill passive = skills[i];
            // Skills with classify 1 receive no treatment in this method.
            if (passive.classify==1)
            {
                continue;
            }
            int skillId = passive.id;
            switch (skillId)
            {
                #region 人物技能

                #region 剑魔体
                //1、【剑魔体】专属主动技能增加10%效果。特性【剑魔体】：所有物理伤害增加10%。
                case 11:
                    {
                        // Features go into a HashSet, so the same feature added twice is stored
                        // once.
                        this.Features.Add(global::Skill.Feature.Jianmoti);
                    }
                    break;
                //2、【开甲】增加全身装备7件的全属性。
                case 12:
                    {
                        // Adds 5% of five core stats to their ext totals, but only when exactly
                        // seven worn gears share this material.
                        AmmoryBuffer(GameUtils.Material.Kaijia, 0.05f);
                    }
                    break;
                //3、【剑尖】武器增加攻击。
                case 13:
                    {
                        // Matches gear ids strictly between the two bounds, so the bound values
                        // themselves are excluded.
                        WeaponBuffer(20000, 20999, 0.05f);
                    }
                    break;
                //4、【飞剑追击】专属主动技能增加10%效果。
                case 14:
                    {
                        this.Features.Add(global::Skill.Feature.Feijianzhuiji);
                    }
                    break;
                #endregion
                #region 性格技能
                #region 俾倪
                //5、专属主动技能【幻帝舞】增加10%效果。
                case 25:
                    {
                        this.Features.Add(global::Skill.Feature.Huandiewu);
                    }
                    break;

                //6、【不甲】增加全身7件装备7件的全属性。
                case 26:
                    {
                        AmmoryBuffer(GameUtils.Material.Bujia, 0.05f);
                    }
                    break;
                //7、【不败】武器增加攻击
                case 27:
                    {
                        WeaponBuffer(21000, 21999, 0.05f);
                    }
                    break;
                //8、专属主动技能【飓子无双】增加10%效果。
                case 28:
                    {
                        this.Features.Add(global::Skill.Feature.Juese);
                    }
                    break;

                #endregion
                #region 天翔
                //9、专属主动技能【沙露痕】增加10%效果。
                case 39:
                    {
                        this.Features.Add(global::Skill.Feature.Shaluxin);
                    }
                    break;
                //10、【破甲】增加全身装备7件的全属性。
                case 40:
                    {
                        AmmoryBuffer(GameUtils.Material.Pijia, 0.05f);
                    }
                    break;
                //11、【疾速】武器增加攻击。
                case 41:
                    {
                        WeaponBuffer(22000, 22999, 0.05f);
                    }
                    break;
                //12、专属主动技能【迁力追魂夺魄】增加10%效果
                case 42:
                    {
                        this.Features.Add(global::Skill.Feature.Qianlizhuihun);
                    }
                    break;
                #endregion
                #endregion

                #region 初级天赋
                //13、【坚韧】【守云心得】体力值+2%
                case 43:
                    {
                        // First-tier talents give 2% of a stat, or a flat 200 for crit, hit, dodge
                        // and pvp. Higher tiers below give 5% or 500.
                        extStamina = AddBuffer(this.Stamina, extStamina, 0.02f);
                    }
                    break;
                //14、【豪健】【力拔山心得】：气血+2%
                case 44:
                    {
                        extHp = AddBuffer(hp, extHp, 0.02f);
                    }
                    break;
                //15、【金刚】【御尘心得】防御+2%
                case 45:
                    {
                        extDef = AddBuffer(def, extDef, 0.02f);
                    }
                    break;
                //16、【迅捷】【破风心得】速度+2%
                case 46:
                    {
                        extSpeed = AddBuffer(speed, extSpeed, 0.02f);
                    }
                    break;
                //17、【卓识】【有分数心得】:技巧+2%
                case 47:
                    {
                        extSkill = AddBuffer(skill, extSkill, 0.02f);
                    }
                    break;
                //18、【洞悉】【断金】“暴击值”+200
                case 48:
                    {
                        extCrt = StringUtils.IncreaseIntValue(extCrt, 200);
                    }
                    break;
                //19、【飞毫】【豆芽】“命中值”+200
                case 49:
                    {
                        extHit = StringUtils.IncreaseIntValue(extHit, 200);
                    }
                    break;
                //20、【铁壁】【铁壁铜墙】“闪避值”+200
                case 50:
                    {
                        extDodge = StringUtils.IncreaseIntValue(extDodge, 200);
                    }
                    break;
                //21、【健勇】【力拔山气盖世】“伤害值”+2%
                case 51:
                    {

                        // Based on MinDex and MaxDex as last computed, which already include
                        // earlier ext damage.
                        ExtMinDex = AddBuffer(MinDex, ExtMinDex, 0.02f);
                        ExtMaxDex = AddBuffer(MaxDex, ExtMaxDex, 0.02f);
                    }
                    break;
                //22、【决胜】【卧虎藏龙】“对战值”+200
                case 52:
                    {
                        extPvp = StringUtils.IncreaseIntValue(extPvp, 200);
                    }
                    break;
                //23、【神速】武器增加攻击
                case 53:
                    {
                        // Scales the weapon's own damage values, unlike WeaponBuffer, which scales
                        // the character's damage range.
                        AddWeaponDPS(0.05f);
                    }
                    break;
                #endregion
                #region  天赋
                //24、【坚韧】【守云】体力值+5%
                case 54:
                    {
                        extStamina = AddBuffer(this.Stamina, extStamina, 0.05f);
                    }
                    break;
                //25、【豪健】【有朝健】：气血+5%
                case 55:
                    {
                        extHp = AddBuffer(this.Hp, extHp, 0.05f);
                    }
                    break;
                //26、【金刚】【不坏金身】防御+5%
                case 56:
                    {
                        extDef = AddBuffer(this.Def, extDef, 0.05f);
                    }
                    break;
                //27、【迅捷】【风卷残云】速度+5%
                case 57:
                    {
                        extSpeed = AddBuffer(speed, extSpeed, 0.05f);
                    }
                    break;
                //28、【卓识】【亦步亦趋】:技巧+5%
                case 58:
                    {
                        extSkill = AddBuffer(skill, extSkill, 0.05f);
                    }
                    break;
                //29、【洞悉】【火眼金睛】“暴击值”+500
                case 59:
                    {
                        extCrt = StringUtils.IncreaseIntValue(extCrt, 500);
                    }
                    break;
                //30、【飞毫】【爆杖】“命中值”+500
                case 60:
                    {
                        extHit = StringUtils.IncreaseIntValue(extHit, 500);
                    }
                    break;
                //31、【铁壁】【臭皮囊】“闪避值”+500
                case 61:
                    {
                        extDodge = StringUtils.IncreaseIntValue(extDodge, 500);
                    }
                    break;
                //32、【健勇】【不破金刚】“伤害值”+5%
                case 62:
                    {
                        ExtMinDex = AddBuffer(MinDex, ExtMinDex, 0.05f);
                        ExtMaxDex = AddBuffer(MaxDex, ExtMaxDex, 0.05f);
                    }
                    break;
                //33、【决胜】【决胜极巅】“对战值”+500
                case 63:
                    {
                        extPvp = StringUtils.IncreaseIntValue(extPvp, 500);
                    }
                    break;
                //34、【神速】武器增加攻击
                case 64:
                    {
                        AddWeaponDPS(0.05f);
                    }
                    break;
                #endregion

                #endregion
                default:
                    // Unknown ids are logged and otherwise ignored.
                    LoggerHelper.Log("发现一个被动技能，但是没有被技能处理程序处理。 技能id：" + skillId);
                    break;
            }
        }
        // Folds each ext total into its base stat. extMinDex and extMaxDex are not folded because
        // CalcDexAndHp reads them directly.
        this.Hp = AddBuffed(extHp, Hp);
        this.Def = AddBuffed(extDef, Def);
        this.Atk = AddBuffed(extAtk, Atk);
        this.Speed = AddBuffed(extSpeed, Speed);
        this.Stamina = AddBuffed(extStamina, Stamina);
        this.Skill = AddBuffed(extSkill, Skill);
        this.Crt = AddBuffed(extCrt, Crt);
        this.Dodge = AddBuffed(extDodge, Dodge);
        this.Hit = AddBuffed(extHit, Hit);
        this.Pvp = AddBuffed(extPvp, Pvp);
        // Rebuilds damage and HP from the folded attack and stamina.
        CalcDexAndHp();
    }

    /// <summary>
    /// Requires exactly seven matching pieces; six or eight give nothing. With Def at 2000 and a
    /// buff of 0.05, extDef gains 100.
    /// </summary>
    void AmmoryBuffer(GameUtils.Material mat, float buff)
    {
        int c = 0;
        for (int i = 0; i < gears.Count; i++)
        {
            Gear g = gears[i];
            if (g.Material == mat)
            {
                c++;
            }
        }
        if (c == 7)
        {
            this.extDef = AddBuffer(Def, extDef, buff);
            this.extAtk = AddBuffer(Atk, extAtk, buff);
            this.extSpeed = AddBuffer(Speed, extSpeed, buff);
            this.extStamina = AddBuffer(Stamina, extStamina, buff);
            this.extSkill = AddBuffer(Skill, extSkill, buff);
        }
    }
    /// <summary>
    /// Only the first gear in the weapon slot is used, because the loop breaks after it. A weapon
    /// MinDex of 300 at 0.05 adds 15.
    /// </summary>
    void AddWeaponDPS(float buff)
    {
        for (int i = 0; i < gears.Count; i++)
        {
            Gear g = gears[i];
            if (g.Postion == GameUtils.GearPostion.Wuqi)
            {
                this.extMinDex = AddBuffer(g.MinDex.ToString(), extMinDex, buff);
                this.extMaxDex = AddBuffer(g.MaxDex.ToString(), extMaxDex, buff);
                break;
            }
        }
    }

    /// <summary>
    /// Returns org increased by the integer value of ext. Neither string is modified.
    /// </summary>
    private string AddBuffed(string ext, string org)
    {
        return StringUtils.IncreaseIntValue(org, StringUtils.GetIntValue(ext));
    }
    /// <summary>
    /// Returns the rounded share as a string: 1234 × 0.05 = 61.7 becomes 62.
    /// </summary>
    private string GetBuffer(string source, float buff)
    {
        return Mathf.RoundToInt(StringUtils.GetIntValue(source) * buff).ToString();
    }


    /// <summary>
    /// Adds the rounded share of org to extAtt and returns the new total. org itself stays
    /// unchanged.
    /// </summary>
    private string AddBuffer(string org, string extAtt, float buffer)
    {
        string extBuffed = GetBuffer(org, buffer);

        return StringUtils.IncreaseIntValue(extAtt, StringUtils.GetIntValue(extBuffed));
    }

    /// <summary>
    /// Every matching gear adds another share of the character's own damage range, so two matching
    /// gears double the bonus.
    /// </summary>
    void WeaponBuffer(int from, int to, float buff)
    {
        for (int i = 0; i < gears.Count; i++)
        {
            Gear g = gears[i];
            if (g.GearID > from && g.GearID < to)
            {
                this.extMinDex = AddBuffer(minDex, extMinDex, buff);
                this.extMaxDex = AddBuffer(maxDex, extMaxDex, buff);
            }
        }
    }

    #endregion
    #region 静态方法

    /// <summary>
    /// Builds a character directly from the given numbers, without growth tables, extras or gear.
    /// The damage range uses the same 40% and 60% split as CalcDexAndHp: attack 250 gives 100 and
    /// 150. CalcDexAndHp is not called, so Hp stays at the value passed in. Skill, crit, dodge, hit
    /// and pvp are left unset.
    /// </summary>
    public static Character InitEnemy(int school, int lv, string name, int avatorID, int soul, int root, int hp, int def, int atk, int stamina, int speed)
    {


        Character ch = new Character();
        ch.Name = name;
        ch.AvatorID = avatorID;
        ch.Lv = lv.ToString();
        ch.Soul = soul.ToString();
        ch.Root = root.ToString();

        ch.speed = speed.ToString();



        ch.School = school;
        ch.Hp = hp.ToString();
        ch.Maxhp = hp.ToString();
        ch.Def = def.ToString();
        ch.Atk = atk.ToString();
        ch.Stamina = stamina.ToString();
        ch.MinDex = (atk * 4 / 10).ToString();
        ch.MaxDex = (atk * 6 / 10).ToString();

        return ch;
    }
    /// <summary>
    /// The pet's bonus tier is level / 10: levels 0–9 are tier 0, and levels 30 and above keep
    /// tier 3.
    /// </summary>
    public void AttachPet(Character pet, int petID, int petLv)
    {
        // petID picks the stat that receives the bonus: 0 for defense, 1 for stamina, 2 for
        // attack, 3 for all three. A tier-2 pet with defense 800 adds 160 defense under petID 0.
        int buffLv = System.Math.Min(petLv / 10, 3);
        //宠物防御buffer
        if (petID == 0)
        {

            int defValue = StringUtils.GetIntValue(pet.Def);
            switch (buffLv)
            {
                case 0:
                    defValue = Mathf.RoundToInt(0.1f * defValue);
                    break;
                case 1:
                    defValue = Mathf.RoundToInt(0.15f * defValue);
                    break;
                case 2:
                    defValue = Mathf.RoundToInt(0.2f * defValue);
                    break;
                case 3:
                    defValue = Mathf.RoundToInt(0.3f * defValue);
                    break;
                default:
                    break;
            }

            this.Def = StringUtils.IncreaseIntValue(this.Def, defValue);

        }
        //宠物体力buffer
        if (petID == 1)
        {
            int staminaValue = StringUtils.GetIntValue(pet.Stamina);
            switch (buffLv)
            {
                case 0:
                    staminaValue = Mathf.RoundToInt(0.1f * staminaValue);
                    break;
                case 1:
                    staminaValue = Mathf.RoundToInt(0.15f * staminaValue);
                    break;
                case 2:
                    staminaValue = Mathf.RoundToInt(0.2f * staminaValue);
                    break;
                case 3:
                    staminaValue = Mathf.RoundToInt(0.3f * staminaValue);
                    break;
                default:
                    break;
            }

            this.Stamina = StringUtils.IncreaseIntValue(this.Stamina, staminaValue);

        }

        //宠物攻击buffer
        if (petID == 2)
        {
            int atkValue = StringUtils.GetIntValue(pet.Atk);
            switch (buffLv)
            {
                case 0:
                    atkValue = Mathf.RoundToInt(0.1f * atkValue);
                    break;
                case 1:
                    atkValue = Mathf.RoundToInt(0.15f * atkValue);
                    break;
                case 2:
                    atkValue = Mathf.RoundToInt(0.2f * atkValue);
                    break;
                case 3:
                    atkValue = Mathf.RoundToInt(0.3f * atkValue);
                    break;
                default:
                    break;
            }

            this.Atk = StringUtils.IncreaseIntValue(this.Atk, atkValue);

        }


        //宠物全属性buffer
        if (petID == 3)
        {
            // In this branch, tier 0 gives 10% of attack only. Tier 1 adds 10% of defense, tier 2
            // adds 10% of stamina as well, and tier 3 raises all three to 15%.
            int atkValue = StringUtils.GetIntValue(pet.Atk);
            int defValue = StringUtils.GetIntValue(pet.Def);
            int staminaValue = StringUtils.GetIntValue(pet.Stamina);
            switch (buffLv)
            {
                case 0:
                    atkValue = Mathf.RoundToInt(0.1f * atkValue);
                    defValue = Mathf.RoundToInt(0f * defValue);
                    staminaValue = Mathf.RoundToInt(0f * staminaValue);
                    break;
                case 1:
                    atkValue = Mathf.RoundToInt(0.1f * atkValue);
                    defValue = Mathf.RoundToInt(0.1f * defValue);
                    staminaValue = Mathf.RoundToInt(0f * staminaValue);
                    break;
                case 2:
                    atkValue = Mathf.RoundToInt(0.1f * atkValue);
                    defValue = Mathf.RoundToInt(0.1f * defValue);
                    staminaValue = Mathf.RoundToInt(0.1f * staminaValue);
                    break;
                case 3:
                    atkValue = Mathf.RoundToInt(0.15f * atkValue);
                    defValue = Mathf.RoundToInt(0.15f * defValue);
                    staminaValue = Mathf.RoundToInt(0.15f * staminaValue);
                    break;
                default:
                    break;
            }

            this.Stamina = StringUtils.IncreaseIntValue(this.Stamina, staminaValue);
            this.Def = StringUtils.IncreaseIntValue(this.Def, defValue);
            this.Atk = StringUtils.IncreaseIntValue(this.Atk, atkValue);

        }
        // Runs for every petID, so stamina or attack gains reach HP and the damage range.
        CalcDexAndHp();

    }

    public void AttachJinMai(int[] jinmai)
    {
        // Exactly nine entries are required; any other array, or null, leaves the character
        // unchanged.
        if (jinmai == null || jinmai.Length != 9)
        {
            return;
        }
        for (int i = 0; i < jinmai.Length; i++)
        {
            if (jinmai[i] == 0)
            {
                continue;
            }
            Meridians meridians;
            // Lookup ids are built from the slot: the last slot uses value × 1000, and the other
            // slots use value + 100 × (index + 1). Index 2 with value 5 looks up 305; the last
            // slot with value 3 looks up 3000.
            if (i == 8)
            {
                meridians = MeridiansDao.getMeridians(jinmai[i] * 1000);
            }
            else
            {
                meridians = MeridiansDao.getMeridians(jinmai[i] + (i + 1) * 100);
            }
            // Core stats go straight onto their base values. HP and damage bonuses go to the ext
            // fields that CalcDexAndHp reads.
            atk = StringUtils.IncreaseIntValue(atk, meridians.strength);
            skill = StringUtils.IncreaseIntValue(skill, meridians.skill);
            def = StringUtils.IncreaseIntValue(def, meridians.def);
            stamina = StringUtils.IncreaseIntValue(stamina, meridians.stamina);
            extHp = StringUtils.IncreaseIntValue(extHp, meridians.hp);
            speed = StringUtils.IncreaseIntValue(speed, meridians.speed);
            extMinDex = StringUtils.IncreaseIntValue(extMinDex, meridians.atk);
            extMaxDex = StringUtils.IncreaseIntValue(extMaxDex, meridians.maxatk);
        }
        CalcDexAndHp();
    }
    #endregion

    #region 成员属性
    public int School
    {
        get { return school; }
        set { school = value; }
    }
    public int Uid
    {
        get { return uid; }
        set { uid = value; }
    }
    public int AvatorID
    {
        get { return avatorID; }
        set { avatorID = value; }
    }
    public string Name
    {
        get { return name; }
        set { name = value; }
    }
    /// <summary>
    /// These are plain accessors with no checks. CalcDexAndHp overwrites Hp, Maxhp, MinDex and
    /// MaxDex, so values set here last only until the next recalculation.
    /// </summary>
    public string Hp
    {
        get { return hp; }
        set { hp = value; }
    }
    public string Maxhp
    {
        get { return maxhp; }
        set { maxhp = value; }
    }
    public string Atk
    {
        get { return atk; }
        set { atk = value; }
    }
    public string Def
    {
        get { return def; }
        set { def = value; }
    }
    public string Lv
    {
        get { return lv; }
        set { lv = value; }
    }
    public string Exp
    {
        get { return exp; }
        set { exp = value; }
    }
    public string Speed
    {
        get { return speed; }
        set { speed = value; }
    }
    public string Skill
    {
        get { return skill; }
        set { skill = value; }
    }
    public string Root
    {
        get { return root; }
        set { root = value; }
    }
    public string MinDex
    {
        get { return minDex; }
        set { minDex = value; }
    }
    public string MaxDex
    {
        get { return maxDex; }
        set { maxDex = value; }
    }
    public string ExtMinDex
    {
        get { return extMinDex; }
        set { extMinDex = value; }
    }
    public string ExtMaxDex
    {
        get { return extMaxDex; }
        set { extMaxDex = value; }
    }
    public string Stamina
    {
        get { return stamina; }
        set { stamina = value; }
    }
    public string Soul
    {
        get { return soul; }
        set { soul = value; }
    }
    public string Crt
    {
        get { return crt; }
        set { crt = value; }
    }
    public string ExtHp
    {
        get { return extHp; }
        set { extHp = value; }
    }
    public string Dodge
    {
        get { return dodge; }
        set { dodge = value; }
    }
    public string Hit
    {
        get { return hit; }
        set { hit = value; }
    }
    public int Elo
    {
        get { return elo; }
        set { elo = value; }
    }
    public string Pvp
    {
        get { return pvp; }
        set { pvp = value; }
    }
    public int[] ZhudongSkill
    {
        get { return zhudongSkill; }
        set { zhudongSkill = value; }
    }

    #endregion

    #region 工具方法

    /// <summary>
    /// The base rate comes from skill and level through BattleUnit, and each 10000 points of Crt
    /// adds 1.0 to it: Crt 500 adds 0.05.
    /// </summary>
    public float GetCritRate()
    {
        float critRate = BattleUnit.GetCritRate(StringUtils.GetIntValue(skill), StringUtils.GetIntValue(lv));

        critRate += (1f * StringUtils.GetIntValue(Crt) / 10000f);
        return critRate;
    }
    /// <summary>
    /// Same scheme as the crit rate, using the dodge value.
    /// </summary>
    public float GetDodgeRate()
    {
        float dodRate = BattleUnit.GetDodgeRate(StringUtils.GetIntValue(skill), StringUtils.GetIntValue(lv));

        dodRate += 1f * StringUtils.GetIntValue(dodge) / 10000f;
        return dodRate;
    }
    /// <summary>
    /// Starts at 0.95, and each 10000 points of hit add 1.0: hit 200 gives 0.97. No cap is applied
    /// here.
    /// </summary>
    public float GetHitRate()
    {
        return 0.95f + 1f * StringUtils.GetIntValue(hit) / 10000f;
    }
    /// <summary>
    /// The base rate comes from stamina and level rather than skill, plus pvp / 10000.
    /// </summary>
    public float GetPvpRate()
    {
        float pvpRate = BattleUnit.GetPvpRate(StringUtils.GetIntValue(stamina), StringUtils.GetIntValue(lv));
        pvpRate += 1f * StringUtils.GetIntValue(pvp) / 10000f;
        return pvpRate;
    }
    #endregion


    #region Features
    /// <summary>
    /// Filled by UsePassiveSkills with effects that other code can look up.
    /// </summary>
    HashSet<Skill.Feature> features = new HashSet<Skill.Feature>();

    public HashSet<Skill.Feature> Features
    {
        get { return features; }
        set { features = value; }
    }

    #endregion

    public int PvpRank
    {
        get { return pvpRank; }
        set { pvpRank = value; }
    }

    /// <summary>
    /// Only the ext totals change here, and unknown attribute types are ignored. Nothing is
    /// recalculated. HP and damage take effect at the next CalcDexAndHp, and the other stats take
    /// effect only if UsePassiveSkills runs afterwards to fold them in.
    /// </summary>
    public void EnchanceBySuit(int attributeType, int attributeValue)
    {
        switch (attributeType)
        {
            //增加气血
            case 1:
                extHp = StringUtils.IncreaseIntValue(extHp, attributeValue);
                break;
            //增加伤害
            case 2:
                extMinDex = StringUtils.IncreaseIntValue(extMinDex, attributeValue);
                extMaxDex = StringUtils.IncreaseIntValue(extMaxDex, attributeValue);
                break;
            //增加攻击
            case 3:
                extAtk = StringUtils.IncreaseIntValue(extAtk, attributeValue);
                break;
            //增加速度
            case 4:
                extSpeed = StringUtils.IncreaseIntValue(extSpeed, attributeValue);
                break;
            //增加防御
            case 5:
                extDef = StringUtils.IncreaseIntValue(extDef, attributeValue);
                break;
            //增加技巧
            case 6:
                extSkill = StringUtils.IncreaseIntValue(extSkill, attributeValue);
                break;
            //增加体力
            case 7:
                extStamina = StringUtils.IncreaseIntValue(extStamina, attributeValue);
                break;
            //增加暴击
            case 8:
                extCrt = StringUtils.IncreaseIntValue(extCrt, attributeValue);
                break;
            //增加闪避
            case 9:
                extDodge = StringUtils.IncreaseIntValue(extDodge, attributeValue);
                break;
            //增加命中
            case 10:
                extHit = StringUtils.IncreaseIntValue(extHit, attributeValue);
                break;
            //增加对战
            case 11:
                extPvp = StringUtils.IncreaseIntValue(extPvp, attributeValue);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Returns the base point plus the power of worn gear. Passive skills, pets, meridians and suit
    /// bonuses do not change this total.
    /// </summary>
    public int GetBattlePower()
    {
        return this.BattlePower;
    }
}
