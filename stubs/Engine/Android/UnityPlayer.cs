// Stand-in for the channel SDK's Android side (not the real SDK): the Java class
// com.unity3d.player.UnityPlayer that LJSDK reaches through AndroidJavaClass. Its currentActivity is
// the SDK's activity stand-in; UnitySendMessage is how the activity answers, as on Android: the
// named method of the named GameObject's scripts is called on the main loop.
using UnityEngine;

namespace com.unity3d.player
{
    public class UnityPlayer
    {
        public static object currentActivity = new ChannelActivity();

        public static void UnitySendMessage(string obj, string method, string msg)
        {
            EngineHost.Post(() =>
            {
                GameObject go = GameObject.Find(obj);
                if (go != null) go.SendMessage(method, msg);
            });
        }
    }
}
