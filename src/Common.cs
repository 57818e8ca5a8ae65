using System;

public class Common
{
    /// <summary>
    /// Short random serial for the "t" of the messages sent before login (s001, s999).
    /// </summary>
    public static string GetSNInShort()
    {
        return Guid.NewGuid().ToString("N").Substring(0, 8);
    }
}
