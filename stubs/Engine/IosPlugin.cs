// Stand-in for the game's iOS native plugin (not the real plugin): the two calls GameLanucher makes
// on iOS only log here.
using UnityEngine;

public static class IosPlugin
{
    public static void RedirectToUpdatePage(string appId)
    {
        Debug.Log("IosPlugin stand-in: RedirectToUpdatePage " + appId);
    }

    public static void NoCloud(string path)
    {
        Debug.Log("IosPlugin stand-in: NoCloud " + path);
    }
}
