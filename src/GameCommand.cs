/*
 * Builds the battle start, battle end and inspire requests (g001, g002, g003). Each sets the token
 * directly and packs its arguments under one-letter JSON keys. It then RC4-encodes that JSON with
 * the user's RC4 code before placing it in m, unlike the plain-JSON builders in the other command
 * classes.
 */
using LitJson;

public class GameCommand : CommandBase
{
    /// <summary>
    /// 发送战斗开启消息
    /// </summary>
    /// <returns>MessageStructure</returns>
    public static MessageStructure BeferMatch(int type, string param, string crew)
    {
        MessageStructure messageStructure = new MessageStructure();
        messageStructure.command = "g001";
        messageStructure.t = UserInfo.getToken();
        JsonData data = new JsonData();
        data["t"] = type;
        data["p"] = param;
        data["c"] = crew;
        // The JSON is logged before encoding, so the log shows the readable payload while m
        // carries the encoded one.
        LoggerHelper.Log(data.ToJson());
        messageStructure.m = RC4.encode(data.ToJson(), UserInfo.getRc4Code());

        return messageStructure;
    }

    /// <summary>
    /// 发送战斗结束消息
    /// </summary>
    /// <returns>MessageStructure</returns>
    public static MessageStructure AfterMatch(int type, int result, int star)
    {
        MessageStructure messageStructure = new MessageStructure();
        messageStructure.command = "g002";
        messageStructure.t = UserInfo.getToken();
        JsonData data = new JsonData();
        data["t"] = type;
        data["r"] = result;
        // The star count travels under the key e, not s.
        data["e"] = star;
        messageStructure.m = RC4.encode(data.ToJson(), UserInfo.getRc4Code());

        return messageStructure;
    }

    public static MessageStructure Inspire(int type, int way)
    {
        MessageStructure messageStructure = new MessageStructure();
        messageStructure.command = "g003";
        messageStructure.t = UserInfo.getToken();
        JsonData data = new JsonData();
        data["t"] = type;
        data["w"] = way;
        messageStructure.m = RC4.encode(data.ToJson(), UserInfo.getRc4Code());

        return messageStructure;
    }
}
