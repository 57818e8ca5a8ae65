using System.Collections.Generic;

/// <summary>
/// Milestone stage: table Roads(main, sub, content). rule/n decide when it can be claimed
/// (RoadList.isFull); item holds [typeId, value] rewards (200 meridians, 202 coin, 203 power,
/// 205 cash).
/// </summary>
public class Roads
{
    public int main;
    public int sub;
    public string icon;
    public string name;
    public string comment;
    public int rule;
    public int n;
    public List<int[]> item = new List<int[]>();
}
