/*
 * Routes each message received from the socket by its command letter and id to a command handler,
 * then reports the outcome on the comm.process.bar channel. The login ids under 'i' also fill
 * UserInfo: id 2 decodes an RC4 key from t and decrypts the body with it, while ids 1 and 3 take
 * the user id from t. Handlers return null on success or an error code, and that value is
 * broadcast with the message's sequence number.
 */
using LitJson;
using System;

public class MessageHandler
{
    //socket接受数据后Message分类处理
    public static void Handler(Message message)
    {
        char command = message.getCommand();
        string code = null;
        // Messages with command '_' are dropped before any parsing.
        if (command == '_')
        {
            return;
        }

        int id = message.getId();
        // Id 999 under 'i' closes the socket instead of being dispatched.
        if (command == 'i' && id == 999)
        {
            //time out
            LoggerHelper.Log("Server time out!");
            SocketManager.GetInstance().close();
            return;
        }
        //传过来json的内容变成map
        JsonData jsonData = message.getJsonData();
        if (jsonData == null)
        {
            return;
        }
        string raw_rc = jsonData["t"].ToString();//判断消息是不是通过rc4加密了
        string sn = jsonData["sn"].ToString();//消息的序列号
        string data = jsonData["m"].ToString();//消息内容
        if (string.IsNullOrEmpty(data))
        {
            return;
        }
        try
        {
            switch (command)
            {
                case 'i':
                    if (id == 2 && !string.IsNullOrEmpty(data))
                    {
                        // The RSA-decoded t is the RC4 key; it is stored before DecodeHex uses it
                        // on the hex body.
                        UserInfo.rc4 = RSAUtil.decode(raw_rc);
                        data = RC4.DecodeHex(data, UserInfo.rc4);
                        code = AuthCommandHandler.runTask(id, getMsgJson(data));//返回不为null时有错误
                    }
                    else if (id == 1 || id == 3)
                    {
                        code = AuthCommandHandler.runTask(id, getMsgJson(data));//登陆平台消息和分配服务器消息
                        if (code == null)
                        {
                            // The user id is taken from t only when the handler returned null, so
                            // a failed login leaves UserInfo.uid unchanged.
                            UserInfo.uid = RSAUtil.decode(raw_rc);
                            User.id = UserInfo.uid;
                        }
                    }
                    break;
                case 's':
                    code = SystemCommandHandler.runTask(id, getMsgJson(data));
                    break;
                case 'w':
                    code = SwordmanCommandHandler.runTask(id, getMsgJson(data));
                    break;
                case 'u':
                    code = UserCommandHandler.runTask(id, getMsgJson(data));
                    break;
                default:
                    break;
            }

            // Without a sequence number no broadcast is sent; code is null here on success.
            if (!string.IsNullOrEmpty(sn))
            {
                Messenger.Broadcast<string, string, string>("comm.process.bar", "COMM.SENDED", sn, code);
            }
        }
        catch (Exception e)
        {
            LoggerHelper.LogException(e);
            // Any exception during decoding or handling is reported as COMM.ERROR with an empty
            // sequence number and code.
            Messenger.Broadcast<string, string, string>("comm.process.bar", "COMM.ERROR", string.Empty, string.Empty);
        }
    }

    private static JsonData getMsgJson(string msg)
    {
        JsonData data;
        if (!string.IsNullOrEmpty(msg))
        {
            data = JsonMapper.ToObject(msg);
        }
        else
        {
            data = null;
        }

        return data;
    }
}
