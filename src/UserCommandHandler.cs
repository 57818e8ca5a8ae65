/*
 * Applies server replies for user commands to client state. runTask picks a handler by command
 * number, with 10/11 and 12/13 each sharing one handler, and every path returns null. Handlers
 * write into Swordman.Instance or into static fields on MeridiansUpgrade, Alchemy, Xiulian and
 * PlayerInfo, or they call PaymentDao and MailDao. Most handlers act only when the reply's ret is
 * 0. Several store the reply in a static result field before checking it, so failures are kept
 * too.
 */
using LitJson;


public class UserCommandHandler
{

    public UserCommandHandler()
    {

    }
    public static string runTask(int commandID, JsonData msg)
    {

        // Commands 15, 17 and any other unlisted number fall to the default and return null, the
        // same value every handler returns.
        switch (commandID)
        {
            case (1):
                {
                    return GetMailList(msg);
                }
            case (2):
                {
                    return ReciveMailItem(msg);
                }
			case(3):
			{
				return GetMeridians(msg);
			}
			case(4):
			{
				return meridiansUpgrade(msg);
			}
			case(5):
			{
				return circulationUpgrade(msg);
			}
			case(6):
			{
				return alchemy(msg);
			}
	        case(7):
	        {
		        return alchemyStatus(msg);
	        }
	        case(8):
	        {
		        return alchemyUseCash(msg);
	        }
		    case(9):
		    {
			    return bugGoods(msg);
		        
		    }
		    case(10):
		    case(11):
		    {
			    return getRoadsInfo(msg);
		    }
		    case(12):
		    case(13):
		    {
			    return getTreasure(msg);
		    }
		    case(14):
		    {
			    return shuangxiuRequest(msg);
		    }
		    case(16):
		    {
			    return xiulianUpdate(msg);
		    }
		    case(18):
		    {
		        return exchangeVoucher(msg);
		    }
		    case(31):
		    {
		        return iosIAPMessageSendComfirm(msg);
		    }

            default:
                {
                    break;
                }
        }
        return null;

    }
    
    private static string iosIAPMessageSendComfirm(JsonData msg)
    {
        //成功返回移除
        TelsavanJson result = new TelsavanJson(msg);
        // A positive tid removes the stored trade record with that id from PaymentDao; zero or
        // below leaves records untouched.
        int tid = result.GetIntValue("tid");
        if(tid>0)
        {
            PaymentDao.removeTradeRecord(tid.ToString());
        }
        return null;
    }
    

    private static string GetMailList(JsonData msg)
    {
        // Only an array reply is used. Each object element is handed to MailDao.add, and
        // non-object elements are ignored.
        if (msg.IsArray)
        {
            for (int i = 0; i < msg.Count; i++)
            {

                if (msg[i].IsObject)
                {
                    MailDao.add(msg[i]);
                }
            }
        }
        return null;
    }

    private static string ReciveMailItem(JsonData msg)
    {

        TelsavanJson result = new TelsavanJson(msg);
        // Acts only when ret is 0. Skills are replaced when sl is present, then each non-empty
        // code in gear is decoded: Baoshi becomes one jewellery item, gear with position 1 to 11
        // joins the gear list, and anything else is dropped.
        if (result.IsKeyExist("ret") && result.GetIntValue("ret") == 0)
        {
            if (result.IsKeyExist("sl"))
            {
                TelsavanJson skillInfo = result.GetTelsavanJson("sl");
                Swordman.Instance.Skills.SkillConfig = LitJson.JsonMapper.ToObject<string[]>(skillInfo.GetJsonData("s").ToJson());
                Swordman.Instance.Skills.ExtSkill = LitJson.JsonMapper.ToObject<int[]>(skillInfo.GetJsonData("e").ToJson());
                Swordman.Instance.Skills.Selected = skillInfo.GetIntValue("ed");
            }

            // gear is indexed without a presence check, so a reply with ret 0 is expected to carry
            // it.
            JsonData gearData = msg["gear"];

            for (int i = 0; i < gearData.Count; i++)
            {
                string code = gearData[i].ToString();
                if (!string.IsNullOrEmpty(code))
                {
                    Gear gear = Gear.RecoverFromCode(code);
                    if (gear.Material == GameUtils.Material.Baoshi)
                    {
                        Swordman.Instance.AddJewellery(gear.GearID.ToString(), 1);
                    }
                    else if ((int)gear.Postion>0 && (int)gear.Postion<12)
                    {
                        Swordman.Instance.Gears.Add(gear);
                    }
                }
            }

        }


        return null;
    }
    
	//获得经脉信息
	private static string GetMeridians(JsonData msg) {
		if(Global.JsonDataContainsKey(msg,"jm")) {
            Swordman.Instance.Jinmai = LitJson.JsonMapper.ToObject<int[]>(msg["jm"].ToJson());
		}
		return null;
	}
	//获得27星宿信息
	private static string getRoadsInfo(JsonData msg) {
		if(Global.JsonDataContainsKey(msg,"s")) {
			Swordman.Instance.Roads=LitJson.JsonMapper.ToObject<int[]>(msg["s"].ToJson());
			// Soul is taken from the eighth road value, so s must hold at least eight entries; for
			// example [0,0,0,0,0,0,0,5] sets Soul to "5".
			Swordman.Instance.Soul=Swordman.Instance.Roads[7]+"";
			GameMaster.BorcastGameMaster(GameMaster.MasterResponse.RefreshDashBoard);
		}
		return null;
	}
	//获得宝箱信息
	private static string getTreasure(JsonData msg) {
		if(Global.JsonDataContainsKey(msg,"t")) {
			Swordman.Instance.treasure=msg["t"];
			if(Swordman.Instance.GetLevel()>=20) {
				// The stored object is edited in place: slot 0 of treasureList is set to 1 from
				// level 20 up, and slot 2 for any VIP above 0.
				Swordman.Instance.treasure["treasureList"][0]=1;
			}
			if(Swordman.Instance.GetVIP()>0) {
				Swordman.Instance.treasure["treasureList"][2]=1;
			}
		}
		return null;
	}
	//经脉升级信息
	private static string meridiansUpgrade(JsonData msg) {
		// The reply is stored before the ret check, so MeridiansUpgrade.result reflects failures
		// too; on success c and q replace Coin and Power.
		MeridiansUpgrade.result=msg;
		if(Global.JsonDataContainsKey(msg,"ret")&&(int)msg["ret"]==0) {
			Swordman.Instance.Coin=msg["c"].ToString();
			Swordman.Instance.Power=msg["q"].ToString();
		}
		return null;
	}
	//任督二脉升级
	private static string circulationUpgrade(JsonData msg) {
		// Same as meridiansUpgrade, except that on success m also replaces Meridians.
		MeridiansUpgrade.result=msg;
		if(Global.JsonDataContainsKey(msg,"ret")&&(int)msg["ret"]==0) {
			Swordman.Instance.Coin=msg["c"].ToString();
			Swordman.Instance.Power=msg["q"].ToString();
			Swordman.Instance.Meridians=msg["m"].ToString();
		}
		return null;
	}
	
	/** 
	 * 炼丹
	 */
	private static string alchemy(JsonData msg) {
		// The parsed reply goes to Alchemy.result; no Swordman state changes in this handler or
		// the two below it.
		Alchemy.result=new TelsavanJson(msg);
		if(Alchemy.result.IsKeyExist("ret")&&Alchemy.result.GetIntValue("ret")==0) {
		}
		return null;
	}
	/**
	 * 免费炼丹状态
	 */
	private static string alchemyStatus(JsonData msg) {
		Alchemy.result=new TelsavanJson(msg);
		if(Alchemy.result.IsKeyExist("ret")&&Alchemy.result.GetIntValue("ret")==0) {
			
		}
		return null;
	}
	/**
	 * 购买免费炼丹次数
	 */
	private static string alchemyUseCash(JsonData msg) {
		Alchemy.result=new TelsavanJson(msg);
		if(Alchemy.result.IsKeyExist("ret")&&Alchemy.result.GetIntValue("ret")==0) {
			
		}
		return null;
	}
	
	private static string bugGoods(JsonData msg) {
		// Same success handling as ReciveMailItem, but for a single gear code under g.
		TelsavanJson result = new TelsavanJson(msg);
        if (result.IsKeyExist("ret") && result.GetIntValue("ret") == 0)
        {
            if (result.IsKeyExist("sl"))
            {
                TelsavanJson skillInfo = result.GetTelsavanJson("sl");
                Swordman.Instance.Skills.SkillConfig = LitJson.JsonMapper.ToObject<string[]>(skillInfo.GetJsonData("s").ToJson());
                Swordman.Instance.Skills.ExtSkill = LitJson.JsonMapper.ToObject<int[]>(skillInfo.GetJsonData("e").ToJson());
                Swordman.Instance.Skills.Selected = skillInfo.GetIntValue("ed");
            }
            if (result.IsKeyExist("g"))
            {
                string code = result.GetStringValue("g");
                if (!string.IsNullOrEmpty(code))
                {
                    Gear gear = Gear.RecoverFromCode(code);
                    if (gear.Material == GameUtils.Material.Baoshi)
                    {
                        Swordman.Instance.AddJewellery(gear.GearID.ToString(), 1);
                    }
                    else if ((int)gear.Postion > 0 && (int)gear.Postion < 12)
                    {
                        Swordman.Instance.Gears.Add(gear);
                    }
                }
            }
        }
		return null;
	}
	
	/**
	 * 更新修炼时长
	 */
	private static string xiulianUpdate(JsonData msg) {
		Alchemy.result=new TelsavanJson(msg);
		// Acts only when t is 2. An l of 1 switches Xiulian.mode to 3, and each m entry is
		// appended to Xiulian.msgs. That list is not cleared here, so messages accumulate across
		// replies.
		if(Alchemy.result.IsKeyExist("t")&&Alchemy.result.GetIntValue("t")==2) {
			if(StringUtils.GetIntValue(msg["l"].ToString())==1) {
				Xiulian.mode=3;
				
			}
			
			if(msg["m"].IsArray) {
				for(int i=0;i<msg["m"].Count;i++) {
					Xiulian.msgs.Add(msg["m"][i].ToString());
				}
			}
		}
		return null;
	}
	
	/**
	 * 响应双修请求
	 */
	private static string shuangxiuRequest(JsonData msg) {
		Alchemy.result=new TelsavanJson(msg);
		// On ret 0, marks the match and stores the name from u and the school from s.
		if(Alchemy.result.IsKeyExist("ret")&&Alchemy.result.GetIntValue("ret")==0) {
			Xiulian.isMatched=true;
			Xiulian.matchedName=msg["u"].ToString();
			Xiulian.school=StringUtils.GetIntValue(msg["s"].ToString());
		}
		return null;
	}

    private static string exchangeVoucher(JsonData msg)
    {
        Alchemy.result = new TelsavanJson(msg);
        // ret is copied to PlayerInfo.ret only when present, so a reply without ret leaves the
        // previous code in place.
        if(Alchemy.result.IsKeyExist("ret"))
        {
            PlayerInfo.ret = Alchemy.result.GetIntValue("ret");
        }
        return null;
    }
}
