/*
 * Builds the outgoing request messages for the player-character side of the game. Each static
 * factory picks a command code, packs its arguments into a small LitJson object under one- or
 * two-letter keys, and stores the serialized text in the message's m field. Most factories start
 * from CreateMessageStructureWithTokenAndNullMessage, inherited from CommandBase, and leave all
 * state alone. A few read or change the Swordman singleton or UserInfo. The three login factories
 * build the MessageStructure by hand and put an RSA-encoded identifier in t. None of these methods
 * sends anything; each returns the message for the caller to send.
 */
using UnityEngine;
using MiniJSON;
using LitJson;

public class SwordmanCommand : CommandBase
{
    public SwordmanCommand():base()
    {
    
    }

    public static MessageStructure ChangePet(int newPetid)
    { 
        MessageStructure m = CreateMessageStructureWithTokenAndNullMessage("w025");

        JsonData json = new JsonData();
        json["p"] = newPetid;
        m.m = json.ToJson();
        
        return m;
    }
    public static MessageStructure GetFlashNew()
    {
        MessageStructure m = CreateMessageStructureWithTokenAndNullMessage("w045");

        JsonData json = new JsonData();
        // The client's stored LastFlashNews value is sent as-is under t, and nothing local is
        // changed.
        json["t"] = Swordman.Instance.LastFlashNews;
        m.m = json.ToJson();
        
        return m;
    }
    public static MessageStructure AttachJewellery(int jid,int guid,int pos){
    	MessageStructure m = CreateMessageStructureWithTokenAndNullMessage("w015");
       /**
           *@param pos 插入位置，为0，1，2；
           *@param guid GearID
           *@param jid JewelleryID;
           * */
           
        JsonData json=new JsonData();
        // The argument order (jid, guid, pos) does not match the key order: p is the slot pos (0,
        // 1 or 2 per the note above), j is the jewellery id and i is the gear guid, so match by
        // key, not by position.
        json["p"]=pos;
        json["j"]=jid;
        json["i"]=guid;
        m.m=json.ToJson();        
        return m;
    }
    
    /**
     *@param type 强化类型，为pve(U+FF09，pvp(P/K),boss(B)
     **/
    public static MessageStructure EnchanceGear(int pos,int guid,int type){
    	MessageStructure m=CreateMessageStructureWithTokenAndNullMessage("w014");
    	JsonData json=new JsonData();
    	json["t"]=type;
    	json["i"]=guid;
    	json["p"]=pos;    
    	m.m=json.ToJson();    
    	return m;
    }
    public static MessageStructure JewelleryCombine(int sourceID,int vol){
    	MessageStructure m=CreateMessageStructureWithTokenAndNullMessage("w013");
    	JsonData json=new JsonData();
    	json["i"]=sourceID;
    	json["v"]=vol;
    	m.m=json.ToJson();
    	return m;
    }
    
    public static MessageStructure GetPvpTop20() {
        return CreateMessageStructureWithTokenAndNullMessage("w031");
    }
    public static MessageStructure CostSomething(int type, int cost) 
    {
        MessageStructure m = CreateMessageStructureWithTokenAndNullMessage("x999");
        JsonData json = new JsonData();
        json["t"] = type;
        json["c"] = cost;
        // Unlike the other payloads, this JSON is RC4-encoded with the key in UserInfo.rc4 and
        // sent as hex text. For example, type 1 and cost 50 serialize to {"t":1,"c":50} before
        // encoding.
        m.m =  RC4.EncodeHex(json.ToJson(), UserInfo.rc4);
        return m;
    }
    
    public static MessageStructure BuyPvpCoin() 
    {
        return CreateMessageStructureWithTokenAndNullMessage("w091");
    }

    public static MessageStructure GetPvpState(PvpState p) {
        MessageStructure m = CreateMessageStructureWithTokenAndNullMessage("w030");
        JsonData json = new JsonData();
        // A null state still yields a well-formed payload: c is set to an empty string rather than
        // left out, so the key is always present.
        if (p == null)
        {
            json["c"] = string.Empty;
        }
        else
        {
            json["c"] = p.ToJson();
        }
           
        m.m = json.ToJson();
        return m;
    }
    public static MessageStructure BuyRepoPostion() {
    	return CreateMessageStructureWithTokenAndNullMessage("w009");
    }
    
    /*
     * 购买虎牢关奖励领取次数
     * */
    public static MessageStructure BuyBossCoin() {
        return CreateMessageStructureWithTokenAndNullMessage("w007");
    }
    /**
     * 出售装备
     * */
    public static MessageStructure SellGear(string s) {
        MessageStructure m = CreateMessageStructureWithTokenAndNullMessage("w008");
        JsonData json = new JsonData();
        json["s"] = s;
        m.m = json.ToJson();
        return m;
    }

    /**
     * 更新角色名
     */
    public static MessageStructure PlayerChangeName(string newName)
    {
        MessageStructure m = CreateMessageStructureWithTokenAndNullMessage("w006");

        JsonData json = new JsonData();
        json["name"] = newName;
        m.m = json.ToJson();

        return m;
    }
    /**
     * 获取角色信息
     */
    public static MessageStructure GetPlayerInfo()
    {
        return CreateMessageStructureWithTokenAndNullMessage("w001");
    }
    public static MessageStructure GetResouceInfo() {
    	return CreateMessageStructureWithTokenAndNullMessage("w010");
    }

    /**
     * 更新角色信息
     */
    public static MessageStructure UpdatePlayerInfo(string name, int school)
    {
        MessageStructure m = CreateMessageStructureWithTokenAndNullMessage("w002");

        JsonData json = new JsonData();
        json["n"] = name;
        json["s"] = school;
        m.m = json.ToJson();

        return m;
    }
    
    public static MessageStructure SaveBattleConfig()
    {
        MessageStructure m = CreateMessageStructureWithTokenAndNullMessage("w005");
        JsonData json = new JsonData();
        // The payload comes from the singleton's current BattleAutoConfig, flattened to one string
        // by StringUtils.ArrayToString, rather than from an argument.
        json["b"] = StringUtils.ArrayToString(Swordman.Instance.BattleAutoConfig);
        m.m = json.ToJson();
        return m;
    }
    public static MessageStructure GetGearsInfo()
    {
        return CreateMessageStructureWithTokenAndNullMessage("w011");
    }

    public static MessageStructure GetEquipmentInfo()
    {
        return CreateMessageStructureWithTokenAndNullMessage("w012");
    }
    public static MessageStructure SaveSkillConfig(string config) {
        MessageStructure m = CreateMessageStructureWithTokenAndNullMessage("w022");
        JsonData json = new JsonData();
        json["s"] = config;
        m.m = json.ToJson();
        return m;
    }
    


    public static MessageStructure PetGearUp(int newGearID, int postion, int p)
    {
        MessageStructure message = CreateMessageStructureWithTokenAndNullMessage("w024");
        JsonData json = new JsonData();
        // The gear id goes out as a string while p goes out as a number, unlike GearUp, where both
        // are strings.
        json["g"] = newGearID.ToString();
        json["p"] = p;
        message.m = json.ToJson();
        return message;
    }
    public static MessageStructure GearUp(int newGearID, int postion)
    {
        MessageStructure message = CreateMessageStructureWithTokenAndNullMessage("w020");
        JsonData json = new JsonData();
        // Both values are sent as strings. For example, gear 42 in slot 3 gives
        // {"g":"42","p":"3"}, whereas SelloutGear sends g as a number.
        json["g"] = newGearID.ToString();
        json["p"] = postion.ToString();
        message.m = json.ToJson();
        return message;
    }
    public static MessageStructure SelloutGear(int newGearID)
    {
        MessageStructure message = CreateMessageStructureWithTokenAndNullMessage("w021");
        JsonData json = new JsonData();
        json["g"] = newGearID;
        message.m = json.ToJson();
        return message;
    }
    public static MessageStructure UploadPvpBattleInfo(int elo, int power, int win) 
    {
        MessageStructure message = CreateMessageStructureWithTokenAndNullMessage("w033");
        JsonData json = new JsonData();
        json["e"] = elo;
        json["p"] = power;
        json["w"] = win;
        // The opponent uid is read from Swordman.Instance.NextPvpEnemy, so that must be set before
        // this call.
        json["u"] = Swordman.Instance.NextPvpEnemy.Uid;
        message.m = json.ToJson();
        return message;
    }
    public static MessageStructure UploadBattleInfo(long nextFight,int exp,int coin,int map,int power,Gear gear)
    {
        MessageStructure message = CreateMessageStructureWithTokenAndNullMessage("w003");
        // This payload is comma-delimited text, not JSON. For example, nextFight 1000, exp 50,
        // coin 20, map 3 and power 7 give "1000,50,20,3,7".
        string jsondata = nextFight + "," + exp +"," +coin +"," + map+","+power;
        if (gear != null)
        {
            // A dropped gear is appended after a "#" separator, giving "1000,50,20,3,7#" followed
            // by the gear's ToCode() text. With no gear, the string ends after power.
            jsondata += "#" + gear.ToCode();
        }

        message.m = jsondata;
        return message;
    }
    /**
     * 喝药水
     */
    public static MessageStructure DrinkPotion(int id)
    {
        MessageStructure message = CreateMessageStructureWithTokenAndNullMessage("w016");
        JsonData json = new JsonData();
        json["i"] = id;
        json["t"] = System.DateTime.Now.Millisecond;
        message.m = json.ToJson();
        return message;
    }
    public static MessageStructure AddPetExp(int pet)
    {
        MessageStructure message = CreateMessageStructureWithTokenAndNullMessage("w023");
        JsonData json = new JsonData();
        json["p"] = pet;
        message.m = json.ToJson();
        return message;
    }
    /**
     * 改变地图
     */
    public static MessageStructure ChangePveMap(int mapid)
    {
        MessageStructure m = CreateMessageStructureWithTokenAndNullMessage("w017");
        JsonData json = new JsonData();
        json["m"] = mapid;
        m.m = json.ToJson();

        return m;
    }
    /**
     * 离线战斗
     */
    public static MessageStructure OfflineBattle(int ispaid)
    {
        MessageStructure message = CreateMessageStructureWithTokenAndNullMessage("w044");
        JsonData json = new JsonData();
        json["p"] = ispaid;
        message.m = json.ToJson();
        if (ispaid > 0)
        {
            // A paid offline battle deducts cash locally while the message is built, before any
            // server reply. The price comes from GameUtils for the current BuyFastBattleTimes and
            // is subtracted from Swordman.Instance.Cash through StringUtils.DecreaseIntValue.
            // BuyFastBattleTimes itself is not changed here.
            Swordman.Instance.Cash = StringUtils.DecreaseIntValue(Swordman.Instance.Cash, GameUtils.getInstance().GetBuyFasterBattlePrice(Swordman.Instance.BuyFastBattleTimes));

        }
        return message;
    }

    /*领取离线战斗奖励
    @param id 奖励ID
    @param battleTimes 战斗次数
    @param mapID 地图ID
    @param gears 装备列表
    @param coin 获得金币
    @param power 获得元气收益
    @param exp 获得经验

*/
    public static MessageStructure ClaimOfflineReward(string id, int battleTimes, int mapID, string gears, int coin, int power, int exp)
    {
        MessageStructure message = CreateMessageStructureWithTokenAndNullMessage("w004");
        JsonData json = new JsonData();
        json["i"] = id;
        json["b"] = battleTimes;
        json["m"] = mapID;
        // gears arrives already formatted as a string and is nested unchanged; coin, power and exp
        // use the two-letter keys co, po and ex.
        json["g"] = gears;
        json["co"] = coin;
        json["po"] = power;
        json["ex"] = exp;
        message.m = json.ToJson();
        return message;
    }
    /**
     * 社区登录
     */
    public static MessageStructure UserLoginGroup()
    {
        MessageStructure m = new MessageStructure();
        m.command = "i001";
        // Here t carries the RSA-encoded SSO id instead of a session token, and the command is set
        // directly.
        m.t = RSAUtil.encode(UserInfo.getSSOID());
        JsonData json = new JsonData();
        json["clientChannel"] = Global.CLIENT_CHANNEL_ID;
        json["ssoChannelCode"] = 2;
        json["uc"] = Global.GetUC();
        json["os"] = SystemInfo.operatingSystem;
        json["model"] = SystemInfo.deviceModel;
        json["un"] = UserInfo.getName();
        m.m = json.ToJson();
        return m;
    }
    /**
     * 游戏服务器登录
     */
    public static MessageStructure UserLoginServer()
    {
        MessageStructure m = new MessageStructure();
        m.command = "i002";
        // The uid is RSA-encoded for t, while the next line logs it in plain text.
        m.t =  RSAUtil.encode(UserInfo.uid);
        LoggerHelper.Log("login with uid:" + UserInfo.uid);
        JsonData json = new JsonData();
        json["pt"] = Global.GetUC();
        m.m = json.ToJson();
        return m;
    }
    /**
     * 渠道登录
     */
    public static MessageStructure UserLoginLJ(string str)
    {
        // str must parse as a JSON object whose channeluid, username, channelid, uid and token
        // fields are read and cast to string.
        JsonData userinfo = LitJson.JsonMapper.ToObject(str);
        MessageStructure m = new MessageStructure();
        m.command = "i003";
        m.t = RSAUtil.encode((string)userinfo["channeluid"]);
        JsonData json = new JsonData();
        json["clientChannel"] = Global.CLIENT_CHANNEL_ID;
        json["uc"] = Global.GetUC();
        json["os"] = SystemInfo.operatingSystem;
        // The model field joins the device model and screen size, e.g. a 1920 by 1080 screen gives
        // "<model>@1920*1080".
        json["model"] = SystemInfo.deviceModel + "@" + Screen.width + "*" + Screen.height;
        json["un"] = (string)userinfo["username"];
        json["pc"] = "p1569";
        json["c"] = (string)userinfo["channelid"];
        json["ui"] = (string)userinfo["uid"];
        json["token"] = (string)userinfo["token"];
        m.m = json.ToJson();
        return m;

    }
}
