/// <summary>
/// Battle log lines that BattleField builds from values of the fight.
/// </summary>
public class BattleLogUtils
{
	public static string MakeFoundEnemyBattleLog(string name, string lv, string maxHp)
	{
		return "[000000]发现敌人 [-][0000FF]" + name + "[-][000000]，等级 " + lv + "，气血 " + maxHp + "[-]";
	}

	/// <summary>
	/// bonus: the points of power (真气) the PvP fight brought.
	/// </summary>
	public static string MakePvpResult(string bonus)
	{
		return "[000000]论剑结束，获得真气: [-][ff0000]" + bonus + "[-]";
	}
}
