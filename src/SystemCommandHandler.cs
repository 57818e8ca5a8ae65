using System.Collections.Generic;
using System.Linq;
using LitJson;

public class SystemCommandHandler
{

    /// <summary>
    /// Only command 1 is handled; anything else returns null.
    /// </summary>
    public static string runTask(int commandID, JsonData msg)
    {
        
        switch (commandID)
        {
            case (1):
                {
                    return getInfo(msg);
                }
            default:
                break;
        }
        return null;
        
    }
    /**
     * 写入Hide_key，如果有传入的话
     * 更新本地的version信息
     */
    private static string getInfo(JsonData msg)
    {
        // "slist", "t", "v", "r", "acc", "a2" and "a456" are required, otherwise "error" is returned
        // and nothing is updated.
        if (!Global.JsonDataContainsKey(msg, new string[] { "slist", "t", "v", "r", "acc", "a2", "a456" }))
        {
            return "error";
        }
        //计算本地与服务器端的时间差
        Global.TIME_FIX = Global.getTimestamp() - int.Parse(msg["t"].ToString());

        //update lcoal server list

        JsonData slist = LitJson.JsonMapper.ToObject(msg["slist"].ToString());
        if (slist != null)
        {
            List<string> rows = new List<string>();
            for (int i = 0; i < slist.Count; i++)
            {
                rows.Add((string)slist[i]);
            }
            ServerDao.initServer(rows.ToArray());
        }

        // "a456" must hold three elements; without "h" the hide key keeps its value.
        if (Global.JsonDataContainsKey(msg, "h"))
            Global.hideKey = int.Parse(msg["h"].ToString());
        GameLanucher.GameVersion = int.Parse(msg["v"].ToString());
        GameLanucher.ResourceVersion = int.Parse(msg["r"].ToString());

        Welcome.acc = msg["acc"].ToString();

        ConfigDao.setStringValue("a2", msg["a2"].ToString());
        ConfigDao.setStringValue("a4", msg["a456"][0].ToString());
        ConfigDao.setStringValue("a5", msg["a456"][1].ToString());
        ConfigDao.setStringValue("a6", msg["a456"][2].ToString());

        return msg.ToJson();
    }
}
