using System;
using System.Globalization;

/// <summary>
/// Lenient helpers for the numbers that the player model keeps as strings.
/// </summary>
public class StringUtils
{
    /// <summary>
    /// 0 for null, empty or unparsable text; a decimal value is truncated.
    /// </summary>
    public static int GetIntValue(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return 0;
        }
        int i;
        if (int.TryParse(value.Trim(), out i))
        {
            return i;
        }
        double d;
        if (double.TryParse(value.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out d) && Math.Abs(d) < int.MaxValue)
        {
            return (int)d;
        }
        return 0;
    }

    public static float GetFloatValue(string value)
    {
        float f;
        if (!string.IsNullOrEmpty(value) && float.TryParse(value.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out f))
        {
            return f;
        }
        return 0f;
    }

    public static string IncreaseIntValue(string value, int delta)
    {
        return (GetIntValue(value) + delta).ToString();
    }

    public static string DecreaseIntValue(string value, int delta)
    {
        return (GetIntValue(value) - delta).ToString();
    }

    public static int DecreaseIntValueToInt(string value, int delta)
    {
        return GetIntValue(value) - delta;
    }

    public static string ArrayToString(int[] array)
    {
        return string.Join(",", Array.ConvertAll(array, x => x.ToString()));
    }

    /// <summary>
    /// Splits on ','; an empty string gives an empty array.
    /// </summary>
    public static int[] StringToIntArray(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return new int[0];
        }
        return Array.ConvertAll(value.Split(','), GetIntValue);
    }
}
