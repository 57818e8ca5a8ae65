using System;

/// <summary>
/// Gear enums, balance tables (instance members behind getInstance) and formulas.
/// </summary>
public class GameUtils
{
    /// <summary>
    /// Armour sets 0-2, then other equipment; 5-7 are consumables kept in Swordman.Items.
    /// </summary>
    public enum Material
    {
        Bujia = 0, Kaijia = 1, Pijia = 2, Qita = 3, Fabao = 4, Xiancao = 5, Danyao = 6, Baoshi = 7
    }

    /// <summary>
    /// Equipment slot, also the key of Swordman.Equip ("1".."13").
    /// </summary>
    public enum GearPostion
    {
        Wuqi = 1, Tou = 2, Xiong = 3, Kuzi = 4, Xiezi = 5, Yaodai = 6, Shou = 7, Shouwan = 8,
        Jiezhi = 9, Xiangliang = 10, Jianbang = 11, Dunpai = 12, Fabao = 13
    }

    public enum GearClass
    {
        Bai = 0, Lv = 1, Lan = 2, Zi = 3, Chen = 4
    }

    public static string[] ChineseNumber = { "零", "一", "二", "三", "四", "五", "六", "七", "八", "九", "十", "十一", "十二", "十三", "十四", "十五", "十六", "十七", "十八", "十九", "二十" };

    private static readonly string[] SchoolNames = { "无门派", "剑宗", "花间", "影门" };

    /// <summary>
    /// Affix name prefixes: types 1-5 attack, 6-10 speed, 11-15 skill, weakest first.
    /// </summary>
    private static readonly string[] GearPrefixNames = {
        "锋利的", "锐利的", "凌厉的", "破军的", "霸王的",
        "轻盈的", "迅捷的", "疾风的", "追影的", "无踪的",
        "灵巧的", "精妙的", "玄奥的", "通神的", "天机的"
    };

    /// <summary>
    /// Total paid ("pd") needed for VIP 1..5.
    /// </summary>
    private static readonly int[] VipPaid = { 10, 100, 500, 1000, 2000 };

    public const int MaxLevel = 150;

    private static GameUtils instance;

    public static GameUtils getInstance()
    {
        if (instance == null)
        {
            instance = new GameUtils();
        }
        return instance;
    }

    // Growth per school, in the order atk, speed, def, skill, stamina.
    public float[] PowerGrow = { 1.3f, 0.8f, 1.1f, 0.8f, 1.2f };
    public float[] PowerSoulGrow = { 1.3f, 0.8f, 1.1f, 0.8f, 1.2f };
    public float[] BanlanceGrow = { 1.0f, 1.0f, 1.0f, 1.1f, 1.1f };
    public float[] BanlanceSoulGrow = { 1.0f, 1.0f, 1.0f, 1.1f, 1.1f };
    public float[] SpeedGrow = { 1.1f, 1.3f, 0.8f, 1.1f, 0.9f };
    public float[] SpeedSoulGrow = { 1.1f, 1.3f, 0.8f, 1.1f, 0.9f };

    // Indexed by (int)GearPostion (0 unused): base hp/def rates of slots 2-8, extra hp of the rings
    // and necklaces (9, 10).
    public float[] GearHpRates = { 0f, 0f, 0.6f, 1.0f, 0.8f, 0.5f, 0.4f, 0.3f, 0.3f, 0.5f, 0.5f, 0f, 0f, 0f };
    public float[] GearDefRates = { 0f, 0f, 0.5f, 0.8f, 0.6f, 0.4f, 0.3f, 0.3f, 0.3f, 0f, 0f, 0f, 0f, 0f };

    /// <summary>
    /// Per enhance level 0..16: power *= 1 + rate * 0.025.
    /// </summary>
    public int[] EnchanceRate = { 0, 1, 2, 3, 4, 6, 8, 10, 12, 15, 18, 22, 26, 30, 35, 40, 50 };

    // Per pet 0..3 (def, stamina, atk, all-round).
    public float[] PetAtkRate = { 0.3f, 0.3f, 0.5f, 0.4f };
    public float[] PetStaRate = { 0.3f, 0.5f, 0.3f, 0.4f };
    public float[] PetDefRate = { 0.5f, 0.3f, 0.3f, 0.4f };
    public float[] PetSkillRate = { 0.3f, 0.3f, 0.3f, 0.4f };
    public float[] PetSpeedRate = { 0.3f, 0.3f, 0.3f, 0.4f };

    /// <summary>
    /// Level at which skill slot 0..4 opens.
    /// </summary>
    public int[] SkillOpenLevel = { 1, 5, 10, 20, 30 };

    /// <summary>
    /// PVE map group g holds the stages with lower &lt; ID &lt;= upper, as the pair
    /// [2(g-1)], [2(g-1)+1].
    /// </summary>
    public int[] StageGroup = { 0, 5, 5, 10, 10, 15 };

    /// <summary>
    /// NGUI colour per GearClass.
    /// </summary>
    public string[] gearColor = { "7e7e7e", "1eb400", "0050ff", "c600ff", "ff8000" };

    /// <summary>
    /// The gear's name in its class colour.
    /// </summary>
    public string ColouredName(Gear g)
    {
        return "[" + gearColor[(int)g.GearClass] + "]" + g.GearName + "[-]";
    }

    /// <summary>
    /// Level-up from L to L+1 needs 100 * L exp, so level L starts at 50 * L * (L - 1).
    /// </summary>
    public int GetLevel(string exp)
    {
        long e;
        long.TryParse(exp, out e);
        int level = 1;
        while (level < MaxLevel && e >= 50L * level * (level + 1))
        {
            level++;
        }
        return level;
    }

    public int GetVip(string vip)
    {
        int paid = StringUtils.GetIntValue(vip);
        int level = 0;
        while (level < VipPaid.Length && paid >= VipPaid[level])
        {
            level++;
        }
        return level;
    }

    /// <summary>
    /// Cash for the next fast battle: 20, then 10 more per purchase today, at most 200.
    /// </summary>
    public int GetBuyFasterBattlePrice(int times)
    {
        return Math.Min(20 + times * 10, 200);
    }

    /// <summary>
    /// 0 at level 0, 8 per level plus level^2 / 10.
    /// </summary>
    public static int LevelPower(int level)
    {
        if (level <= 0)
        {
            return 0;
        }
        return level * 8 + level * level / 10;
    }

    /// <summary>
    /// 150 base power per rebirth.
    /// </summary>
    public static int RootPower(int root)
    {
        return root > 0 ? root * 150 : 0;
    }

    public static string GetGearPrefixName(int gearPower, int type)
    {
        if (type < 1 || type > GearPrefixNames.Length)
        {
            return string.Empty;
        }
        return GearPrefixNames[type - 1];
    }

    public static string GetSchoolName(int school)
    {
        if (school < 0 || school >= SchoolNames.Length)
        {
            return SchoolNames[0];
        }
        return SchoolNames[school];
    }

    /// <summary>
    /// A dropped gear is sold at once when auto-sale is on for its class.
    /// </summary>
    public static bool IsSellAble(Gear gear)
    {
        int[] auto = Swordman.Instance.BattleAutoConfig;
        int c = (int)gear.GearClass;
        return auto != null && c < auto.Length && auto[c] == 1;
    }
}
