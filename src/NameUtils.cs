/// <summary>
/// Builds a random name from 20 family names and 20 given names, 400 combinations in all, using one
/// System.Random created when the class is first used.
/// </summary>
public class NameUtils
{
    private static readonly string[] FamilyNames = { "李", "王", "张", "刘", "陈", "杨", "赵", "周", "吴", "孙", "林", "叶", "萧", "云", "慕容", "上官", "欧阳", "司马", "独孤", "令狐" };
    private static readonly string[] GivenNames = { "逍遥", "无忌", "青云", "若水", "长风", "子墨", "清风", "明月", "寒山", "紫烟", "天行", "惊鸿", "凌霄", "飞雪", "问天", "流云", "剑心", "星河", "孤鸿", "听雨" };
    private static System.Random random = new System.Random();

    /// <summary>
    /// A random family name plus a random given name.
    /// </summary>
    public static string GetName()
    {
        return FamilyNames[random.Next(FamilyNames.Length)] + GivenNames[random.Next(GivenNames.Length)];
    }
}
