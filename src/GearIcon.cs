/*
 * Builds gear icons from the GearIcon prefab: MakeGearIcon sets the class border and item sprite,
 * and MakeFullGearIcon reuses it, stacks the widget depths and fills the coloured name and the
 * stat text built by GetGearInfo and AppendStat.
 */
using UnityEngine;
using System.Text;

/// <summary>
/// 装备图标（Prefab/GearIcon）：品质边框"bg"与图标"icon"；完整版另有按品质着色的名称"name"和属性"info"。
/// </summary>
public class GearIcon : MonoBehaviour
{
    /// <summary>
    /// Indexed by the gear class as an int, so classes 0 to 4 take these five border sprites in
    /// order and any other value throws.
    /// </summary>
    private static readonly string[] ClassBorder = { "bai", "lv", "lan", "zi", "chen" };

    public static GearIcon MakeGearIcon(GameObject parent, Gear gear)
    {
        GameObject go = UILoader.load("Prefab/GearIcon", parent);
        go.transform.Find("bg").GetComponent<UISprite>().spriteName = ClassBorder[(int)gear.GearClass];
        go.transform.Find("icon").GetComponent<UI2DSprite>().sprite2D = SpriteUtil.GetSprite("Item/" + gear.Icon);
        // The prefab must carry its own GearIcon component for this to return non-null.
        return go.GetComponent<GearIcon>();
    }

    public static GearIcon MakeFullGearIcon(GameObject parent, Gear gear, int depth)
    {
        GearIcon icon = MakeGearIcon(parent, gear);
        Transform t = icon.transform;
        // Depths stack border, icon and labels: with depth 10 they draw at 10, 11 and 12, text on
        // top.
        t.Find("bg").GetComponent<UISprite>().depth = depth;
        t.Find("icon").GetComponent<UI2DSprite>().depth = depth + 1;
        UILabel name = t.Find("name").GetComponent<UILabel>();
        name.depth = depth + 2;
        name.text = GameUtils.getInstance().ColouredName(gear);
        UILabel info = t.Find("info").GetComponent<UILabel>();
        info.depth = depth + 2;
        info.text = GetGearInfo(gear);
        return icon;
    }

    private static string GetGearInfo(Gear gear)
    {
        StringBuilder sbd = new StringBuilder();
        sbd.Append("Lv. ").Append(gear.Gearlv).Append(" ").Append(gear.GetMaterialScreemName()).Append(gear.GetPostionScreemName());
        // The enhance level is appended only when it parses above 0, e.g. " +3".
        if (StringUtils.GetIntValue(gear.Enhance) > 0)
        {
            sbd.Append(" +").Append(gear.Enhance);
        }
        AppendStat(sbd, "护甲", gear.Def);
        AppendStat(sbd, "气血", gear.Hp);
        AppendStat(sbd, "力道", gear.Atk);
        AppendStat(sbd, "身法", gear.Speed);
        AppendStat(sbd, "武学", gear.Skill);
        AppendStat(sbd, "筋骨", gear.Stamina);
        // The damage range is shown only when both bounds are positive.
        if (gear.MinDex > 0 && gear.MaxDex > 0)
        {
            sbd.Append("\n[e18040]伤害:[-] ").Append(gear.MinDex).Append(" - ").Append(gear.MaxDex);
        }
        return sbd.ToString();
    }

    private static void AppendStat(StringBuilder sbd, string name, int value)
    {
        if (value > 0)
        {
            // Each stat becomes a new line with its name in an NGUI colour tag; values of 0 or
            // less are left out.
            sbd.Append("\n[e18040]").Append(name).Append(":[-] ").Append(value);
        }
    }
}
