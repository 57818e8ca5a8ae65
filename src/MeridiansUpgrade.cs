using LitJson;

/// <summary>
/// 经脉升级：保存u004/u005最近一次的应答（失败的也保存）。
/// </summary>
public class MeridiansUpgrade
{
    public static JsonData result;
}
