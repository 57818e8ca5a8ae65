/*
 * Applies server replies for player commands to the client's game state. runTask maps a command
 * number to one static handler. Each handler reads short keys from the JsonData reply, usually
 * through TelsavanJson, and writes the results into the shared Swordman.Instance singleton. Some
 * handlers also broadcast a GameMaster response so that listeners refresh. Most handlers return an
 * empty string, but a few return a value the caller uses directly, such as raw JSON, a new balance
 * or a result field. The handlers for player info, resources, gears and equipment also bump
 * Welcome.retCount when it is already above zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;

public class SwordmanCommandHandler
{
    #region 命令标示    
    /// <summary>
    /// Command numbers that runTask switches on; each value may appear in only one case label, so
    /// adding a command means picking an unused number.
    /// </summary>
    public const int GET_PLAYER_INFO = 1;
    public const int ALERT_PLAYER_INFO = 2;
    public const int UPLOAD_BATTLE_INFO = 3;
    public const int UPLOAD_PVP_BATTLE_INFO = 33;
    public const int PLAYER_CHANGE_NAME = 6;
    public const int OFFLINE_BATTLE = 44;
    public const int GET_FLASH_NEWS = 45;
    
    public const int CLAIM_OFFLINE_REWARD = 4;
    public const int GET_RESOUCE_INFO = 10;
    public const int GET_GEARS = 11;
    public const int GET_EQUIPMENTS = 12;
    public const int ENCHANCE_GEAR = 14;
    public const int SELL_OUT_GEAR = 21;

    public const int SELL_GEARS = 8;
    public const int BUY_REPO_POSTION = 9;
    public const int GET_PVP_STATE = 30;

    public const int GET_PVP_TOP20 = 31;
    public const int BUY_PVP_COIN = 91;
    #endregion
    public SwordmanCommandHandler()
    {
        
    }


    /// <summary>
    /// Returns whatever the matching handler returns. Command 0 carries a server-side error, which
    /// is logged with its JSON and then also reported by the generic unhandled-command log below.
    /// </summary>
    public static string runTask(int commandID, JsonData msg)
    {
        switch (commandID)
        {
            case (0):
                {
                    LoggerHelper.Log("System Error: \n " + msg.ToJson());
                    break;
                }
            case (ENCHANCE_GEAR):
                {
                    return EnchanceGear(msg);
                }
            case (GET_FLASH_NEWS):
                {
                    return GetFlashNews(msg);
                }
            case (GET_PVP_TOP20):
                {
                    return GetPvpTop20(msg);
                }
            case (UPLOAD_PVP_BATTLE_INFO):
                {
                    return UploadPvpBattleInfo(msg); 
                }
            case (BUY_PVP_COIN):
                {
                    return BuyPvpCoin(msg);
                }
            // Command 7 has no named constant in this class; it routes to BuyBossCoin.
            case (7):
                {
                    return BuyBossCoin(msg);
                }
            case (GET_PVP_STATE):
                {
                    return GetPvpState(msg);
                }
            case (BUY_REPO_POSTION): 
                {
                    return BuyRepoPostion(msg);
                }
            case (SELL_GEARS): 
                {
                    return SellGears(msg);
                }
           
            case (GET_PLAYER_INFO):
                {
                    return GetPlayerInfo(msg);
                }
            case (PLAYER_CHANGE_NAME):
                {
                    return PlayerChangeName(msg);
                }
            case(OFFLINE_BATTLE):
                {
                    return OfflineBattle(msg);
                }
            case (CLAIM_OFFLINE_REWARD):
                {
                    return OfflineBattleReward(msg);
                }
            case (ALERT_PLAYER_INFO):
                {
                    return AlertPlayerInfo(msg);
                }
            case (GET_RESOUCE_INFO):
                {
                    return GetResourceInfo(msg);
                }
            case (UPLOAD_BATTLE_INFO):
                {
                    return UploadBattleInfo(msg);
                }
           
            case (GET_GEARS):
                {
                    return GetGears(msg);
                }
            case (GET_EQUIPMENTS):
                {
                    return GetEquipments(msg);
                }
            case (SELL_OUT_GEAR):
                {
                    return SellOutGear(msg);
                }
            default:
                {
                    break;
                }
        }
        // Reached for unknown commands and command 0; every other case returns.
        LoggerHelper.Log("Message Handler Error, Command Hasn't been handled. Command ID:" + commandID + " \n" + msg.ToJson());
        return string.Empty;
    }
    /// <summary>
    /// Returns the r member re-serialised as JSON text, so the ranking list is parsed by the
    /// caller, not here.
    /// </summary>
    static string GetPvpTop20(JsonData msg)
    {
        return msg["r"].ToJson();
    }
    /// <summary>
    /// r, p and c are absolute values that replace rank, power and PvP coin outright; no GameMaster
    /// broadcast is sent.
    /// </summary>
    static string UploadPvpBattleInfo(JsonData msg)
    { 
        TelsavanJson result = new TelsavanJson(msg); 
        Swordman.Instance.PvpRank = result.GetStringValue("r");
        Swordman.Instance.Power = result.GetStringValue("p");
        Swordman.Instance.PvpCoin = result.GetStringValue("c");
        return string.Empty;
    }
    /// <summary>
    /// c and p are totals after the purchase, not deltas, so they replace Cash and PvpCoin; the new
    /// PvP coin total is also returned to the caller as text.
    /// </summary>
    static string BuyPvpCoin(JsonData msg)
    {
        TelsavanJson result = new TelsavanJson(msg);
        int c = result.GetIntValue("c");
        int p = result.GetIntValue("p");
        Swordman.Instance.Cash = c.ToString();
        Swordman.Instance.PvpCoin = p.ToString();
        return p.ToString();
    }
    /// <summary>
    /// ca, co and po are costs. They are negated and applied to Cash, Coin and Power through
    /// StringUtils.IncreaseIntValue, because those fields are kept as strings. The dashboard is
    /// refreshed only after all three are updated, and s is returned as text for the caller.
    /// </summary>
    static string EnchanceGear(JsonData msg)
    {
        TelsavanJson result = new TelsavanJson(msg); 
        int s = result.GetIntValue("s");
        int ca = result.GetIntValue("ca");
        int co = result.GetIntValue("co");
        int po = result.GetIntValue("po");
        Swordman.Instance.Cash = StringUtils.IncreaseIntValue(Swordman.Instance.Cash, -ca);
        Swordman.Instance.Coin = StringUtils.IncreaseIntValue(Swordman.Instance.Coin, -co);
        Swordman.Instance.Power = StringUtils.IncreaseIntValue(Swordman.Instance.Power, -po);
        GameMaster.BorcastGameMaster(GameMaster.MasterResponse.RefreshDashBoard); 
        return s.ToString();
    }
    /// <summary>
    /// Merges the p list of opponents into Swordman.Instance.PvpEnemys, keyed by uid. Each added
    /// entry is visible to isHavePvp on the next iteration, so a uid repeated within one reply is
    /// added only once. Entries already present from earlier replies are kept, not replaced by the
    /// new data.
    /// </summary>
    static string GetPvpState(JsonData msg)
    {
        TelsavanJson result = new TelsavanJson(msg);
        string p = result.GetTelsavanJson("p").ToJsonString();
        PvpState[] pvpEnemys = LitJson.JsonMapper.ToObject<PvpState[]>(p);
        foreach (PvpState pvpEnemy in pvpEnemys)
        { 
            if (!isHavePvp(pvpEnemy.uid))
            {
                Swordman.Instance.PvpEnemys.Add(pvpEnemy);
            }
        }

        return string.Empty;
    }
    /// <summary>
    /// Linear scan of the current opponent list, so each merge check costs one pass over the list
    /// per incoming entry.
    /// </summary>
    static bool isHavePvp(int uid)
    {
        foreach (PvpState p in Swordman.Instance.PvpEnemys)
        {
            if (p.uid == uid)
                return true;
        }
        return false;
    }
    /// <summary>
    /// Both values are absolute: c replaces Cash and p becomes the new gear capacity.
    /// </summary>
    static string BuyRepoPostion(JsonData msg)
    {
        TelsavanJson result = new TelsavanJson(msg);
        int c = result.GetIntValue("c");
        int p = result.GetIntValue("p");
        Swordman.Instance.Cash = c.ToString();
        Swordman.Instance.MaxGearCount = p.ToString();
        return string.Empty;
    }
     
    /// <summary>
    /// c is the coin total after the sale and replaces Coin outright, unlike SellOutGear, which
    /// adds its amount.
    /// </summary>
    static string SellGears(JsonData msg)
    {
        TelsavanJson result = new TelsavanJson(msg);
        int c = result.GetIntValue("c"); 
        Swordman.Instance.Coin = c.ToString();
        GameMaster.BorcastGameMaster(GameMaster.MasterResponse.RefreshDashBoard);
        return string.Empty;
    }


    /// <summary>
    /// Maps the whole reply onto OfflineReward and keeps it only when its i field is non-empty, so
    /// a reply without i leaves any earlier reward in place. The OfflineBattle broadcast goes out
    /// before BuyFastBattleTimes is incremented, so listeners see the old count. The increment
    /// happens on every reply, whether or not a reward was stored.
    /// </summary>
    static string OfflineBattle(JsonData msg)
    {  
        OfflineReward offlineReward = LitJson.JsonMapper.ToObject<OfflineReward>(msg.ToJson());

        if (!string.IsNullOrEmpty(offlineReward.i))
        {
            Swordman.Instance.OfflineReward = offlineReward;
        }
        GameMaster.BorcastGameMaster(GameMaster.MasterResponse.OfflineBattle); 
        Swordman.Instance.BuyFastBattleTimes = Swordman.Instance.BuyFastBattleTimes + 1;
        return string.Empty;
    }
    /// <summary>
    /// Returns the r field as text and changes no local state; PlayerChangeName below works the
    /// same way.
    /// </summary>
    static string BuyBossCoin(JsonData msg)
    {
        TelsavanJson result = new TelsavanJson(msg);

        return result.GetStringValue("r");
    }
    static string PlayerChangeName(JsonData msg)
    {
        TelsavanJson result = new TelsavanJson(msg);

        return result.GetStringValue("r");
    }

    /// <summary>
    /// Adds the offline gains ex, co and po to Exp, Coin and Power, then unpacks any gear codes
    /// from g.
    /// </summary>
    static string OfflineBattleReward(JsonData msg)
    { 
        TelsavanJson result = new TelsavanJson(msg);
        int ex = result.GetIntValue("ex");
        int co = result.GetIntValue("co");
        int po = result.GetIntValue("po");
        string g = result.GetStringValue("g");


        Swordman.Instance.Exp = StringUtils.IncreaseIntValue(Swordman.Instance.Exp, ex);
        Swordman.Instance.Coin = StringUtils.IncreaseIntValue(Swordman.Instance.Coin, co);
        Swordman.Instance.Power = StringUtils.IncreaseIntValue(Swordman.Instance.Power, po);

        if (!string.IsNullOrEmpty(g))
        {
            // g is a '#'-separated list; for example "A#B#" splits into "A", "B" and a trailing
            // empty piece, which the check below skips.
            string[] gearCodes = g.Split('#');
            foreach (string gc in gearCodes)
            {
                if (string.IsNullOrEmpty(gc))
                {
                    continue;
                }
                Gear gear = Gear.RecoverFromCode(gc);
                // Materials numbered below 4 go to the gear list. Of the rest, only Baoshi, Danyao
                // and Xiancao become single jewellery items, and any other material is dropped.
                if ((int)gear.Material < 4)
                {
                    Swordman.Instance.Gears.Add(gear);
                }
                else
                {
                    if (gear.Material == GameUtils.Material.Baoshi || gear.Material == GameUtils.Material.Danyao || gear.Material == GameUtils.Material.Xiancao)
                        Swordman.Instance.AddJewellery(gear.GearID.ToString(), 1);
                }
            }
        }

        // CheckGameLevel is raised before RefreshDashBoard, and both come after Exp has already
        // been increased above.
        GameMaster.BorcastGameMaster(GameMaster.MasterResponse.CheckGameLevel);
        GameMaster.BorcastGameMaster(GameMaster.MasterResponse.RefreshDashBoard);

        return string.Empty;
    }

    static string GetEquipments(JsonData msg)
    {
        // The counter is bumped only once it has been started (above zero); a zero count stays
        // zero. The same rule applies in GetGears, GetResourceInfo and GetPlayerInfo.
        if (Welcome.retCount > 0)
            Welcome.retCount++;

        TelsavanJson result = new TelsavanJson(msg);
        JsonData eq = result.GetJsonData("eq");

        // Reads slot keys "1" through "13", since the loop stops below ENCHANCE_GEAR, which is 14.
        // Empty codes are skipped, and each filled slot is added to Swordman.Instance.Equip under
        // its id string.
        for (int i = 1; i < ENCHANCE_GEAR; i++)
        {
            string id = i.ToString();
            // Each slot key is indexed directly, so all thirteen keys are expected in eq even when
            // a slot's code is empty.
            string code = eq[id].ToString();
            if (string.IsNullOrEmpty(code))
            {
                continue;
            }
            Swordman.Instance.Equip.Add(id, code);
        }
        return string.Empty;
    }
    static string GetGears(JsonData msg)
    {
        if (Welcome.retCount > 0)
            Welcome.retCount++;

        TelsavanJson result = new TelsavanJson(msg);
        string g = result.GetStringValue("g");
        if (!string.IsNullOrEmpty(g))
        {
            string[] gearCodes = g.Split('#');
            foreach (string gc in gearCodes)
            {
                if (string.IsNullOrEmpty(gc))
                {
                    continue;
                }  
                // Unlike OfflineBattleReward, every decoded gear is added here regardless of its
                // material.
                Gear gear = Gear.RecoverFromCode(gc); 
                Swordman.Instance.Gears.Add(gear); 
            }
        }

        // The j dictionary replaces Items wholesale rather than merging, so any jewellery not
        // listed in this reply is absent afterwards.
        Dictionary<string, int> jewellery = LitJson.JsonMapper.ToObject<Dictionary<string, int>>(result.GetJsonData("j").ToJson());
        Swordman.Instance.Items = jewellery;
        return string.Empty;
    }

    static string SellOutGear(JsonData msg)
    {
        TelsavanJson result = new TelsavanJson(msg);
        // p is an amount added to the current Coin, not a new total.
        int p = result.GetIntValue("p");
        Swordman.Instance.Coin = StringUtils.IncreaseIntValue(Swordman.Instance.Coin, p);
        return string.Empty;
    }

    /// <summary>
    ///获取用户资源信息
    /// </summary>
    /// <param name="msg"></param>
    static string GetResourceInfo(JsonData msg)
    {
        if (Welcome.retCount > 0)
            Welcome.retCount++;

        // Every resource arrives as an absolute value and overwrites the local one; tb and tf are
        // the only counters stored as integers.
        TelsavanJson result = new TelsavanJson(msg);
        Swordman.Instance.Cash = result.GetStringValue("ca");
        Swordman.Instance.Coin = result.GetStringValue("co");
        Swordman.Instance.Power = result.GetStringValue("po");
        Swordman.Instance.BossCoin = result.GetStringValue("bc");
        Swordman.Instance.PvpCoin = result.GetStringValue("pv");
        Swordman.Instance.PvpRank = result.GetStringValue("pr");
        Swordman.Instance.Vip = result.GetStringValue("pd"); 

        Swordman.Instance.Transmigration = result.GetStringValue("t");
        Swordman.Instance.Meridians = result.GetStringValue("m");
        Swordman.Instance.Godpoint = result.GetStringValue("gp");

        Swordman.Instance.BuyBossCoinTimes = result.GetIntValue("tb");
		Swordman.Instance.BuyFastBattleTimes = result.GetIntValue("tf");
        return string.Empty;
    }

    static string AlertPlayerInfo(JsonData msg)
    { 
        return string.Empty;
    }

    static string UploadBattleInfo(JsonData msg)
    {  
        TelsavanJson result = new TelsavanJson(msg);
        // g holds at most one gear code here, not a '#'-separated list.
        string g = result.GetStringValue("g");
        if (!string.IsNullOrEmpty(g))
        {
            Gear gear = Gear.RecoverFromCode(g);
            // The material cutoff here is below 5, one higher than in OfflineBattleReward, so
            // material 4 counts as gear on this path.
            if ((int)gear.Material < 5)
            {
                Swordman.Instance.Gears.Add(gear);
            }
            else 
            {
                if (gear.Material == GameUtils.Material.Baoshi || gear.Material == GameUtils.Material.Xiancao || gear.Material == GameUtils.Material.Danyao)
                    Swordman.Instance.AddJewellery(gear.GearID.ToString(), 1);
            }            
        }
        int stg = result.GetIntValue("stg");
        // A positive stg becomes the new Step, and StoryMode is broadcast only in that case.
        if (stg > 0)
        {
            Swordman.Instance.Step = stg.ToString();
            GameMaster.BorcastGameMaster(GameMaster.MasterResponse.StoryMode);
        } 
        return string.Empty;
    }
    /// <summary>
    /// 获取用户信息
    /// </summary>
    /// <param name="msg"></param>
    static string GetPlayerInfo(JsonData msg)
    {
        if (Welcome.retCount > 0)
            Welcome.retCount++;

		LoggerHelper.Log ("Got Player Info: " + msg.ToJson ());
        // p, sl and cfg are nested objects. Profile fields come from p, cfg's a is parsed as an
        // int array for auto-battle, and sl supplies the skill config, extra skills and the
        // selected skill.
        TelsavanJson result = new TelsavanJson(msg);
        TelsavanJson profile = result.GetTelsavanJson("p");
        TelsavanJson skillInfo = result.GetTelsavanJson("sl");
        TelsavanJson cfg = result.GetTelsavanJson("cfg");


        Swordman.Instance.ScreemName = profile.GetStringValue("sn");
        Swordman.Instance.School = profile.GetStringValue("sc");
        Swordman.Instance.Exp = profile.GetStringValue("e");
        Swordman.Instance.MapID = profile.GetIntValue("m");
        Swordman.Instance.Step = profile.GetStringValue("p"); ;
        Swordman.Instance.Root = profile.GetStringValue("r");
        Swordman.Instance.Soul = profile.GetStringValue("so");
        Swordman.Instance.Uid = profile.GetStringValue("uid");
        Swordman.Instance.MaxGearCount = profile.GetStringValue("mg");
        Swordman.Instance.BattleAutoConfig = StringUtils.StringToIntArray(cfg.GetStringValue("a"));   //自动战斗设置

        //技能设置
        Swordman.Instance.Skills.SkillConfig = LitJson.JsonMapper.ToObject<string[]>(skillInfo.GetJsonData("s").ToJson());
        Swordman.Instance.Skills.ExtSkill = LitJson.JsonMapper.ToObject<int[]>(skillInfo.GetJsonData("e").ToJson());
        Swordman.Instance.Skills.Selected = skillInfo.GetIntValue("ed");

        // m and pt, with its petList, petExp, pet and petEquips members, are indexed without a
        // presence check, unlike t and ttl.
        Swordman.Instance.Jinmai = LitJson.JsonMapper.ToObject<int[]>(msg["m"].ToJson());

        Swordman.Instance.AlchemyExp = profile.GetStringValue("de");

        if (Global.JsonDataContainsKey(msg, "t"))
        {
            Swordman.Instance.treasure = msg["t"];


        }

        if (Global.JsonDataContainsKey(msg, "ttl"))
        {
            // vipTtl becomes an absolute time: the current server timestamp plus the ttl value
            // from the reply.
            Swordman.Instance.vipTtl = Global.getServerTimestamp()+StringUtils.GetIntValue(msg["ttl"].ToString());
        }


        Swordman.Instance.Pets.petList = LitJson.JsonMapper.ToObject<int[]>(msg["pt"]["petList"].ToJson());
        Swordman.Instance.Pets.petExp = LitJson.JsonMapper.ToObject<int[]>(msg["pt"]["petExp"].ToJson());
        Swordman.Instance.Pets.p = StringUtils.GetIntValue(msg["pt"]["pet"].ToString());
        Swordman.Instance.Pets.petEquips = LitJson.JsonMapper.ToObject<string[]>(msg["pt"]["petEquips"].ToJson());

        string ep = result.GetStringValue("ep");
        // ep is parsed into an int array whose positions map in order to twelve extended stats.
        // For example, a three-entry array sets only ExtMinDex, ExtMaxDex and ExtHp and leaves the
        // other stats as they were. Entries past index 11 are ignored.
        int[] extPower = StringUtils.StringToIntArray(ep);

        for (int i = 0; i < extPower.Length; i++)
        {
            switch (i)
            {
                case (0):
                    {
                        Swordman.Instance.ExtPower.ExtMinDex = extPower[i].ToString();
                        break;
                    }
                case (1):
                    {
                        Swordman.Instance.ExtPower.ExtMaxDex = extPower[i].ToString();
                        break;
                    }
                case (2):
                    {
                        Swordman.Instance.ExtPower.ExtHp = extPower[i].ToString();
                        break;
                    }
                case (3):
                    {
                        Swordman.Instance.ExtPower.ExtSpeed = extPower[i].ToString();
                        break;
                    }
                case (4):
                    {
                        Swordman.Instance.ExtPower.ExtSkill = extPower[i].ToString();
                        break;
                    }
                case (5):
                    {
                        Swordman.Instance.ExtPower.ExtAtk = extPower[i].ToString();
                        break;
                    }
                case (6):
                    {
                        Swordman.Instance.ExtPower.ExtDef = extPower[i].ToString();
                        break;
                    }
                case (7):
                    {
                        Swordman.Instance.ExtPower.ExtStamina = extPower[i].ToString();
                        break;
                    }
                case (8):
                    {
                        Swordman.Instance.ExtPower.ExtCrt = extPower[i].ToString();
                        break;
                    }
                case (9):
                    {
                        Swordman.Instance.ExtPower.ExtDodge = extPower[i].ToString();
                        break;
                    }
                case (10):
                    {
                        Swordman.Instance.ExtPower.ExtHit = extPower[i].ToString();
                        break;
                    }
                case (11):
                    {
                        Swordman.Instance.ExtPower.ExtPvp = extPower[i].ToString();
                        break;
                    }
                default:
                    break;
            }
        }

        return string.Empty;
    }

    static string GetFlashNews(JsonData msg)
    {
        // Each news entry needs both f and n to be queued; entries missing either key are skipped
        // without logging.
        JsonData news = msg["n"];
        for (int i = 0; i < news.Count; i++)
        {
            TelsavanJson data = new TelsavanJson(news[i]);
            if (data.IsKeyExist("f") && data.IsKeyExist("n"))
            {
                FlashNews f = new FlashNews();
                f.from = data.GetStringValue("f"); 
                f.content = data.GetStringValue("n");
                Swordman.Instance.FlashNews.Enqueue(f);
            }
        }


        TelsavanJson result = new TelsavanJson(msg);
        // m is the mail count and t marks the latest news; both are stored only after the queue
        // has been filled.
        Swordman.Instance.MailCount = result.GetIntValue("m");
        Swordman.Instance.LastFlashNews =  result.GetIntValue("t");
        return string.Empty;
    }
}
