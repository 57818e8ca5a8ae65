/*
 * Interprets the decoded body of an 'i' message for commands 1, 2 and 3 and returns null on
 * success or "login_error" on failure. Command 2 also stores the name, token and token validity in
 * UserInfo.
 */
using LitJson;

public class AuthCommandHandler
{
    public static string runTask(int commandID, JsonData msg)
    {
        // Ids other than 1, 2 and 3 fall through to a null return, which the caller treats the
        // same as success.
        switch (commandID)
        {
            case 1:
                return loginGroup(msg);
            case 2:
                return loginServer(msg);
            case 3:
                return loginLJ(msg);
        }
        //如果COMMAND_ID没有对应的Command处理器
        return null;
    }
    //登录平台登录消息的解析
    private static string loginGroup(JsonData msg)
    {
        //ret返回字段判断是否已经登录
        if (!Global.JsonDataContainsKey(msg, "ret") || msg["ret"].ToString() != "0")
        {
            return "login_error";
        }
        return null;
    }

    //登录在线服务器消息解析
    private static string loginServer(JsonData msg)
    {
        //服务端返回的string
        if (!Global.JsonDataContainsKey(msg, "n") || !Global.JsonDataContainsKey(msg, "token") || !Global.JsonDataContainsKey(msg, "tvaild"))
        {
            return "login_error";
        }
        UserInfo.name = msg["n"].ToString();
        UserInfo.token = msg["token"].ToString();//以后消息都带有这个token确认身份
        // tvaild is added to the stored value rather than replacing it, so 100 already stored plus
        // 50 received gives 150.
        UserInfo.tokenVaild = UserInfo.tokenVaild + (int)msg["tvaild"];
        return null;
    }

    //登录聊天服务器处理
    private static string loginLJ(JsonData msg)
    {
        //返回是否成功？
        if (!Global.JsonDataContainsKey(msg, "ret") || msg["ret"].ToString() != "0")
        {
            return "login_error";
        }
        return null;
    }
}
