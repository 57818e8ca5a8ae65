/*
 * Drives a treasure panel over the player's shared JSON record in Swordman.Instance.treasure,
 * which holds an unlock list, per-slot experience, the deployed id, a use time and stored power.
 * Start loads the record from the server when absent, then init unlocks slots by level and VIP and
 * draws the view through Checked and ShowInfo. Player actions change the local record first and
 * then send a changeTreasure message, with t set to 1 to deploy or recall, 2 to add experience and
 * 3 to collect power. Slot 4 alone runs a per-second countdown toward its next hourly power gain.
 */
using UnityEngine;
using System;
using LitJson;

public class TreasureSelect : MonoBehaviour {
    /// <summary>
    /// _treasure is the main panel and _getPower the power collection popup; both are looked up by
    /// child name in Start, so any drawing method must run after it.
    /// </summary>
    private Transform _treasure;
    private Transform _getPower;
    /// <summary>
    /// Stored power as last computed by getPowerHave; showGetPower displays it and toGetPower pays
    /// it out.
    /// </summary>
    private int count;
    /// <summary>
    /// Countdown shown for slot 4, set by refreshTime and stepped once a second by updateTime.
    /// </summary>
    private int minute;
    private int second;
	/// <summary>
	/// currentTreasure is the slot shown in the view, 1 to 4; oldT is the slot actually deployed,
	/// with 0 meaning none. They differ while the player browses other slots.
	/// </summary>
	private int currentTreasure;
	private int oldT;
    /// <summary>
    /// Cumulative experience thresholds where index n holds 1000 × n², so a treasure at level 3 has
    /// passed 4000 and needs 9000 for level 4.
    /// </summary>
    private int[] expArray = {0, 1000, 4000, 9000, 16000, 25000, 36000, 49000, 64000, 81000, 100000};
	
	void Awake () {
		this.gameObject.name = "TreasureSelect";
		ApplicationInit.Init ();
	}
	
	// Use this for initialization
	void Start () {
		_treasure = gameObject.transform.Find ("Treasure");
		_getPower = gameObject.transform.Find ("getPower");
        // Uses the cached record when present; otherwise init is passed as the reply callback, so
        // nothing is drawn before the data arrives.
        if (Swordman.Instance.treasure == null)
        {
            TelsavanSocket.SendSingleMessage(this.gameObject, UserCommand.getTreasure(), init);
        }
        else {
            init();
        }
	}

    /// <summary>
    /// Unlocks slot 1 at player level 20 and slot 3 for any VIP level by writing 1 into
    /// treasureList, then makes the deployed treasureId both the viewed and the deployed slot and
    /// redraws. hideUpAn calls it again after an experience gain, so the view returns to the
    /// deployed slot.
    /// </summary>
    private void init() {
        if (Swordman.Instance.GetLevel() >= 20)
        {
            Swordman.Instance.treasure["treasureList"][0] = 1;
        }
        if (Swordman.Instance.GetVIP() > 0)
        {
            Swordman.Instance.treasure["treasureList"][2] = 1;
        }
		currentTreasure=StringUtils.GetIntValue(Swordman.Instance.treasure["treasureId"].ToString());
		oldT=currentTreasure;
	    // Only slot 4 gathers power over time, so only it gets the countdown.
	    if(currentTreasure==4){refreshTime();}
		Checked(currentTreasure);
    }

    /// <summary>
    /// Called with a slot button; its name "TreasureN" yields the id N, e.g. "Treasure3" gives 3
    /// and reads treasureList[2]. A value above 0 means the slot is unlocked.
    /// </summary>
    public void ChangeTreasure(GameObject o) {
        string name = o.name;
        int id = StringUtils.GetIntValue(name.Replace("Treasure", string.Empty));

        if (StringUtils.GetIntValue(Swordman.Instance.treasure["treasureList"][id - 1].ToString()) > 0)
        {
            currentTreasure = id;
            Checked(currentTreasure);
            // The countdown shows only when slot 4 is both viewed and deployed; viewing any other
            // slot hides it and stops the repeating updateTime.
            if (id == 4 && StringUtils.GetIntValue(Swordman.Instance.treasure["treasureId"].ToString()) == 4)
            {
                // 刷新时间
                refreshTime();
            }
            else { 
                // 隐藏时间
                _treasure.Find("Time").gameObject.SetActive(false);
                this.CancelInvoke("updateTime");
            }
        }
        else {
            // Locked slots only show a toast naming how to unlock them; the view is left as it
            // was.
            switch (id)
            {
                case 1:
                    TelsavanToast.MakeToast("聚宝盆未开启", this.gameObject);
                    break;
                case 2:
                    TelsavanToast.MakeToast("盘古幡法宝功能未开启", this.gameObject);
                    break;
                case 3:
                    TelsavanToast.MakeToast("VIP1开启神农鼎",this.gameObject);
                    break;
                case 4:
                    TelsavanToast.MakeToast("聚宝阁购买解锁三清龙灵戒", this.gameObject);
                    break;
            }
        }
    }

    /// <summary>
    /// Starts the countdown unless stored power has reached its cap, in which case the label shows
    /// the full state instead; getPowerHave also refreshes count here.
    /// </summary>
    private void refreshTime() { 
        if (!getPowerHave())
        {
            // C# remainder keeps the dividend's sign, so a past useTime gives a negative value:
            // with useTime 1000 seconds ago the result is -1000, which getNextUpdateTime lifts to
            // 2600, shown as 43:20, the time left to the next whole hour counted from useTime.
            int time = (StringUtils.GetIntValue(Swordman.Instance.treasure["useTime"].ToString()) - Global.getServerTimestamp()) % 3600;
            if (time < 0)
            {
                time = getNextUpdateTime(time);
            }
            minute = time / 60;
            second = time % 60;
            // Cancelling first keeps a second repeat from stacking when refreshTime runs again, as
            // after collecting or deploying.
            this.CancelInvoke("updateTime");
            this.InvokeRepeating("updateTime", 0.1f, 1.0f);
        }
        else {
            this.CancelInvoke("updateTime");
            _treasure.Find("Time/TimeLeft").GetComponent<UILabel>().text = "已达上限";
        }
        _treasure.Find("Time").gameObject.SetActive(true);
    }

    private void updateTime() {
        // This runs once a second; seconds borrow from minutes, and when minutes run out they wrap
        // to 59 to begin a new hourly cycle.
        if (second <= 0)
        {
            second = 59;
            minute--;
        }
        if (minute < 0) {
            minute = 59;
        }
        second--;
        _treasure.Find("Time/TimeLeft").GetComponent<UILabel>().text = minute + ":" + second;
    }

    /// <summary>
    /// Adds whole hours until the value is positive; refreshTime only passes values between -3600
    /// and 0, so one step is enough there.
    /// </summary>
    private int getNextUpdateTime(int timestemp) {
        if (timestemp > 0)
        {
            return timestemp;
        }
        else {
            return getNextUpdateTime(timestemp + 60 * 60);
        }
    }
	
	/// <summary>
	/// Draws slot x, with 0 meaning none deployed, and compares it with oldT to pick the deploy or
	/// recall label and whether the Action panel, which spends items or power for experience, is
	/// shown.
	/// </summary>
	void Checked(int x){ 
		UIButton icon=_treasure.Find("icon").GetComponent<UIButton>();
		// With nothing deployed the panel shows the default avatar and the level and info of
		// treasure 1, read from treasureExp[0]; the loop below then matches no slot, so all four
		// stay gray.
		if(x==0){
			_treasure.Find("icon").GetComponent<UI2DSprite>().sprite2D=SpriteUtil.GetSprite("avator/10000");
			_treasure.Find("Action").gameObject.SetActive(false);
			icon.normalSprite2D=SpriteUtil.GetSprite("avator/10000");
			_treasure.Find("TreasureSelector/TreasureList/up").gameObject.SetActive(false);
			int lv=Global.BinarySearch(expArray,StringUtils.GetIntValue(Swordman.Instance.treasure["treasureExp"][0].ToString()))+1;
            Treasure t=TreasureDao.getTreasure(1,lv);
			ShowInfo(0,t);
			_treasure.Find("Name").GetComponent<UILabel>().text=t.lvName+"  "+t.name;
		}else{
			// Avatar names are 9999 + x, so slot 1 uses avator/10000, the same sprite as the empty
			// state, and slot 4 uses avator/10003.
			_treasure.Find("icon").GetComponent<UI2DSprite>().sprite2D=SpriteUtil.GetSprite("avator/"+(9999+x));
			icon.normalSprite2D=SpriteUtil.GetSprite("avator/"+(9999+x));
			_treasure.Find("TreasureSelector/TreasureList/up").gameObject.SetActive(true);
			_treasure.Find("TreasureSelector/TreasureList/up").GetComponent<UIButton>().isEnabled=true;
			// A slot that is not deployed offers deployment, or is disabled when its treasureList
			// value is negative; the deployed slot offers recall.
			if(x!=oldT){
				if(StringUtils.GetIntValue(Swordman.Instance.treasure["treasureList"][x-1].ToString())<0){
					_treasure.Find("TreasureSelector/TreasureList/up").GetComponent<UIButton>().isEnabled=false;
					_treasure.Find("TreasureSelector/TreasureList/up/Label").GetComponent<UILabel>().text="未开启";
				}else{
					_treasure.Find("TreasureSelector/TreasureList/up/Label").GetComponent<UILabel>().text="祭出";
				}
			}else{
				_treasure.Find("TreasureSelector/TreasureList/up/Label").GetComponent<UILabel>().text="收回";
			}
		}
		// Copying the normal sprite into every button state keeps the icon from changing on hover,
		// press or disable.
		icon.hoverSprite2D=icon.normalSprite2D;
		icon.pressedSprite2D=icon.normalSprite2D;
		icon.disabledSprite2D=icon.normalSprite2D;
		
		
		
		for(int i=1;i<5;i++){ 
			GameObject o=_treasure.Find("TreasureSelector/TreasureList/Treasure"+i).gameObject;
			UI2DSprite sp=o.GetComponentInChildren<UI2DSprite>();
			UISprite root=o.GetComponent<UISprite>();
			// The Selected marker follows the deployed slot, while scale and color follow the
			// viewed slot, so the two can sit on different entries.
			if(i==oldT){
				o.transform.Find("Selected").gameObject.SetActive(true);
			}else{
				o.transform.Find("Selected").gameObject.SetActive(false);
			}
			if(i==x){
				root.transform.localScale=new Vector3(1.2f,1.2f,1.2f);
				sp.color=Color.white;
				int lv=Global.BinarySearch(expArray,StringUtils.GetIntValue(Swordman.Instance.treasure["treasureExp"][x-1].ToString()))+1;
				// The Action panel appears only for the deployed slot, since medicineUp and
				// powerUp add experience to treasureId rather than to the viewed slot.
				if(lv<=expArray.Length && x==oldT && x!=0){
					_treasure.Find("Action").gameObject.SetActive(true);
				}else{
					_treasure.Find("Action").gameObject.SetActive(false);
				}
				// Costs are shown as need/have: 5 of item 31108 and 200 power, in red when the
				// player holds less.
				int medicineCount = Swordman.Instance.GetJewelleryVolume ("31108");
				_treasure.Find("Action/medicine/icon/Label").GetComponent<UILabel>().text = "5/"+medicineCount;
				_treasure.Find("Action/power/icon/Label").GetComponent<UILabel>().text = "200/" +  Swordman.Instance.Power;
				if(medicineCount < 5){
					_treasure.Find("Action/medicine/icon/Label").GetComponent<UILabel>().color = Color.red;
				}else{
					_treasure.Find("Action/medicine/icon/Label").GetComponent<UILabel>().color = Color.white;
				}
				
				if(Swordman.Instance.GetPower() < 200){
					_treasure.Find("Action/power/icon/Label").GetComponent<UILabel>().color = Color.red;
				}else{
					_treasure.Find("Action/power/icon/Label").GetComponent<UILabel>().color = Color.white;
				}
				
                Treasure t = TreasureDao.getTreasure(x,lv);
				// ShowInfo takes a zero-based index into treasureExp, hence x-1.
				ShowInfo(x-1,t);
				_treasure.Find("Name").GetComponent<UILabel>().text=t.lvName+"  "+t.name;
			}else{
				root.transform.localScale=Vector3.one;
				sp.color=Color.gray;
			}
			
			
		}
	}

    /// <summary>
    /// Fills the current and next level ability text and the progress bar; id indexes treasureExp
    /// and t is the treasure at its current level.
    /// </summary>
    private void ShowInfo(int id, Treasure t)
    {
        UISlider pb=_treasure.Find("ProcessBar").GetComponent<UISlider>();
        // A null next level means the treasure is at its highest level.
        Treasure nt=TreasureDao.getTreasure(t.id,t.lv+1);
        string curDetail = string.Empty;
        JsonData cAbility = t.getAbility(Swordman.Instance.GetSchool());
        // Entries with ability id 303 are skipped, except the last entry, which is always appended
        // and carries no trailing newline.
        for (int i = 0; i < cAbility.Count - 1; i++)
        {
            if (StringUtils.GetIntValue(cAbility[i][0].ToString()) != 303)
            {
                curDetail += this.getAbilityString(cAbility[i]);
                curDetail += "\n";
            }
        }
        curDetail += this.getAbilityString(cAbility[cAbility.Count - 1]);
        _treasure.Find("Info/curTitle").GetComponent<UILabel>().text=t.lvName+"属性";
        _treasure.Find("Info/curDetail").GetComponent<UILabel>().text = curDetail;		
        // At the top level the bar is full, the next-level text is cleared and the counter reads
        // 0/0.
        if(nt==null)
		{				
			pb.value= 1;
			_treasure.Find("Info/nextTitle").GetComponent<UILabel>().text=string.Empty;
			_treasure.Find("Info/nextDetail").GetComponent<UILabel>().text=string.Empty;
			_treasure.Find("Name/all").GetComponent<UILabel>().text = "/0";
            _treasure.Find("Name/current").GetComponent<UILabel>().text = "0";
		}else
		{
            string nextDetail = string.Empty;
            JsonData nAbility = nt.getAbility(Swordman.Instance.GetSchool());
            for (int i = 0; i < nAbility.Count - 1; i++)
            {
                if (StringUtils.GetIntValue(nAbility[i][0].ToString()) != 303)
                {
                    nextDetail += this.getAbilityString(nAbility[i]);
                    nextDetail += "\n";
                }
            }
            nextDetail += this.getAbilityString(nAbility[nAbility.Count - 1]);

            _treasure.Find("Info/nextTitle").GetComponent<UILabel>().text = nt.lvName + "属性";
            _treasure.Find("Info/nextDetail").GetComponent<UILabel>().text = nextDetail;
            // The bar shows progress within the level, as the labels do: 6000 at level 3 gives 2000/5000.
            pb.value = (StringUtils.GetIntValue(Swordman.Instance.treasure["treasureExp"][id].ToString()) - expArray[t.lv - 1]) / ((expArray[t.lv] - expArray[t.lv - 1]) * 1.00f);
			_treasure.Find("Name/all").GetComponent<UILabel>().text = "/"+(expArray[t.lv]-expArray[t.lv-1]);
            _treasure.Find("Name/current").GetComponent<UILabel>().text = "" + (StringUtils.GetIntValue(Swordman.Instance.treasure["treasureExp"][id].ToString()) - expArray[t.lv - 1] );
		}
	}
	
	
	/// <summary>
	/// Each ability is a pair [id, value]; the id picks a label and the value is inserted into it.
	/// Unknown ids give an empty string.
	/// </summary>
	private string getAbilityString(JsonData ability){
        string str = string.Empty;
		int id = StringUtils.GetIntValue(ability[0].ToString());
		string value = ability[1].ToString();
		switch(id){
		case 1:
            str = "破剑式+" + value + "%伤害";
			break;
		case 2:
            str = "护剑式+" + value + "%减伤 ";
			break;
		case 3:
            str = "冥剑殇+" + value + "%减攻";
			break;
		case 8:
            str = "剑转流云+" + value + "%流伤";
			break;
		case 10:
            str = "万剑归宗+" + value + "%伤害";
			break;
		case 15:
            str = "扇舞术+" + value + "%伤害";
			break;
		case 16:
            str = "回春术+" + value + "%恢复";
			break;
		case 17:
            str = "蝶弄足+" + value + "%减速";
			break;
		case 22:
            str = "落雪凝霜+" + value + "%流伤";
			break;
		case 24:
            str = "一舞乾坤+" + value + "%伤害";
			break;
		case 29:
            str = "夺魄击+" + value + "%伤害";
			break;
		case 30:
            str = "刺骨翎+" + value + "%伤害";
			break;
		case 31:
            str = "毒蒺藜+" + value + "%减防";
			break;
		case 35:
            str = "惊鸿游龙+" + value + "%闪避";
			break;
		case 38:
            str = "噬魂一击+" + value + "%伤害";
			break;
		case 300:
            str = "历练铜币获取+" + value + "%";
			break;
		case 301:
            str = "神兽气血上限+" + value;
			break;
		case 302:
            str = "自身气血上限+" + value;
            break;
		case 303:
		    str = "炼药时间-" + value + "%";
			break;
		case 304:
            str = "装备强化+" + value + "%概率";
			break;
		case 305:
			str="炼丹成丹+"+value+"枚";
			break;
		case 306:
            str = "地图历练值获取+" + value + "%";
			break;
		case 307:
            str = "每1小时凝聚" + value + "真气 ";
			break;
		case 308:
            str = "最多可储存" + value + "真气 ";
			break;
		default:
			break;
		}
		
		return str;
	}
	
	private void Update(){
	}
	
	/// <summary>
	/// Plays the panel's scale tween backward and calls Exit once it ends, so the closing animation
	/// finishes before the object is destroyed.
	/// </summary>
	public void Close(){
		TweenScale ts=_treasure.GetComponent<TweenScale>();
		ts.SetOnFinished(Exit);
		ts.PlayReverse();
	}
	
	private void Exit(){ 
		GameMaster.BorcastGameMaster(GameMaster.MasterResponse.RefreshDashBoard);
		// Sends the deployed slot with t=1 when one exists, otherwise requests the treasure data;
		// both are sent without waiting for a reply.
		if(oldT!=0){	
			JsonData da=new JsonData();
			da["t"]=1;
			da["i"]=oldT;
			TelsavanSocket.SendMessageSilently(UserCommand.changeTreasure(da));
		}else{ 
			TelsavanSocket.SendMessageSilently(UserCommand.getTreasure());
		}
		
		Destroy(this.gameObject);
	}

	//显示获取真气
	public void showGetPower() {
        // The popup opens only when slot 4 is both deployed and viewed. getPowerHave refreshes
        // count first; free collection shows count and paid collection twice count.
        if (StringUtils.GetIntValue(Swordman.Instance.treasure["treasureId"].ToString()) == 4 && currentTreasure == 4)
        {
            getPowerHave();
            _getPower.Find("pCount").GetComponent<UILabel>().text = "" + count;
            _getPower.Find("fGet").GetComponent<UILabel>().text = "" + count;
            _getPower.Find("gGet").GetComponent<UILabel>().text = "" + (count * 2);
            TweenScale tweenScale = _getPower.GetComponent<TweenScale>();
            tweenScale.PlayForward();
        }
	}

    /// <summary>
    /// Computes stored power into count and reports whether it hit the cap: whole hours since
    /// useTime times ability 307, plus powerHave, capped at ability 308. With 3 hours, a rate of 10
    /// and 5 stored, count is 35; a cap of 30 lowers it to 30 and returns true.
    /// </summary>
    private bool getPowerHave() {
        bool isFull = false;
        int useTime = StringUtils.GetIntValue(Swordman.Instance.treasure["useTime"].ToString());
        count = (Global.getServerTimestamp() - useTime) / 3600;
        // Slot 4's level comes from treasureExp[3], derived the same way as in Checked.
        Treasure t = TreasureDao.getTreasure(4, Global.BinarySearch(expArray, StringUtils.GetIntValue(Swordman.Instance.treasure["treasureExp"][3].ToString())) + 1);
        count *= this.getTreasureById(t.getAbility(Swordman.Instance.GetSchool()), 307);
        count += StringUtils.GetIntValue(Swordman.Instance.treasure["powerHave"].ToString());
        int maxPower = this.getTreasureById(t.getAbility(Swordman.Instance.GetSchool()), 308);
        if (count >= maxPower)
        {
            count = maxPower;
            isFull = true;
        }
        return isFull;
    }
	
	//隐藏获取真气
	public void closeGetPower() {
        TweenScale tweenScale = _getPower.GetComponent<TweenScale>();
        tweenScale.PlayReverse();
	}

    /// <summary>
    /// Returns the value of the first ability with the given id, or 0 when none matches, so a
    /// missing 308 entry makes count 0 and reports the cap as reached.
    /// </summary>
    private int getTreasureById(LitJson.JsonData ability, int id) {
        for (int i = 0; i < ability.Count; i++)
        {
            if (StringUtils.GetIntValue(ability[i][0].ToString()) == id)
            {
                return StringUtils.GetIntValue(ability[i][1].ToString());
            }
        }
        return 0;
    }
	
	/// <summary>
	/// Spends 5 of item 31108 for 200 experience on the deployed treasure; the local record changes
	/// first and the server gets t=2 with ut=1.
	/// </summary>
	public void medicineUp(){
		int medicineCount = Swordman.Instance.GetJewelleryVolume ("31108");
        if (medicineCount < 5)
        {
			SwordmanTips.SimpleTip(gameObject, "没有足够的丹药");
			return;
		}
		Swordman.Instance.CostJewellery ("31108", 5);
		int id = StringUtils.GetIntValue(Swordman.Instance.treasure["treasureId"].ToString());
		int currentExp = StringUtils.GetIntValue(Swordman.Instance.treasure["treasureExp"][id - 1].ToString());
        
        Swordman.Instance.treasure["treasureExp"][id - 1] = currentExp + 200;
		TreasureDao.getTreasure (id, Global.BinarySearch (expArray, currentExp) + 1);
		
		JsonData da=new JsonData();
		da["t"]=2;
		da["i"]=id;
		da["ut"]=1;
		TelsavanSocket.SendMessageSilently(UserCommand.changeTreasure(da));
		_treasure.Find("zhen").gameObject.SetActive(true);
		// Both experience buttons stay off for 2 seconds while the zhen effect shows; hideUpAn
		// turns them back on and redraws through init.
		_treasure.Find("Action/medicine").GetComponent<UIButton>().enabled = false;
		_treasure.Find("Action/power").GetComponent<UIButton>().enabled = false;
		Invoke ("hideUpAn", 2);
	}

    public void powerUp() {
		int power = Swordman.Instance.GetPower ();
        if (power < 200)
        {
			SwordmanTips.SimpleTip(gameObject, "没有足够的真气。");
			return ;
		}
		// Power is kept as a string, so it is rewritten from the parsed value minus 200; the
		// message below uses ut=2 for this path.
		Swordman.Instance.Power = "" + (Swordman.Instance.GetPower () - 200);
		int id = StringUtils.GetIntValue(Swordman.Instance.treasure["treasureId"].ToString());
		int currentExp = StringUtils.GetIntValue(Swordman.Instance.treasure["treasureExp"][id - 1].ToString());
        
        Swordman.Instance.treasure["treasureExp"][id - 1] = currentExp + 200;
		TreasureDao.getTreasure (id, Global.BinarySearch (expArray, currentExp) + 1);

		JsonData da=new JsonData();
		da["t"]=2;
		da["i"]=id;
		da["ut"]=2;
		TelsavanSocket.SendMessageSilently(UserCommand.changeTreasure(da));
		_treasure.Find("zhen").gameObject.SetActive(true);
		_treasure.Find("Action/medicine").GetComponent<UIButton>().enabled = false;
		_treasure.Find("Action/power").GetComponent<UIButton>().enabled = false;
		Invoke ("hideUpAn", 2);
	}
	
	//获取真气
	public void toGetPower(GameObject typeObj) {
        // count must be fresh from getPowerHave, which showGetPower runs before opening this
        // popup. The button name gives type: 1 collects count, 2 costs 50 cash and collects twice
        // count.
        if (count < 1)
        {
            TelsavanToast.MakeToast("没有真气，无法领取！", this.gameObject);
            return;
        }
        int type = StringUtils.GetIntValue(typeObj.name);
        if (type == 2)
        {
            if (Swordman.Instance.GetCash() < 50)
            {
                TelsavanToast.MakeToast("宝玉不足！", this.gameObject);
                return;
            }
            else {
                Swordman.Instance.Cash = "" + (Swordman.Instance.GetCash() - 50);
            }
        }
        TelsavanToast.MakeToast("领取成功！", this.gameObject);

        Swordman.Instance.Power = "" + (Swordman.Instance.GetPower() + count * type);
        // Clearing powerHave and restarting useTime before refreshTime makes the countdown begin a
        // new hour from zero stored power.
        Swordman.Instance.treasure["powerHave"] = 0;
        Swordman.Instance.treasure["useTime"] = Global.getServerTimestamp();
        this.refreshTime();
        closeGetPower();
        JsonData da = new JsonData();

		da["t"]=3;
		da["i"]=4;
		da["gt"]=type;
		
		GameMaster.BorcastGameMaster(GameMaster.MasterResponse.RefreshDashBoard);
        TelsavanSocket.SendMessageSilently(UserCommand.changeTreasure(da));
	}

	//祭出
	public void shangZhen() {
		// Toggles deployment of the viewed slot: a different slot, or none deployed, means deploy
		// with the current level's abilities sent as a; viewing the deployed slot means recall to
		// 0. Deploying resets useTime, so slot 4's hourly gain restarts.
		JsonData da = new JsonData();
		int current = StringUtils.GetIntValue(Swordman.Instance.treasure["treasureExp"][currentTreasure - 1].ToString());
		da["t"] = 1;
		if (oldT != currentTreasure || oldT == 0) {
			Swordman.Instance.treasure["treasureId"] = currentTreasure;
			Swordman.Instance.treasure["useTime"] = Global.getServerTimestamp();
			da["i"] = currentTreasure;
			da["a"] = TreasureDao.getTreasure(currentTreasure, Global.BinarySearch(expArray, current) + 1).getAbility(Swordman.Instance.GetSchool());
			TelsavanToast.MakeToast("祭出成功！", this.gameObject);
			if (currentTreasure == 4) {
				refreshTime();
			}
			oldT = currentTreasure;
		} else if (oldT == currentTreasure) {
			Swordman.Instance.treasure["treasureId"] = 0;
			da["i"] = 0;
			TelsavanToast.MakeToast("收回成功！", this.gameObject);
			if (currentTreasure == 4) {
				_treasure.Find("Time").gameObject.SetActive(false);
				this.CancelInvoke("updateTime");
			}
			oldT = 0;
		}
		// Redraws the deployed slot, or the empty state after a recall, before the message is
		// sent.
		Checked(oldT);
		TelsavanSocket.SendMessageSilently(UserCommand.changeTreasure(da));
	}
	
	/// <summary>
	/// Runs 2 seconds after an experience gain; init redraws with the new experience, so the level
	/// and progress bar update.
	/// </summary>
	private void hideUpAn(){
		_treasure.Find("zhen").gameObject.SetActive(false);
		TelsavanToast.MakeToast("法宝增加了200经验值。", this.gameObject);
		_treasure.Find("Action/medicine").GetComponent<UIButton>().enabled = true;
		_treasure.Find("Action/power").GetComponent<UIButton>().enabled = true;
		
		init();
	}
}
