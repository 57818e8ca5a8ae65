/// <summary>
/// 炼丹：保存u006-u008（以及u014/u016/u018）最近一次的应答，并由等级曲线换算炼丹经验和等级。
/// </summary>
public class Alchemy
{
    public static TelsavanJson result;

    private const int MaxLv = 30;

    /// <summary>
    /// 第n级起始的累计经验，50*n*(n+1)：0级从0开始，1级100，10级5500，20级21000，最高30级。
    /// </summary>
    private static int LevelExp(int n)
    {
        return 50 * n * (n + 1);
    }

    /// <summary>
    /// 累计经验对应的等级；null、空串或非数字为0级。
    /// </summary>
    public static int getLv(string exp)
    {
        // Counts the levels whose starting experience has been reached, stopping at 30: 5500 gives
        // 10 because level 11 starts at 6600, and anything from 46500 up gives 30.
        int e = StringUtils.GetIntValue(exp);
        int lv = 0;
        while (lv < MaxLv && e >= LevelExp(lv + 1))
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
        // Level 10 needs 6600; levels 29 and 30 both return 46500, the start of level 30.
        return LevelExp(System.Math.Min(lv + 1, MaxLv));
    }
}
