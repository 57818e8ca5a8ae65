// Stand-in for the channel SDK's Android activity (not the real SDK): the methods LJSDK calls on
// UnityPlayer.currentActivity. Answers go back through UnityPlayer.UnitySendMessage to the
// "ApplicationInit" GameObject, which carries LJSDK. Sign-in accepts any non-empty customparams as
// the account; billing always answers unpaid (onPayFail).
using System;
using System.Text;
using ImmortalSoul;
using UnityEngine;

namespace com.unity3d.player
{
    public class ChannelActivity
    {
        private const string Receiver = "ApplicationInit";
        private const string ChannelId = "0";
        private const string ChannelLabel = "standin";

        public void Login(string customparams)
        {
            if (string.IsNullOrEmpty(customparams))
            {
                UnityPlayer.UnitySendMessage(Receiver, "onLoginFailed", "empty customparams");
                return;
            }
            // One account per customparams: the channel's uid is a stable number made from it.
            string hash = Md5(customparams);
            string uid = Convert.ToUInt32(hash.Substring(0, 8), 16).ToString();
            string json = "{" + Pair("username", customparams) + "," + Pair("uid", uid) + ","
                + Pair("channelid", ChannelId) + "," + Pair("productcode", "p1569") + ","
                + Pair("token", Md5(customparams + ":" + uid)) + "," + Pair("channeluid", ChannelId + "_" + uid) + ","
                + Pair("customparams", customparams) + "," + Pair("channellabel", ChannelLabel) + "}";
            UnityPlayer.UnitySendMessage(Receiver, "onLoginSuccess", json);
        }

        // The callback URL is never dialled.
        public void pay(int total, string unitName, int count, string callbackInfo, string callbackUrl)
        {
            Debug.Log("channel SDK stand-in: pay " + total + " for " + unitName + " answered unpaid");
            UnityPlayer.UnitySendMessage(Receiver, "onPayFail", "unpaid");
        }

        public void setExtData(string id, string roleId, string roleName, int roleLevel, int zoneId, string zoneName, int balance, int vip, string partyName)
        {
            Debug.Log("channel SDK stand-in: setExtData " + id + " role " + roleId + " " + roleName + " lv" + roleLevel + " zone " + zoneId);
        }

        public void showToast(string info)
        {
            Debug.Log("channel SDK stand-in: toast " + info);
        }

        // The channel has no exit dialog of its own: the game shows its own.
        public void exit()
        {
            UnityPlayer.UnitySendMessage(Receiver, "onNo3rdExiterProvide", string.Empty);
        }

        public void releaseResource()
        {
            Debug.Log("channel SDK stand-in: releaseResource");
        }

        private static string Pair(string key, string value)
        {
            StringBuilder sb = new StringBuilder("\"" + key + "\":\"");
            foreach (char c in value)
            {
                if (c == '"' || c == '\\') sb.Append('\\').Append(c);
                else if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                else sb.Append(c);
            }
            return sb.Append('"').ToString();
        }

        private static string Md5(string text)
        {
            return ResmgrNative.Md5(Encoding.UTF8.GetBytes(text));
        }
    }
}
