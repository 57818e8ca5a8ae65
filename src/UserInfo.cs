using UnityEngine;

/// <summary>
/// Login state. uid, token, tokenVaild and rc4 belong to the session; the SSO channel, SSO id, name
/// and push state are kept in PlayerPrefs (the setters write them, save() flushes them to disk).
/// </summary>
public class UserInfo
{
    private const string SSO_CHANNEL = "user.sso.channel";
    private const string SSO_ID = "user.sso.id";
    private const string NAME = "user.name";
    private const string PUSH_OFF = "user.push.off";

    public static string uid;
    public static string token;
    public static int tokenVaild;
    public static string rc4;

    public static string name
    {
        get { return PlayerPrefs.GetString(NAME); }
        set { PlayerPrefs.SetString(NAME, value ?? string.Empty); }
    }

    public static string getToken()
    {
        return token;
    }

    public static string getRc4Code()
    {
        return rc4;
    }

    public static string getSSOID()
    {
        return PlayerPrefs.GetString(SSO_ID);
    }

    public static bool isSSOIDNull()
    {
        return string.IsNullOrEmpty(getSSOID());
    }

    public static bool isUidNull()
    {
        return string.IsNullOrEmpty(uid);
    }

    public static string getName()
    {
        return name;
    }

    /// <summary>
    /// Push reminders are on unless turned off (a missing key reads as 0).
    /// </summary>
    public static bool getPushState()
    {
        return PlayerPrefs.GetInt(PUSH_OFF) == 0;
    }

    public static void setSSOChannel(int channel)
    {
        PlayerPrefs.SetInt(SSO_CHANNEL, channel);
    }

    public static void setSSOID(string ssoid)
    {
        PlayerPrefs.SetString(SSO_ID, ssoid ?? string.Empty);
    }

    public static void setName(string name)
    {
        UserInfo.name = name;
    }

    public static void save()
    {
        PlayerPrefs.Save();
    }
}
