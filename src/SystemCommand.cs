/*
 * Builds system-level request messages whose t is Common.GetSNInShort() rather than a user token.
 */
using UnityEngine;
using LitJson;

public class SystemCommand : CommandBase
{
    public SystemCommand() : base()
    {
    }

    public static MessageStructure getDummyMessage()
    {
         return new MessageStructure(){
            command="s999",
            m="{}",
            t=Common.GetSNInShort()
        };
    }

    public static MessageStructure GetSystemUpdateMessage()
    {
        MessageStructure ms = new MessageStructure();
        JsonData m = new JsonData();
        int version = ConfigDao.getIntValue("resource_version");
        // A stored resource_version of 0 is treated as absent, so the built-in
        // Global.GetRsourceVersion() value is sent instead.
        if (version == 0)
        {
            version = Global.GetRsourceVersion();
        }
        m["v"] = version;
        ms.command = "s001";
        ms.m = m.ToJson();
        ms.t = Common.GetSNInShort();
        return ms;
    }
}
