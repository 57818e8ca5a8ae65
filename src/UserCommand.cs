/*
 * Builds requests for user features, each returned as a MessageStructure whose m holds serialized
 * LitJson text or an empty string. Most start from the CommandBase token helper. MailInfo,
 * ReciveMail and AcupointUpgrade instead set t from UserInfo.getToken() and set the command code
 * directly. Some payloads also pull in shared values, such as Shop.storeType or
 * Global.getServerTimestamp(). One method, changeTreasure, writes into the JsonData its caller
 * passes in.
 */
using LitJson;

public class UserCommand : CommandBase
{

    public UserCommand() : base()
    {
    }

    /// <summary>
    /// 邮件
    /// </summary>
    public static MessageStructure MailInfo()
    {
        return new MessageStructure() { t = UserInfo.getToken(), command = "u001", m = string.Empty };
    }
    public static MessageStructure ReciveMail(string gift,JsonData gear)
    {
        MessageStructure m = new MessageStructure();
        m.t = UserInfo.getToken();
        m.command = "u002";
        JsonData json = new JsonData();
        json["g"] = gift;
        // The gear JsonData is nested as a JSON value under ge, not as a string, while gift goes
        // under g as text.
        json["ge"] = gear;
        m.m = json.ToJson();
        return m;
    }
    /**
     * 经脉祈愿
     * 
     */
    public static MessageStructure MeridiansInfo(int id)
    {
        // The command code is built from id, e.g. id 3 gives "u003", so the argument selects which
        // u-command is sent.
        MessageStructure m = CreateMessageStructureWithTokenAndNullMessage("u00" + id);
        m.m = string.Empty;
        return m;
    }
    /**
     * 经脉强化
     * 
     */
    public static MessageStructure AcupointUpgrade(int acupointId)
    {
        MessageStructure m = new MessageStructure();
        m.t = UserInfo.getToken();
        m.command = "u004";
        JsonData json = new JsonData();
        json["id"] = acupointId;
        m.m = json.ToJson();
        return m;
    }


    /**
     * 炼金术
     */
    public static MessageStructure alchemy(int type)
    {
        MessageStructure m = CreateMessageStructureWithTokenAndNullMessage("u006");
        JsonData json = new JsonData();
        json["t"] = type;
        m.m = json.ToJson();
        return m;
    }
    /**
     *炼金术状态 
     */
    public static MessageStructure alchemyStatus(int s)
    {
        MessageStructure m = CreateMessageStructureWithTokenAndNullMessage("u007");
        JsonData json = new JsonData();
        json["s"] = s;
        m.m = json.ToJson();
        return m;
    }
    /**
     * 炼金术速度提升
     */
    public static MessageStructure alchemyUseCash(int type)
    {
        MessageStructure m = CreateMessageStructureWithTokenAndNullMessage("u008");
        JsonData json = new JsonData();
        json["t"] = type;
        // now is stamped with Global.getServerTimestamp() at build time, so the request carries
        // server time.
        json["now"] = Global.getServerTimestamp();
        m.m = json.ToJson();
        return m;

    }
    /**
     * 买东西
     */
    public static MessageStructure buyGoods(int lid, int price, int rid, Gear g, string name)
    {
        MessageStructure m = CreateMessageStructureWithTokenAndNullMessage("u009");
        JsonData json = new JsonData();
        json["l"] = lid;
        // The store type is read from the static Shop.storeType instead of being passed in, so it
        // reflects whatever value is set there when this runs.
        json["s"] = Shop.storeType;
        json["p"] = price;
        json["r"] = rid;
        json["n"] = name;
        // g must be non-null, since its ToCode() result is sent under g.
        json["g"] = g.ToCode();
        m.m = json.ToJson();
        return m;
    }

    /*
     * 取得脉络信息
     * */
    public static MessageStructure RoadsInfo()
    {
        return CreateMessageStructureWithTokenAndNullMessage("u010");
    }
    /*
     * 收取脉络奖励
     * @param r 脉络
     * */
    public static MessageStructure getRoadsReward(Roads r) {
        MessageStructure m = CreateMessageStructureWithTokenAndNullMessage("u011");
         JsonData json = new JsonData();
         // Only the main and sub fields of the Roads object are sent, under m and s.
         json["m"] = r.main;
         json["s"] = r.sub;
        m.m = json.ToJson();
        return m;
    }
    /*
     * 获取任务练气信息
     * */
    public static MessageStructure getTreasure(){
    	return CreateMessageStructureWithTokenAndNullMessage("u012");
    }
    /*
     * 修改任务修炼场次
     */
    public static MessageStructure changeTreasure(JsonData data){
    	MessageStructure m=CreateMessageStructureWithTokenAndNullMessage("u013");
    	// The caller's JsonData is changed in place: t1 is added, or overwritten, with the server
    	// timestamp, and that same object is serialized. The caller therefore sees the t1 key
    	// afterwards.
    	data["t1"]=Global.getServerTimestamp();
    	m.m=data.ToJson();
    	return m;
    }
    
    /*
     * 修炼奖励计算
     * 修炼类型用数据1表示
     */
    public static MessageStructure xiulianUpdate(int[] result,int type)
    {
        MessageStructure m = CreateMessageStructureWithTokenAndNullMessage("u016");
        JsonData json = new JsonData();
        // Round-tripping the int array through JSON text turns it into a JsonData array, so r
        // nests as a JSON list; e.g. {1,2,3} becomes [1,2,3] rather than a quoted string.
        json["r"] = LitJson.JsonMapper.ToObject<JsonData>(LitJson.JsonMapper.ToJson(result));

        json["t"] = type;
        m.m = json.ToJson();
        return m;

    }
    /**
     * 双修结束
     * */
    public static MessageStructure endShuangxiu(){
    	MessageStructure ms=CreateMessageStructureWithTokenAndNullMessage("u015");
    	// m is set to an empty string, not an empty JSON object, just as in matching below.
    	ms.m=string.Empty;
    	return ms;
    }
    /**
     * 匹配双修对方
     * */
    public static MessageStructure matching(){
    	MessageStructure ms=CreateMessageStructureWithTokenAndNullMessage("u014");
    	ms.m=string.Empty;
    	return ms;
    }

    public static MessageStructure sendMsg(string content)
    {
        MessageStructure ms = CreateMessageStructureWithTokenAndNullMessage("u017");
        JsonData json = new JsonData();
        // The chat text is sent as given under m.
        json["m"] = content;
        ms.m = json.ToJson();
        return ms;
    }
    public static MessageStructure voucher(string voucherCode)
    {
        MessageStructure ms = CreateMessageStructureWithTokenAndNullMessage("u018");
        JsonData json = new JsonData();
        // The voucher code is sent as entered under s, with no trimming or checking here.
        json["s"] = voucherCode;
        ms.m = json.ToJson();
        return ms;
    }
}
