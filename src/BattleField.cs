/*
 * Runs an auto-battle loop and a chat room side by side on one UI panel. Control moves through a
 * chain of coroutines. SearchEnemy starts the BattleHalt countdown, which calls PrepareToFight to
 * load enemies, reset the player's side and start Fight. Fight lets each ready unit attack until
 * CheckDeath sees a side wiped out, and BattleEnd then pays rewards or heals and calls SearchEnemy
 * again. The feature set, the summed speed, the step counter and the current stage are state that
 * these steps read and write in that order, while chat runs through gotye listener callbacks:
 * login leads to the room list, the room leads to message history, and sent or received messages
 * go to a second text list.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using gotye;

public class BattleField : GotyeMonoBehaviour, GotyeListener,LoginListener,UserListener
{
	#region unity method
    private void Awake()
    {
        ApplicationInit.Init();

        // The unit lists are created here because Start fills them and every battle method indexes
        // into them.
        _Our = new List<BattleUnit>();
        _Enemys = new List<BattleUnit>();

        #region 读取活动参数
        // Event rates are percentages where 100 means no bonus; the reward code adds the rate
        // minus 100 percent of the base, so a rate of 150 adds half the base again.
        eventLootRate = ConfigDao.getIntValue("a4");
        eventGoldRate = ConfigDao.getIntValue("a5");
        eventExpRate = ConfigDao.getIntValue("a6");
        #endregion
    }
    private void loginChatServer()
    {
        Debug.Log("gotype Api 开始登陆");
        // The chat account name is the last server and the player's uid joined by a hyphen, the
        // same form onLogin uses when it retries.
        GotyeStatusCode code = api.Login(Global.LAST_SERVER + "-" + Swordman.Instance.Uid, null);
        Debug.Log("gotype Api 登陆CODE:" + code);
        // The Chat button is hidden when chat mode is off in config, or when login returns
        // anything other than OK, system busy or waiting for callback; those three codes leave it
        // visible.
        if (!ConfigDao.getBoolValue("chatMode") || (code != GotyeStatusCode.CodeSystemBusy && code != GotyeStatusCode.CodeWaitingCallback && code != GotyeStatusCode.CodeOK))
        {
            gameObject.transform.Find("battlelog/border/ActionArea/Chat").gameObject.SetActive(false);
        }
    }
    void Start()
    {
        base.Start();
		// Any previous chat session is logged out and this object is registered as listener before
		// the online check, so login results reach onLogin here.
		api.Logout ();
        api.AddListener(this);
        // A non-zero status only requests the current login user; zero starts a fresh login
        // through loginChatServer.
        int loginStatus = api.IsOnLine();
        if (loginStatus != 0)
        {
            api.GetLoginUser();
        }
        else {
            loginChatServer();
        }
        msgSend = gameObject.transform.Find("battlelog/chatLog/chatInput/textWidget/text").GetComponent<UILabel>();
		_battlelog		= gameObject.transform.Find ("battlelog").GetComponent<UITextList> ();
        int listHeight = _battlelog.GetComponent<UISprite>().height;
        // Both lists size their history from the battle log sprite height with integer division; a
        // height of 580 keeps 20 paragraphs in the battle log and 19 in the chat log.
        _battlelog.paragraphHistory = listHeight / 29;

        _msglog = gameObject.transform.Find("battlelog/chatLog").GetComponent<UITextList>();
        _msglog.paragraphHistory = listHeight / 29-1;

        // Slot order matters: index 0 of _Our is always treated as the player and index 1 as the
        // pet by ResetPlayerUnit and the reward code.
        _Our.Add(gameObject.transform.Find("Player").GetComponent<BattleUnit>());
        _Our.Add(gameObject.transform.Find("Dog").GetComponent<BattleUnit>());

        // Three enemy slots are fixed; LoadBattleEnemy fills as many as the fight provides and
        // marks the rest empty.
        _Enemys.Add(gameObject.transform.Find("enemy1").GetComponent<BattleUnit>());
        _Enemys.Add(gameObject.transform.Find("enemy2").GetComponent<BattleUnit>());
        _Enemys.Add(gameObject.transform.Find("enemy3").GetComponent<BattleUnit>());

        // Pre-fills the battle log with thirty blank lines before the first real entry.
        for (int i = 0; i < 30; i++)
		    AddBattleLog ("");

        // Starts the first cycle with a five-second countdown.
        SearchEnemy(5);
    }

    void OnDestroy()
    {
        base.OnDestroy();
        // Removing the listener and deactivating the session stop chat callbacks from reaching
        // this object after it is destroyed.
        api.RemoveListener(this);
		api.DeactiveSession (room);
    }
	// Update is called once per frame
	void Update () {}
    #endregion

	#region code logic cycle method
    public override void onGetRoomList(GotyeStatusCode code, List<GotyeRoom> rooms)
    {
        // Each server has its own room named sw- followed by the server; if no room matches, room
        // keeps its earlier value.
        string roomname = "sw-" + Global.LAST_SERVER;
        foreach (GotyeRoom roomrec in rooms)
        {
            if (roomrec.Name == roomname)
            {
                room = roomrec;
                break;
            }
        }
        api.ActiveSession(room);
        api.BeginReceiveOfflineMessage();

        // Both branches end by showing the room's message history; the early return only skips
        // EnterRoom when the user is already inside.
        if (api.IsInRoom(room))
        {
            //已经在某个房间时，可以不用再进入房间。
            List<GotyeMessage> list = api.GetMessageList(room, true);
            showInListView(list);
            return;
        }
        else
        {
            api.EnterRoom(room);
        }

        List<GotyeMessage> chatList = api.GetMessageList(room, true);
        showInListView(chatList);
    }
	#endregion

	#region game logic cycle method

    private void PrepareToFight()
    {
        // The order is required: sumSpeed is zeroed, LoadBattleEnemy adds enemy speeds and sets
        // the PvP flag that ResetPlayerUnit reads to leave out the pet, ResetPlayerUnit adds the
        // player's side, and only then does SetupAttackOrder hand the finished total to each unit.
        sumSpeed = 0;
        LoadBattleEnemy();
        ResetPlayerUnit();
        SetupAttackOrder();

        // Started by name so BattleEnd can stop it with the same string.
        StartCoroutine("Fight");
    }
	/// <summary>
	/// 战斗失败后 玩家打坐30秒 之后再寻找敌人
	/// </summary>
	private void Heal(){
        // The countdown is 30 seconds and Struggle is added without going through SearchEnemy,
        // which would clear it, so the flag survives to the next ResetPlayerUnit and gives the
        // player the 5% health boost.
        StartCoroutine("BattleHalt", new string[2] { "正在打坐休养生息中，并寻找敌人...（剩%s余秒)", "30" });
        bFeature.Add(BattleFieldFeature.Struggle);
        // NextFight is a server timestamp, so adding the seconds keeps it in step with the
        // countdown shown on screen.
        Swordman.Instance.NextFight = Global.getServerTimestamp() + 30;
    }

    private void SearchEnemy(int sec)
    {
        // The dashboard is refreshed before each countdown so rewards just written to Swordman are
        // shown.
        GameMaster.BorcastGameMaster(GameMaster.MasterResponse.RefreshDashBoard);
        StartCoroutine("BattleHalt", new string[2] { "正在打坐休养生息中，并寻找敌人...（剩%s余秒）", sec.ToString() });
        // Clearing Struggle here limits the health boost to the fight right after a PvE loss,
        // because that loss goes through Heal instead of this method.
        if (bFeature.Contains(BattleFieldFeature.Struggle))
        {
            bFeature.Remove(BattleFieldFeature.Struggle);
        }
        Swordman.Instance.NextFight = Global.getServerTimestamp() + sec;
    }

    private SwordmanStunt ShowSkillFx(string skillName)
    {
        SwordmanStunt ss = SwordmanStunt.MakeStunt(gameObject, skillName);
        // The stunt effect takes the battle panel's current depth, so it follows RunInBackground
        // and RunInFront.
        ss.SetPanelDepth(gameObject.GetComponent<UIPanel>().depth);
        return ss;
    }

	private void SetupAttackOrder()
    {
        // Only units in Normal state get a turn; empty slots and fallen units are skipped, and
        // every active unit receives the same sumSpeed total.
        for (int i = 0; i < _Our.Count;i++ )
        {
            BattleUnit bu = _Our[i];
            if (bu.State != BattleUnit.UnitState.Normal)
                continue;
            bu.SetupTurn(sumSpeed);
        }
        for (int i = 0; i < _Enemys.Count; i++)
        {
            BattleUnit bu = _Enemys[i];
            if (bu.State != BattleUnit.UnitState.Normal)
                continue;
            bu.SetupTurn(sumSpeed);
        }
    }

    private IEnumerator Fight()
    {
        // A half-second pause after setup before the first pass.
        yield return new WaitForSeconds(0.5f);
        bool canShowStunt = true;
        while (true)
        {
            // step rises once per pass and is given to IsAttackAble to decide which units act in
            // this pass; allies are always checked before enemies within a pass.
            step++;
            //check my move first

            for (int i = 0; i < _Our.Count; i++)
            {
                BattleUnit ally = _Our[i];
                if (ally.State != BattleUnit.UnitState.Normal)
                    continue;
                if (ally.IsAttackAble(step))
                {
                    Attack at = ally.MakeAttack();
                    // A due unit that produces no attack costs a 0.3 second pause and its turn is
                    // skipped.
                    if (at == null)
                    {
                        yield return new WaitForSeconds(.3f);
                        continue;
                    }

                    // The skill effect shows only for the unit named Player, only once per run of
                    // Fight, only for skill attacks, and with chance 3 in 9, since Unity's integer
                    // Range(1, 10) returns 1 to 9 and only 7, 8 and 9 pass; the 3.5 second wait
                    // lets it play before the hit lands.
                    if (ally.name == "Player" && canShowStunt && UnityEngine.Random.Range(1, 10) > 6 && at.SkillID > 0)
                    {
                        _Stunt = ShowSkillFx(at.SkillName).gameObject;
                        canShowStunt = false;
                        yield return new WaitForSeconds(3.5f);
                    }

                    AttackTarget(at, true);

                    // Death is checked after every single attack, so a battle can end mid-pass;
                    // BattleEnd stops this coroutine, and it is not resumed after its next yield.
                    CheckDeath();
                    yield return new WaitForSeconds(.65f);
                }
            }

            for (int i = 0; i < _Enemys.Count; i++)
            {
                BattleUnit enemy = _Enemys[i];
                if (enemy.State != BattleUnit.UnitState.Normal)
                    continue;
                if (enemy.IsAttackAble(step))
                {
                    Attack at = enemy.MakeAttack();
                    if (at == null)
                    {
                        yield return new WaitForSeconds(.3f);
                        continue;
                    }
                    AttackTarget(at, false);

                    CheckDeath();
                    yield return new WaitForSeconds(.65f);
                }
            }
            // The short yield at the end of each pass hands control back to Unity even when no
            // unit acted, so the endless loop never holds a frame.
            yield return new WaitForSeconds(0.01F);
        }
    }

	/// <summary>
	/// 检测是否有一方团灭
	/// </summary>
    private void CheckDeath()
    {
        // anyStanding is used for both sides, so it is reset to false after the ally check to keep
        // the enemy check independent.
        bool anyStanding = false;
        for (int i = 0; i < _Our.Count; i++)
        {
            BattleUnit ally = _Our[i];
            if (ally.State == BattleUnit.UnitState.Normal)
                anyStanding = true;
        }
        if(anyStanding){
            anyStanding = false;
        }else{
            BattleEnd(false);
        }
        for (int i = 0; i < _Enemys.Count; i++)
        {
            BattleUnit enemy = _Enemys[i];
            if (enemy.State == BattleUnit.UnitState.Normal)
                anyStanding = true;
        }
        if (!anyStanding)
        {
            BattleEnd(true);
        }
    }

    private void BattleEnd(bool isEnemyDead)
    {
        // The skill effect may still be on screen if the battle ends during it, so it is destroyed
        // here.
        if (null != _Stunt)
        {
            Destroy(_Stunt);
            _Stunt = null;
        }
        try
        {
            // Any exception from stopping the coroutine is only logged, so the result handling
            // below still runs.
            StopCoroutine("Fight");
        }
        catch (Exception ex) {
            LoggerHelper.LogException(ex);
         }
        if (isEnemyDead)
        {
            AddBattleLog("\n[000000]战斗胜利[-]");
            // The result banner is placed 70 units above the field centre and destroyed after
            // three seconds.
            GameObject go = UILoader.load("Prefab/PlayerWin", this.gameObject.transform.Find("battle_field").gameObject);
            go.transform.localPosition = new Vector3(0, 70, 0);
            Destroy(go, 3.0f);
            // PvP results go to PvpBattleEnd, which schedules its own unit hiding and next search,
            // so this returns before the common tail of the method.
            if (bFeature.Contains(BattleFieldFeature.PVPBattleField))
            {
                PvpBattleEnd(isEnemyDead);
                return;
            }
            else
            {
                // Treasure 306 and event experience are both percentages of the base stage
                // experience, not of the running total; with exp 200, treasure 306 at 10 and
                // eventExpRate 150, exAwards is 200*10/100 = 20 and extragift is 200*50/100 = 100,
                // for 320.
                int point = _CurrentStage.exp;
                int t306 = Swordman.Instance.getTreasureById(306);
                int exAwards = point * t306/100;
                int extragift = point * (eventExpRate - 100) / 100;

                // Gold is stage gold scaled by a random factor from 0.9 to 1.1 and rounded, so
                // stage gold 100 gives 90 to 110; the event and treasure 300 extras are taken from
                // this rolled amount.
                int gold = Mathf.RoundToInt(UnityEngine.Random.Range(0.9f, 1.1f) * _CurrentStage.gold);
                int actGold = gold * (eventGoldRate - 100) / 100;
                int t300 = Swordman.Instance.getTreasureById(300);
                int exAwardsGold = gold *t300 / 100;

                int power = _CurrentStage.energy;

                AddBattleLog("\n[000000]获得历练: [-][ff0000]" + point + "[-]");
                if (exAwards > 0)
                {
                    AddBattleLog("[000000]获得三清龙灵戒额外历练: [-][ff0000]" + exAwards + "[-]");
                    point = point + exAwards;
                } if (extragift > 0)
                {
                    AddBattleLog("[000000]获得活动期间额外历练: [-][ff0000]" + extragift + "[-]");
                    point = point + extragift;
                }
                int vip = Swordman.Instance.GetVIP();
                // The VIP bonus is 5% per VIP level of the total after the treasure and event
                // extras; continuing at 320 with VIP 3, it adds 5*3*320/100 = 48 for 368.
                if (vip > 0)
                {
                    int extraVipAwards = 5 * vip * point / 100;
                    if (extraVipAwards > 0)
                    {
                        AddBattleLog("[000000]获得VIP专属历练: [-][ff0000]" + extraVipAwards + "[-]");
                        point += extraVipAwards;
                    }
                }

                //双倍出现概率为千分之一
                if (UnityEngine.Random.Range(0, 1000) < 1)
                {
                    // Inside the one-in-a-thousand roll, an even split doubles either the
                    // experience total or the rolled gold; the gold doubling happens before the
                    // treasure, event and loot-sale gold is added below.
                    if (UnityEngine.Random.Range(0, 100) < 50)
                    {
                        point += point;
                        DoubleUp.ShowDoubleUp(1, gameObject);
                    }
                    else
                    {
                        gold += gold;
                        DoubleUp.ShowDoubleUp(2, gameObject);
                    }
                }

                // The logged gold is the rolled and possibly doubled figure; the treasure and
                // event extras are logged and added after it.
                AddBattleLog("[000000]获得铜钱: [-][ff0000]" + gold + "[-]");
                if (exAwardsGold > 0)
                {
                    AddBattleLog("[000000]获得聚宝盆额外铜钱: [-][ff0000]" + exAwardsGold + "[-]");
                    gold += exAwardsGold;
                }
                if (actGold > 0)
                {
                    AddBattleLog("[000000]获得活动期间额外铜钱: [-][ff0000]" + actGold + "[-]");
                    gold += actGold;
                }

                if (power > 0)
                {
                    AddBattleLog("[000000]获得真气: [-][ff0000]" + power + "[-]");
                }
                // Loot of material below 5 is sold at once for its value when it is sellable or
                // when the gear store is full, and loot becomes null so the upload carries no
                // item; material 5 and above is always kept and reported with its material and
                // position names.
                Gear loot = _CurrentStage.LootGear();
                if (loot == null)
                {
                    if (Global.DEV)
                        AddBattleLog("未掉落任何物品。");
                }
                else
                {
                    if ((int)loot.Material < 5 && GameUtils.IsSellAble(loot))
                    {
                        gold += loot.Value();
                        AddBattleLog("[000000]掉落物品 [-][" + GameUtils.getInstance().gearColor[(int)loot.GearClass] + "]" + loot.GearName + "[-][000000],装备被自动卖出，获得" + loot.Value() + " 铜币。[-]");
                        loot = null;
                    }
                    else if ((int)loot.Material < 5 && Swordman.Instance.IsGearRepoFull())
                    {
                        gold += loot.Value();
                        AddBattleLog("[000000]掉落物品 [-][" + GameUtils.getInstance().gearColor[(int)loot.GearClass] + "]" + loot.GearName + "[-][000000]由于超过装备库上限装备被自动卖出，获得" + loot.Value() + " 铜币。[-]");
                        loot = null;
                    }
                    else
                    {
                        AddBattleLog("[000000]掉落物品 [-][" + GameUtils.getInstance().gearColor[(int)loot.GearClass] + "]" + loot.GearName + "[-][000000],[" + Gear.GetMaterialScreemName(loot.Material) + Gear.GetPostionScreemName(loot.Postion) + "].[-]");
                    }
                }
                // eventLootRate is read here only to print the event notice; the drop itself comes
                // from LootGear.
                if (eventLootRate > 100)
                {
                    AddBattleLog("[000000](活动期间装备掉落概率[ff0000]加倍[-])[-]");
                }

                // Coin, experience and energy are strings on Swordman raised through StringUtils;
                // the dashboard is then told to refresh through the parent chain, with no receiver
                // required.
                Swordman.Instance.Coin = StringUtils.IncreaseIntValue(Swordman.Instance.Coin, gold);
                Swordman.Instance.Exp = StringUtils.IncreaseIntValue(Swordman.Instance.Exp, point);
                Swordman.Instance.Power = StringUtils.IncreaseIntValue(Swordman.Instance.Power, power);
                SendMessageUpwards("UpdateDashBoard", SendMessageOptions.DontRequireReceiver);
                // In stage mode 1 a win moves progress only when the stage target is beyond the
                // stored Step, so replaying an earlier stage never moves it back; AfterStageBreak
                // then checks the new Step for unlocks.
                if (_CurrentStage.mode == 1)
                {
                    int cur = StringUtils.GetIntValue(Swordman.Instance.Step);
                    if (_CurrentStage.targetID > cur)
                    {
                        Swordman.Instance.MapID = _CurrentStage.targetID;
                        Swordman.Instance.Step = _CurrentStage.targetID.ToString();
                        AddBattleLog(TextResource.Instance.Text("battle.pve.autonextlevel"));
                        AfterStageBreak();
                    }
                }
                // The upload carries the final experience and gold after every bonus, plus the
                // kept loot or null when it was sold.
                TelsavanSocket.SendMessageSilently(SwordmanCommand.UploadBattleInfo(_CurrentStage.cid, point, gold, Swordman.Instance.MapID, power, loot));
                // The next search waits 15 seconds plus one second per tenth of health the player
                // lost, rounded; at 40 of 100 health co is 0.4 and leftStep is 6, giving 21
                // seconds, while full health or more gives exactly 15.
                float co = StringUtils.GetFloatValue(_Our[0].Hp) / StringUtils.GetFloatValue(_Our[0].MaxHp);
                int leftStep = Mathf.RoundToInt((1f - co) / 0.1f);
                GameMaster.BorcastGameMaster(GameMaster.MasterResponse.CheckGameLevel);
                if (leftStep > 0)
                {
                    leftStep += 15;
                }
                else
                {
                    leftStep = 15;
                }
                SearchEnemy(leftStep);
            }
        }
        else
        {
            AddBattleLog("\n[666666]战斗失败[-]");
            GameObject go = UILoader.load("Prefab/PlayerLose", this.gameObject.transform.Find("battle_field").gameObject);
            go.transform.localPosition = new Vector3(0, 70, 0);
            Destroy(go, 3.0f);
            if (bFeature.Contains(BattleFieldFeature.PVPBattleField))
            {
                PvpBattleEnd(isEnemyDead);
                return;
            }
            else
            {
                // A PvE loss logs a blessing line and goes to Heal; stage mode 1 also reports the
                // defeat with zero rewards and no loot.
                AddBattleLog("[000000]玩家获得门派武学祝福，下一次战斗时，玩家的气血上限提高了5%.[-]");
                if (_CurrentStage.mode == 1)
                    TelsavanSocket.SendMessageSilently(SwordmanCommand.UploadBattleInfo(_CurrentStage.cid, 0, 0, Swordman.Instance.MapID, 0, null));
                Heal();
            }
        }
        // Units stay visible for two seconds after the result before they are all hidden.
        Invoke("HiddenAllBattleUnit", 2);
        AddBattleLog("");
    }

    private void PvpBattleEnd(bool isPlayerWin)
    {
        // The PvP bonus is 5 to 9 on a win and 1 to 4 on a loss, since Unity's integer Range
        // excludes its upper bound; the upload also carries the opponent Elo from LoadBattleEnemy
        // and 1 for a win or 0 for a loss.
        int bonus = 0;
        if (isPlayerWin)
        {
            bonus = UnityEngine.Random.Range(5, 10);
            TelsavanSocket.SendMessageSilently(SwordmanCommand.UploadPvpBattleInfo(_Elo, bonus, 1));
        }
        else
        {
            bonus = UnityEngine.Random.Range(1, 5);
            TelsavanSocket.SendMessageSilently(SwordmanCommand.UploadPvpBattleInfo(_Elo, bonus, 0));
        }
        // Clearing the PvP flag lets the next fight include the pet and show stage enemies unless
        // another PvP opponent is loaded.
        if (bFeature.Contains(BattleFieldFeature.PVPBattleField))
        {
            bFeature.Remove(BattleFieldFeature.PVPBattleField);
        }
        AddBattleLog(BattleLogUtils.MakePvpResult(bonus.ToString()));
        // PvP always waits a flat 15 seconds, without the health-based delay of PvE.
        SearchEnemy(15);
        Invoke("HiddenAllBattleUnit", 2);
    }

    private void HiddenAllBattleUnit()
    {
        // Only the objects are deactivated and unit state is left as is; LoadBattleEnemy and
        // ResetPlayerUnit reactivate the slots they use.
        for (int i = 0; i < _Our.Count; i++)
        {
            BattleUnit ally = _Our[i];
            ally.gameObject.SetActive(false);
        }
        for (int i = 0; i < _Enemys.Count; i++)
        {
            BattleUnit enemy = _Enemys[i];
            enemy.gameObject.SetActive(false);
        }
    }

    private IEnumerator BattleHalt(string[] s)
    {
        // s holds a message template with a %s placeholder and a second count as text; for "30"
        // the label shows 30, 29 and so on down to 1, one per second.
        UILabel lab = gameObject.transform.Find("battle_field/NextFight").GetComponent<UILabel>();
        lab.gameObject.SetActive(true);
        int sec = StringUtils.GetIntValue(s[1]);
        // A count of 0 or less skips the countdown and goes straight to the connection check.
        for (int i = 0; i < sec; i++)
        {
            lab.text = s[0].Replace("%s", (sec - i).ToString());
            yield return new WaitForSeconds(1.0f);
        }
        // While the socket is disconnected no fight starts; a new 15-second search is queued with
        // the label still shown, so the cycle keeps retrying until the connection returns.
        if (SocketManager.GetInstance().GetSocketState() == SocketManager.STATE.DISCONNECT)
        {
            SearchEnemy(15);
            AddBattleLog("[FF0000]" + TextResource.Instance.Text("Common.NetworkError") + "[-]");
            yield break;
        }
        else
        {
            PrepareToFight();
            lab.gameObject.SetActive(false);
        }
    }
	
	private void Fanji(Fanji fanji)
	{
		// Counterattacks reuse the random target picker, with the side taken from the Fanji
		// object.
		AttackTarget(fanji.Attack,fanji.Target);
	}

	private void AttackTarget(Attack attack,bool targetIsEnemy){
        // A null attack hits nothing.
        if (attack == null)
        {
            return;
        }
        // roster holds indices of Normal units on the target side; each hit picks one at random
        // and removes it, so one attack never hits a unit twice, and with Target 3 against two
        // standing enemies both are hit once and the third pass finds the roster empty.
        List<int> roster = new List<int>();
        if (targetIsEnemy)
        {
            for (int i = 0; i < _Enemys.Count; i++)
            {
                if (_Enemys[i].State == BattleUnit.UnitState.Normal)
                {
                    roster.Add(i);
                }
            }
        }
        else
        {
            for (int i = 0; i < _Our.Count; i++)
            {
                if (_Our[i].State == BattleUnit.UnitState.Normal)
                {
                    roster.Add(i);
                }
            }
        }
        //times of target
        for (int i = 0; i < attack.Target; i++)
        {
            if (roster.Count < 1)
                continue;
            int r = UnityEngine.Random.Range(0, roster.Count);
            if (targetIsEnemy)
            {
                _Enemys[roster[r]].TakeAttack(attack);
            }
            else {
                _Our[roster[r]].TakeAttack(attack);
            }
            roster.RemoveAt(r);
        }
	}
	
    private void ResetPlayerUnit()
    {
        // The player's stats come from Swordman each fight; after a loss Struggle raises Hp by 5%
        // with integer division, 1000 becoming 1050, and sets Maxhp to the same value.
        Character player = Swordman.Instance.GetCharacter();
        if (bFeature.Contains(BattleFieldFeature.Struggle))
        {
            player.Hp = (StringUtils.GetIntValue(player.Hp) * 105 / 100).ToString();
            player.Maxhp = player.Hp;
        }
        _Our[0].Reset(player);
        _Our[0].gameObject.SetActive(true);
        // Speed is added to sumSpeed only for units that fight, so the pet's speed counts only
        // when it joins.
        sumSpeed += StringUtils.GetIntValue(_Our[0].Speed);
        _Our[0].State = BattleUnit.UnitState.Normal;
        _Our[0].LogName = "[9933FF]" + _Our[0].Name + "[-]";

        // The pet joins only when the selected pet slot holds a value above zero and the fight is
        // not PvP; otherwise slot 1 is marked EmptyUnit so every loop skips it.
        if (Swordman.Instance.Pets.petList[Swordman.Instance.Pets.p] > 0
            && !bFeature.Contains(BattleFieldFeature.PVPBattleField))
        {
            _Our[1].gameObject.SetActive(true);
            _Our[1].Reset(Swordman.Instance.GetPetCharacter());
            _Our[1].State = BattleUnit.UnitState.Normal;
            _Our[1].LogName = "[9933FF]" + _Our[1].Name + "[-]";
            sumSpeed += StringUtils.GetIntValue(_Our[1].Speed);
        }
        else
        {
            _Our[1].State = BattleUnit.UnitState.EmptyUnit;
            _Our[1].gameObject.SetActive(false);
        }
    }

	private void LoadBattleEnemy(){
		// A next-battle id of -3 selects a PvP opponent; any other id is a stage id looked up
		// through StageDao.
		int stageId = Swordman.Instance.GetNextBattle();
        List<Character> es = new List<Character>();
        if (stageId == -3)
        {
            int c = StringUtils.GetIntValue(Swordman.Instance.PvpCoin);
            // With no PvP coin left the method calls itself to ask again for the next battle, and
            // returns so this call adds nothing.
            if (c < 1)
            {
                LoadBattleEnemy();
                return;
            }
            // A coin is spent and the PvP flag set only when an opponent is present; otherwise the
            // list stays empty and every enemy slot is emptied below.
            if (Swordman.Instance.NextPvpEnemy != null)
            {
                es.Add(Swordman.Instance.NextPvpEnemy);
                _Elo = Swordman.Instance.NextPvpEnemy.Elo;
                bFeature.Add(BattleFieldFeature.PVPBattleField);
                Swordman.Instance.PvpCoin = StringUtils.DecreaseIntValue(Swordman.Instance.PvpCoin, 1);
            }
        }
        else
        {
            _CurrentStage = StageDao.GetStage(stageId);
            // In stage mode 0 there is a 5 in 1000 chance that the stage is swapped for the one
            // whose id is in enemy2, and the rewards then come from that stage.
            if (_CurrentStage.mode == 0 && UnityEngine.Random.Range(0, 1000) < 5)
            {
                _CurrentStage = StageDao.GetStage(_CurrentStage.enemy2);
            }
            es = Stage.GetEnemy(_CurrentStage);
        }
		// Enemies fill slots in order, slots past the list are hidden and marked EmptyUnit, and
		// enemies past the third are not used; each enemy adds its speed plus five per level to
		// sumSpeed, so a level 10 enemy of speed 30 adds 80.
		for (int i = 0; i < _Enemys.Count; i++) {
            if (i < es.Count)
            {
                _Enemys[i].gameObject.SetActive(true);
                _Enemys[i].Reset(es[i]);
                sumSpeed += StringUtils.GetIntValue(es[i].Speed) + StringUtils.GetIntValue(es[i].Lv) * 5;
                _Enemys[i].State = BattleUnit.UnitState.Normal;
                _Enemys[i].LogName = "[0000FF]" + _Enemys[i].Name + "[-]";
                if (bFeature.Contains(BattleFieldFeature.PVPBattleField))
                {
                    _Enemys[i].FloppyAvator(true);
                }
                else {
                    _Enemys[i].FloppyAvator(false);
                }
                AddBattleLog(BattleLogUtils.MakeFoundEnemyBattleLog(_Enemys[i].Name, _Enemys[i].Lv, _Enemys[i].MaxHp));
            }
            else
            {
                _Enemys[i].gameObject.SetActive(false);
                _Enemys[i].State = BattleUnit.UnitState.EmptyUnit;
            }
        }
        // A blank line closes the list of found enemies.
        AddBattleLog("");
	}
	#endregion

	#region functional method
    public void AddBattleLog(string line)
    {
       _battlelog.Add(line);
    }

    public void RunInBackground()
    {
        // Depth -2 puts the panel behind others and depth 200 in front.
        gameObject.GetComponent<UIPanel>().depth = -2;
    }

    public void RunInFront()
    {
        gameObject.GetComponent<UIPanel>().depth = 200;
    }
    public void CallChangeMap()
    {
        UILoader.load("Prefab/MapPanel", NGUITools.GetRoot(this.gameObject));
    }

    #endregion

    #region infteracter methods
    public void Action(GameObject o)
    {
        // Buttons route here by the clicked object's name; prefix checks let one branch serve
        // every numbered auto-sale toggle and any name starting with Chat or sendButton.
        string name = o.name;
        if (name == "BattleConfig")
        {
            // The checkboxes are redrawn from the stored config before the dialog opens.
            SetupAutoSale();
            gameObject.transform.Find("Interacter/BattleConfig").gameObject.SetActive(true);
        }
        else if (name == "FastBattle")
        {
            TryFastBattle();
        }
        else if (name == "AutoSaleConfig")
        {
            gameObject.transform.Find("Interacter/BattleConfig").gameObject.SetActive(false);
            // Closing the dialog is when the config goes to the server; the toggles only change it
            // locally.
            TelsavanSocket.SendMessageSilently(SwordmanCommand.SaveBattleConfig());
        }
        else if (name.StartsWith("AutoSale_"))
        {
            // The number after AutoSale_ indexes BattleAutoConfig; a value of 1 becomes 0, any
            // other value becomes 1, and the checkboxes are redrawn.
            int sale_at = StringUtils.GetIntValue(name.Replace("AutoSale_", string.Empty));
            if (Swordman.Instance.BattleAutoConfig[sale_at] == 1)
            {
                Swordman.Instance.BattleAutoConfig[sale_at] = 0;
            }
            else {
                Swordman.Instance.BattleAutoConfig[sale_at] = 1;
            }
            SetupAutoSale();
        }
        else if (name.StartsWith("Chat"))
        {
            ChangeChat();
        }
        else if (name.StartsWith("sendButton"))
        {
            sendMsg();
        }
    }

    public void TryFastBattle()
    {
        // The price depends on how many fast battles were bought; with enough cash the tip
        // confirms into FastBattle, otherwise into the payment screen.
        int need = GameUtils.getInstance().GetBuyFasterBattlePrice(Swordman.Instance.BuyFastBattleTimes);
        if (Swordman.Instance.GetCash() >= need)
        {
            SwordmanTips.ShowTips(this.gameObject, TextResource.Instance.FormatedText("battle.fasterBattle", need), SwordmanTips.Style.TwoButton, FastBattle);
        }
        else
        {
            SwordmanTips.ShowTips(this.gameObject, TextResource.Instance.FormatedText("battle.nocashForFasterBattle", need), SwordmanTips.Style.TwoButton, CallPayment);
        }
    }

    public void ChangeChat()
    {
        // The button label names the panel the next tap switches to, so it shows the chat title
        // while the battle log is up and the other way round.
        if (isChat)
        {
            gameObject.transform.Find("battlelog/chatLog").gameObject.SetActive(false);
            gameObject.transform.Find("battlelog/log").gameObject.SetActive(true);
            gameObject.transform.Find("battlelog/border/ActionArea/Chat/Label").GetComponent<UILabel>().text = "聊天系统";
            isChat = false;
        }
        else
        {
            gameObject.transform.Find("battlelog/chatLog").gameObject.SetActive(true);
            gameObject.transform.Find("battlelog/log").gameObject.SetActive(false);
            gameObject.transform.Find("battlelog/border/ActionArea/Chat/Label").GetComponent<UILabel>().text = "战斗记录";
            isChat = true;
        }
    }

    private void CallPayment()
    {
        Payment.MakePayment(this.gameObject);
    }

    private void FastBattle()
    {
        // Fast battle is one server command; no reply is read here.
        TelsavanSocket.SendMessageSilently(SwordmanCommand.OfflineBattle(1));
    }

    private void Blink()
    {
        StartCoroutine("BlinkWork");
    }

    private IEnumerator BlinkWork()
    {
        // For 20 ticks of 0.05 seconds, about one second, the object is shown with chance 19 in 99
        // per tick, since Range(1, 100) gives 1 to 99 and only 81 to 99 pass; it always ends
        // hidden.
        GameObject o = gameObject.transform.Find("battle_field/blink").gameObject;
        for (int i = 0; i < 20; i++)
        {
            if (UnityEngine.Random.Range(1, 100) > 80)
            {
                o.SetActive(true);
            }
            else
            {
                o.SetActive(false);
            }
            yield return new WaitForSeconds(0.05f);
        }
        o.SetActive(false);
    }
    private void SetupAutoSale()
    {
        int[] auto = Swordman.Instance.BattleAutoConfig;
        // Only the first five entries are drawn, matching AutoSale_0 to AutoSale_4; 0 shows
        // unchecked and any other value checked.
        for (int i = 0; i < 5; i++)
        {
            UISprite u = gameObject.transform.Find("Interacter/BattleConfig/Config/AutoSale_" + i + "/Sprite").GetComponent<UISprite>();
            if (auto[i] == 0)
            {
                u.spriteName = "unchecked";
            }
            else
            {
                u.spriteName = "checked";
            }
        }
    }

    private void AfterStageBreak()
    {
        int cur = StringUtils.GetIntValue(Swordman.Instance.Step);
        // Reaching step 8 grants the pet in slot 0 and selects it, which lets ResetPlayerUnit
        // bring the pet into later non-PvP fights.
        switch (cur)
        {
            case 8:
                Swordman.Instance.Pets.petList[0] = 1;
                Swordman.Instance.Pets.p = 0;
                break;
        }
    }
    #endregion

    #region  auto household GotyeCalbackConcres
    public void onLogin(GotyeStatusCode code, GotyeUser loginUser)
    {
        // On success the nickname update is delayed two seconds and the room list is requested,
        // leading to onGetRoomList; on failure login is retried at once with the same name, and
        // each further failure retries again.
        if (code == GotyeStatusCode.CodeOK || code == GotyeStatusCode.CodeReloginOK)
        {
            Debug.Log("gotype Api 登陆成功");
            Invoke("ChangeUserChatName", 2);
            api.ReqRoomList(0); 
        }
        else {
            Debug.Log("gotype Api 登陆失败");
            gotye.GotyeAPI.GetInstance().Login(Global.LAST_SERVER + "-" + Swordman.Instance.Uid, null);
        }
    }
    private void ChangeUserChatName()
    {
        // The update carries the logged-in name, the player's screen name as nickname and, for VIP
        // players, Info such as VIP3, which addItem shows as a tag before the name.
        GotyeUser user = new GotyeUser(gotye.GotyeAPI.GetInstance().GetLoginUser().Name);
        user.NickName = Swordman.Instance.ScreemName;
        if (Swordman.Instance.GetVIP() > 0)
        {
            user.Info = "VIP" + Swordman.Instance.GetVIP();
        }
        gotye.GotyeAPI.GetInstance().ReqModifyUserInfo(user, null);
    }
    private void showInListView(List<GotyeMessage> messageList)
    {
        // A null list is ignored; otherwise each message is formatted by addItem in order.
        if (null == messageList)
        {
            return;
        }
        foreach (GotyeMessage msg in messageList)
        {
            addItem(msg,true);
        }
    }
    private void addItem(GotyeMessage msg,bool h)
    {
        // Sender details are fetched per message to get the nickname and the Info tag.
        GotyeUser u = gotye.GotyeAPI.GetInstance().getUserDetail(msg.Sender.Name, true);
        string userInfo = u.Info;
        string txt = string.Empty;
        DateTime msgTime = Global.getDateTime((int)msg.Date);
        string showTime = string.Empty;
        // Hours and minutes are zero-padded, so 9:05 is shown as 09:05.
        if (msgTime.Hour < 10)
        {
            showTime = "0" + msgTime.Hour;
        }
        else { showTime += msgTime.Hour; }
        showTime += ":";
        if (msgTime.Minute < 10)
        {
            showTime += "0" + msgTime.Minute;
        }
        else { showTime += msgTime.Minute; }
        // Senders with a non-empty Info get a bracketed tag before their name; the colour codes
        // are NGUI markup closed by [-].
        if (userInfo != string.Empty && userInfo != null)
        {
            txt = "[000000][FF00FF][" + userInfo + "][-][0000FF]" + u.NickName + "[-]:" + msg.Text + "[7E7E7E][" + showTime + "][-][-]";
        }
        else
        {
            txt = "[000000][0000FF]" + u.NickName + "[-]:" + msg.Text + "[7E7E7E][" + showTime + "][-][-]";
        }
        AddMsgLog(txt);
        index++;
    }

    public override void onReceiveMessage(GotyeMessage message)
    {
        // Only messages addressed to the current room are shown, so room must already be set by
        // onGetRoomList.
        if (message.Receiver.ID == this.room.ID)
            addItem(message,false);
    }
    public override void onSendMessage(GotyeStatusCode code, GotyeMessage message)
    {
        // Messages this user sends appear through this callback rather than in sendMsg, once the
        // send is reported.
        addItem(message,false);
        gotye.GotyeAPI.GetInstance().PlayMessage(message);
    }
    public void AddMsgLog(string line)
    {
        _msglog.Add(line);
    }
    private void sendMsg()
    {
        // Empty input and the placeholder text are both rejected with a toast.
        string txt = msgSend.text.Trim();
        if (string.IsNullOrEmpty(txt) || txt == "请输入文字")
        {
            TelsavanToast.MakeToast("请输入文字", gameObject);
            return;
        }
        // Both the label and the UIInput value are cleared before the message is sent.
        msgSend.text = string.Empty;
        msgSend.gameObject.GetComponent<UIInput>().value = string.Empty;
        GotyeMessage msg = GotyeMessage.CreateTextMessage(room, txt);
        GotyeAPI.GetInstance().SendMessage(msg);
    }
    #endregion

    #region  data define
    private UITextList _battlelog;
    private UITextList _msglog;
    private UILabel msgSend;
    private List<BattleUnit> _Our;
    private List<BattleUnit> _Enemys;
    /// <summary>
    /// Total speed of all active units in the current fight, rebuilt in PrepareToFight.
    /// </summary>
    private int sumSpeed;
    /// <summary>
    /// Pass counter of Fight, given to IsAttackAble.
    /// </summary>
    private int step;
    /// <summary>
    /// Stage of the current PvE fight, read by the reward code; PvP fights leave it unchanged.
    /// </summary>
    private Stage _CurrentStage;
    /// <summary>
    /// Skill effect shown during Fight, kept so BattleEnd can destroy it.
    /// </summary>
    private GameObject _Stunt;
    public enum BattleFieldFeature { PVPBattleField, Struggle }
    /// <summary>
    /// Struggle is set by Heal after a loss and cleared by SearchEnemy; PVPBattleField is set when
    /// a PvP opponent loads and cleared in PvpBattleEnd.
    /// </summary>
    private HashSet<BattleFieldFeature> bFeature = new HashSet<BattleFieldFeature>();
    /// <summary>
    /// Percent rates with 100 meaning no event bonus, replaced in Awake from config.
    /// </summary>
    private int eventLootRate = 100;
    private int eventGoldRate = 100;
    private int eventExpRate = 100;
    /// <summary>
    /// Opponent Elo captured in LoadBattleEnemy for the PvP upload.
    /// </summary>
    private int _Elo = 0;
    /// <summary>
    /// True while the chat panel is shown instead of the battle log.
    /// </summary>
    bool isChat = false;
    /// <summary>
    /// Chat room for this server, set in onGetRoomList.
    /// </summary>
    GotyeRoom room;
    int index = 0;
    #endregion
}
