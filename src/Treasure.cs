using LitJson;

/// <summary>
/// Magic treasure level: table Treasure(id, lv, content). ability[school - 1] lists the
/// [abilityId, value] pairs of that school.
/// </summary>
public class Treasure
{
    public int id;
    public int lv;
    public string name;
    public string lvName;
    public int[][][] ability;

    /// <summary>
    /// JsonData array of [abilityId, value] pairs; schools outside 1..3 get school 1's.
    /// </summary>
    public JsonData getAbility(int school)
    {
        int[][] pairs = ability[school > 0 && school <= ability.Length ? school - 1 : 0];
        JsonData result = new JsonData();
        result.SetJsonType(JsonType.Array);
        foreach (int[] pair in pairs)
        {
            JsonData p = new JsonData();
            p.Add(pair[0]);
            p.Add(pair[1]);
            result.Add(p);
        }
        return result;
    }
}
