using System.Collections.Generic;

/// <summary>
/// Bag order: higher class first, then higher level, then template id and guid.
/// </summary>
public class GearCompare : IComparer<Gear>
{
    public int Compare(Gear x, Gear y)
    {
        int c = ((int)y.GearClass).CompareTo((int)x.GearClass);
        if (c == 0)
        {
            c = y.Gearlv.CompareTo(x.Gearlv);
        }
        if (c == 0)
        {
            c = x.GearID.CompareTo(y.GearID);
        }
        if (c == 0)
        {
            c = x.Guid.CompareTo(y.Guid);
        }
        return c;
    }
}
