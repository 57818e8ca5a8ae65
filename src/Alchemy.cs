/// <summary>
/// 炼丹：保存u006-u008（以及u014/u016/u018）最近一次的应答，并由一张等级表换算炼丹经验和等级。
/// </summary>
public class Alchemy
{
    public static TelsavanJson result;

    /// <summary>
    /// 第n级起始的累计经验，50*n*(n+1)：0级从0开始，1级100，10级5500，20级21000，最高30级。
    /// </summary>
    private static readonly int[] LevelExp = {
        0, 100, 300, 600, 1000, 1500, 2100, 2800, 3600, 4500,
        5500, 6600, 7800, 9100, 10500, 12000, 13600, 15300, 17100, 19000,
        21000, 23100, 25300, 27600, 30000, 32500, 35100, 37800, 40600, 43500,
        46500 };

    /// <summary>
    /// 累计经验对应的等级；null、空串或非数字为0级。
    /// </summary>
    public static int getLv(string exp)
    {
        int e = StringUtils.GetIntValue(exp);
        int lv = 0;
        while (lv + 1 < LevelExp.Length && e >= LevelExp[lv + 1])
        {
            lv++;
        }
        return lv;
    }

    /// <summary>
    /// 升到lv的下一级所需的累计经验；满级时为最高一级的经验。
    /// </summary>
    public static int getNextLvExp(int lv)
    {
        int next = lv + 1;
        if (next < 0)
        {
            next = 0;
        }
        if (next >= LevelExp.Length)
        {
            next = LevelExp.Length - 1;
        }
        return LevelExp[next];
    }
}
