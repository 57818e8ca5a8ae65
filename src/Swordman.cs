/*
 * Holds the player's hero state as a lazily created singleton, and keeps most numeric values as
 * strings that are parsed through StringUtils when read. Equipped gear lives in a dictionary of
 * encoded gear strings keyed by numeric position, while the Gears list holds backpack gear; GearUp
 * and SaveGear move pieces between the two. GetCharacter builds a combat Character from this
 * state: it decodes each worn piece, applies suit bonuses by piece count, then adds passive
 * skills, treasure HP, meridians and the pet that GetPetCharacter builds. Reset throws all of it
 * away by replacing the instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// Swordman hero class
/// </summary>
public class Swordman
{
    private string uid;
    private string screemName;
    private string exp;
    private string alchemyExp;
    private string lv;
    private string alchemyLv;
    private string pvpRank;
    /// <summary>
    /// Defaults to "1", so school-based lookups parse to 1 until a real value is set.
    /// </summary>
    private string school = "1";
    private string soul;
    private string root;
    private string power;
    private string bossCoin;
    private string pvpCoin;
    private string guild;
    private string meridians;
    private string transmigration;
    private string godpoint;
    private string step;
    private long nextFight;
    private int mapID;
    private int[] battleAutoConfig = new int[5];
    private string cash;
    private string coin;
    private string vip;
    private OfflineReward offlineReward;
    private string maxGearCount;
    /// <summary>
    /// Non-generic queue of boxed battle ids: AddNextBattle enqueues ints and GetNextBattle casts
    /// each one back to int.
    /// </summary>
    private Queue BattleQueue = new Queue();
    private List<Gear> gears = new List<Gear>();
    /// <summary>
    /// Maps a position key (the numeric value of GameUtils.GearPostion written as a string) to an
    /// encoded gear; a missing or empty value means the slot is empty.
    /// </summary>
    private Dictionary<string, string> equip = new Dictionary<string, string>();
    /// <summary>
    /// Item id to count; AddJewellery never leaves a count below zero.
    /// </summary>
    private Dictionary<string, int> items = new Dictionary<string, int>();
    private Dictionary<int, int> battleState = new Dictionary<int, int>();
    /// <summary>
    /// Nine values handed to Character.AttachJinMai in GetCharacter.
    /// </summary>
    private int[] jinmai = new int[9];
    private int[] roads;
    public  int[] roadsMax = new int[]{1,1,50,12,10,10,10,12,1};
    public JsonData treasure;
    public int vipTtl;

    private SkillList skills = new SkillList();

    /// <summary>
    /// Private, so instances come only from Instance or Reset.
    /// </summary>
    private Swordman()
    {
    }
    private static Swordman instance = null;

    /// <summary>
    /// Any positive Root gives a flat score of 100 whatever the level; otherwise the score is the
    /// level derived from exp. GetVaildSkill passes this score to the skill list.
    /// </summary>
    public int GetLvScore()
    {
        if (StringUtils.GetIntValue(Root) > 0)
        {
            return 100;
        }
        return StringUtils.GetIntValue(Lv);
    }

    public Character GetCharacter()
    {
        Character ch = new Character();
        ch.Name = ScreemName;
        ch.Lv = Lv;
        ch.School = StringUtils.GetIntValue(School);
        ch.AvatorID = ch.School;
        ch.Uid = StringUtils.GetIntValue(Uid);
        ch.PvpRank = StringUtils.GetIntValue(pvpRank);
        ch.Soul = soul;
        ch.Root = this.root;
        ch.InitBasePower();
        // Counts worn pieces per suit id; pieces with Suit 0 are still worn but are not counted.
        Dictionary<int, int> suitCount = new Dictionary<int, int>();
        foreach (KeyValuePair<string, string> pair in equip)
        {
            string code = pair.Value;
            if (!string.IsNullOrEmpty(code))
            {
                Gear g = Gear.RecoverFromCode(code);
                if (g.Suit > 0)
                {
                    int sid = g.Suit;
                    if (suitCount.ContainsKey(sid))
                    {
                        suitCount[sid] = suitCount[sid] + 1;
                    }
                    else
                    {
                        suitCount[sid] = 1;
                    }
                }
                ch.WearGear(g);
            }
        }
        if (suitCount.Count > 0)
        {
            foreach (KeyValuePair<int, int> pair in suitCount)
            {
                // A suit with fewer than six pieces gives nothing. Tiers stack: 6 or 7 pieces
                // apply tier one, 8 or 9 add tier two, and 10 or more add tier three, so 8 pieces
                // of one suit call EnchanceBySuit twice.
                if (pair.Value < 6)
                {
                    continue;
                }
                int sid = pair.Key;
                // A suit id that GearSuitDao cannot find is skipped.
                GearSuit suit = GearSuitDao.GetGearSuitByID(sid);
                if (suit == null)
                {
                    continue;
                }
                if (pair.Value > 5)
                {
                    ch.EnchanceBySuit(suit.t1, suit.g1);
                }
                if (pair.Value > 7)
                {
                    ch.EnchanceBySuit(suit.t2, suit.g2);
                }
                if (pair.Value > 9)
                {
                    ch.EnchanceBySuit(suit.t3, suit.g3);
                }
            }
        }
        // GetVaildSkill resets the shared skill list before reading it, so the passives follow the
        // current level score, VIP and school.
        ch.UsePassiveSkills(GetVaildSkill());
        // ExtHp is text, so it is parsed, raised by treasure ability 302 and written back as a
        // string.
        ch.ExtHp = "" +(StringUtils.GetIntValue(ch.ExtHp) + this.getTreasureById(302));
        ch.AttachJinMai(jinmai);
        // The pet is attached with its index and its exp entry from Pets.
        ch.AttachPet(GetPetCharacter(),Pets.p,Pets.petExp[Pets.p]);

        return ch;
    }

    /// <summary>
    /// Replaces the singleton with an empty hero, so references taken from the old instance no
    /// longer reflect current state.
    /// </summary>
    public static void Reset()
    {
        instance = new Swordman();
    }

    /// <summary>
    /// Creates the hero on first access when Reset has not run yet.
    /// </summary>
    public static Swordman Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new Swordman();
            }
            return instance;
        }
    }
    /// <summary>
    /// Returns the Guid of the gear that was just equipped.
    /// </summary>
    public int GearUp(Gear g)
    {
        // The order matters. The new gear goes into the slot first and is then dropped from the
        // backpack by Guid, and the previous code from that slot, if any, is decoded and put back
        // into the backpack.
        string old = GetEquip(g.Postion);
        Gear old_g = string.IsNullOrEmpty(old) ? null : Gear.RecoverFromCode(old);
        PutEquip(g);
        RemoveGear(g);
        if (old_g != null)
            Gears.Add(old_g);
        return g.Guid;
    }
    /// <summary>
    /// Queued battles come first and each is used once. With an empty queue the current map is used
    /// when it is positive, and 1 otherwise. Example: after AddNextBattle(7) with mapID 3, calls
    /// return 7, then 3, 3 and so on.
    /// </summary>
    public int GetNextBattle()
    {
        int battle = 1;
        if (BattleQueue.Count > 0)
        {
            battle = (int)BattleQueue.Dequeue();
        }
        else if (mapID> 0)
        {
            battle = mapID;
        }
        return battle;
    }
    public int GetLevel()
    {
        return StringUtils.GetIntValue(Lv);
    }
    public int GetSoul()
    {
        return StringUtils.GetIntValue(Soul);
    }
    public int GetCoin()
    {
        return StringUtils.GetIntValue(Coin);
    }

    public int GetMeridians()
    {
        return StringUtils.GetIntValue(this.Meridians);
    }
    public int GetTransmigration()
    {
        return StringUtils.GetIntValue(Transmigration);
    }
    public int GetCash()
    {
        return StringUtils.GetIntValue(Cash);
    }
    public bool IsGearRepoFull()
    {
        // The backpack counts as full when StringUtils, given MaxGearCount and the number of
        // backpack gears, yields less than 1.
        return StringUtils.DecreaseIntValueToInt(MaxGearCount, Gears.Count) < 1;
    }
    public string MaxGearCount
    {
        get { return maxGearCount; }
        set { maxGearCount = value; }
    }
    public string Uid
    {
        get { return uid; }
        set { uid = value; }
    }
    public string ScreemName
    {
        get { return screemName; }
        set { screemName = value; }
    }
    public string Exp
    {
        get { return exp; }
        set { exp = value; }
    }
    public OfflineReward OfflineReward
    {
        get { return offlineReward; }
        set { offlineReward = value; }
    }
    public string Lv
    {
        // The level is worked out again from exp on every read, so a value written through the
        // setter lasts only until the next get.
        get { lv = GameUtils.getInstance().GetLevel(exp) + ""; return lv; }
        set { lv = value; }
    }
    public string Power
    {
        get { return power; }
        set { power = value; }

    }
    public string School
    {
        get { return school; }
        set { school = value; }
    }
    public string Soul
    {
        get { return soul; }
        set { soul = value; }
    }
    public string Root
    {
        get { return root; }
        set { root = value; }
    }
    public int MapID
    {
        get { return mapID; }
        set { mapID = value; }
    }
    public SkillList Skills
    {
        get
        {
            return skills;
        }
        set { skills = value; }
    }
    public string Cash
    {
        get { return cash; }
        set { cash = value; }
    }
    public string Coin
    {
        get { return coin; }
        set { coin = value; }
    }
    public string Meridians
    {
        get { return meridians; }
        set { meridians = value; }
    }
    public string Transmigration
    {
        get { return transmigration; }
        set { transmigration = value; }
    }
    public string Godpoint
    {
        get { return godpoint; }
        set { godpoint = value; }
    }
    public string Vip
    {
        get { return vip; }
        set { vip = value; }
    }
    public string Guild
    {
        // Returns a fixed text and never reads the guild field.
        get { return "无帮派"; }
        set { guild = value; }
    }
    public long NextFight
    {
        get { return nextFight; }
        set { nextFight = value; }
    }
    public string Step
    {
        get { return step; }
        set { step = value; }
    }
    public int[] BattleAutoConfig
    {
        get { return battleAutoConfig; }
        set { battleAutoConfig = value; }
    }

    public List<Gear> Gears // only backpack gears
    {
        get { return gears; }
        set { gears = value; }
    }
    public string BossCoin
    {
        get { return bossCoin; }
        set { bossCoin = value; }
    }
    /// <summary>
    /// The first battle recorded for a map stores 1; later calls add one each.
    /// </summary>
    public void AddBattleCount(int mapid)
    {
        if (battleState.ContainsKey(mapid))
        {
            battleState[mapid] = battleState[mapid] + 1;
        }
        else
        {
            battleState[mapid] = 1;
        }
    }
    public int GetBattleCount(int mapid)
    {
        if (battleState.ContainsKey(mapid))
        {
            return battleState[mapid];
        }
        return 0;
    }
    public Dictionary<int, int> BattleState
    {
        get { return battleState; }
        set { battleState = value; }
    }
    public Dictionary<string, string> Equip
    {
        get { return equip; }

        set { equip = value; }
    }
    /// <summary>
    /// A missing key returns an empty string, which callers using IsNullOrEmpty treat as an empty
    /// slot.
    /// </summary>
    public string GetEquip(string pos)
    {
        if (equip.ContainsKey(pos))
        {
            return Equip[pos];
        }
        return string.Empty;
    }
    public void PutEquip(string pos, string gearCode)
    {
        Equip[pos] = gearCode;
    }
    public void PutEquip(Gear g)
    {
        // Builds the key from the enum's numeric value, the same form the GetEquip overloads use,
        // so every lookup hits the same slot.
        string pos = ((int)g.Postion).ToString();
        PutEquip(pos, g.ToCode());
    }
    public string GetEquip(int pos)
    {
        return GetEquip(pos.ToString());
    }
    public string GetEquip(GameUtils.GearPostion pos)
    {
        string code = ((int)pos).ToString();
        return GetEquip(code);
    }
    /// <summary>
    /// FindAll returns a new list of backpack gears for that position; equipped gear is not
    /// included.
    /// </summary>
    public List<Gear> GearFilter(GameUtils.GearPostion pos)
    {
        System.Predicate<Gear> match = delegate(Gear obj)
        {
            return obj.Postion == pos;
        };
        return Gears.FindAll(match);
    }
    public List<Gear> GetGears()
    {
        // tem points at the stored list, so the sort reorders the backpack itself and not a copy.
        List<Gear> tem = Gears;
        tem.Sort(new GearCompare());
        return tem;
    }
    public void RemoveGear(Gear g)
    {
        if (g != null)
        {
            RemoveGear(g.Guid);
        }
    }

    /// <summary>
    /// Removes only the first gear with a matching Guid and does nothing when none matches.
    /// </summary>
    public void RemoveGear(int guid)
    {
        int n = Gears.Count;
        for (int i = 0; i < n; i++)
        {
            Gear g = Gears[i];
            if (g.Guid == guid)
            {
                gears.RemoveAt(i);
                break;
            }
        }
    }


    public int GetSchool()
    {
        return StringUtils.GetIntValue(School);
    }
    public List<Skill> GetVaildSkill()
    {
        // Rebuilds the shared skill list from level score, VIP and school before returning its
        // valid skills.
        skills.Reset(GetLvScore(), GetVIP(),StringUtils.GetIntValue(School));
        return skills.VaildSkills;
    }

    public string PvpRank
    {
        get { return pvpRank; }
        set { pvpRank = value; }
    }


    public int GetVIP()
    {
        return GameUtils.getInstance().GetVip(Vip);
    }


    public List<PvpState> PvpEnemys
    {
        get { return pvpEnemys; }
        set { pvpEnemys = value; }
    }
    public string PvpCoin
    {
        get { return pvpCoin; }
        set { pvpCoin = value; }
    }

    public Dictionary<string, int> Items
    {
        get { return items; }
        set { items = value; }
    }
    private int buyBossCoinTimes = 0;
    private int buyFastBattleTimes = 0;
    public Character NextPvpEnemy
    {
        get
        {
            return nextPvpEnemy;
        }
        set
        {
            nextPvpEnemy = value;
        }
    }
    public void AddNextBattle(int battleID)
    {
        BattleQueue.Enqueue(battleID);
    }
    public int GetJewelleryVolume(string id)
    {
        if (!items.ContainsKey(id)) { return 0; }
        return items[id];
    }
    public void AddJewellery(string id, int vol)
    {
        // Ids "0" and any id that parses below 30000 are ignored. The sum is clamped at zero:
        // holding 3 and adding -5 gives -2, which is stored as 0.
        if (id.Equals("0") || StringUtils.GetIntValue(id) < 30000) { return; }
        items[id] = GetJewelleryVolume(id) + vol;
        if (items[id] < 0) { items[id] = 0; }
    }
    public int[] Jinmai
    {
        get { return jinmai; }
        set { jinmai = value; }
    }
    public int[] Roads
    {
        get { return roads; }
        set { roads = value; }
    }
    public void CostJewellery(string id, int vol)
    {
        // Spends through AddJewellery, so the same id filter and the zero floor apply.
        AddJewellery(id, -vol);
    }
    public int GetPower()
    {
        return StringUtils.GetIntValue(power);
    }
    public void SaveGear(Gear g)
    {
        string pos = ((int)g.Postion).ToString();
        // The position must already be in Equip, because the indexer throws KeyNotFoundException
        // for a missing key.
        string old = Equip[pos];
        Gear old_g = Gear.RecoverFromCode(old);
        // If the equipped piece in that slot has the same Guid, its stored code is rewritten.
        // Otherwise the backpack copy is removed and the new one is appended, which moves it to
        // the end of the list.
        if (g.Guid == old_g.Guid)
        {
            Equip[pos] = g.ToCode();
        }
        else
        {
            RemoveGear(g.Guid);
            Gears.Add(g);
        }
    }
    public string AlchemyExp
    {
        get {
            // A null or empty value reads as "0" so callers can parse it.
            if(alchemyExp == null || alchemyExp.Equals(string.Empty))
            {
                return "0";
            }
            return alchemyExp; }
        set { alchemyExp = value; }
    }
    //购买boss币的次数
    public int BuyBossCoinTimes
    {
        get { return buyBossCoinTimes; }
        set { buyBossCoinTimes = value; }
    }

    //购买快速探险的次数
    public int BuyFastBattleTimes
    {
        get { return buyFastBattleTimes; }
        set { buyFastBattleTimes = value; }
    }

    public ExtPower ExtPower
    {
        get
        {
            return extPower;
        }
        set
        {
            extPower = value;
        }
    }

    public Pets Pets
    {
        get 
        { 
            return pets; 
        }
        set 
        {
            pets = value ;
        }
    }
    public string AlchemyLv
    {
        get { 
            // Works from the raw alchemyExp field, not the AlchemyExp property, and is
            // recalculated on every read.
            alchemyLv = Alchemy.getLv(alchemyExp) + "";
            return alchemyLv; }
        set { alchemyLv = value; }
    }
    private long lastFlashNews = 0;
    private Character nextPvpEnemy;
    private List<PvpState> pvpEnemys = new List<PvpState>();
    private Pets pets = new Pets();
    private Queue<FlashNews> flashNews = new Queue<FlashNews>();

    public long LastFlashNews
    {
        get { return lastFlashNews; }
        set { lastFlashNews = value; }
    }

    private int mailCount = 0;

    public int MailCount
    {
        get { return mailCount; }
        set { mailCount = value; }
    }

    public Queue<FlashNews> FlashNews
    {
        get { return flashNews; }
        set { flashNews = value; }
    }

    private ExtPower extPower = new ExtPower();

    public Character GetPetCharacter()
    {
        Character ch = new Character();
        ch.Name = TextResource.Instance.Text("pet.name." + Pets.p);
        // Uses the lv field, which holds the value last computed or set through Lv.
        ch.Lv = lv;
        ch.AvatorID = 10 + Pets.p;
        int petExp = Pets.petExp[Pets.p];
        int lvPower = GameUtils.LevelPower(GetLevel());

        float rate = 0;

        // The loop runs from 0 to petExp inclusive. Steps 0–10 add 0.05 each, 11–20 add 0.1, 21–30
        // add 0.15 and 31–40 add 0.2, and steps past 40 add nothing. Example: petExp 12 gives
        // 11×0.05 + 2×0.1 = 0.75, and the ceiling is 0.55 + 1.0 + 1.5 + 2.0 = 5.05.
        for (int i= 0; i <= petExp;i++)
        {
            if (i<11)
                rate += 0.05f;
            else if (i < 21)
                rate += 0.1f;
            else if (i < 31)
                rate += 0.15f;
            else if (i < 41)
                rate += 0.2f;
        }

        // Each stat is (growth rate + that pet's base rate for the stat) × the power for the
        // hero's level.
        float atk = (rate + GameUtils.getInstance().PetAtkRate[Pets.p]) * lvPower;
        float sta = (rate + GameUtils.getInstance().PetStaRate[Pets.p]) * lvPower;
        float def = (rate + GameUtils.getInstance().PetDefRate[Pets.p]) * lvPower;
        float skl = (rate + GameUtils.getInstance().PetSkillRate[Pets.p]) * lvPower;
        float spd = (rate + GameUtils.getInstance().PetSpeedRate[Pets.p]) * lvPower;
        // Pet 0 gains 30% defence, pet 1 30% stamina, pet 2 30% attack and pet 3 10% on all five
        // stats; any other index gets no bonus.
        switch (Pets.p)
        {
            case 0:
                def *= 1.3f;
                break;
            case 1:
                sta *= 1.3f;
                break;
            case 2:
                atk *= 1.3f;
                break;
            case 3:
                sta *= 1.1f;
                def *= 1.1f;
                atk *= 1.1f;
                skl *= 1.1f;
                spd *= 1.1f;
                break;
            default:
                break;
        } 
        // Stats are rounded to the nearest int and stored as strings, the form Character uses.
        ch.Atk = Mathf.RoundToInt(atk)+"";
        ch.Def = Mathf.RoundToInt(def)+"";
        ch.Stamina = Mathf.RoundToInt(sta) + "";
        ch.Skill = Mathf.RoundToInt(skl) + "";
        ch.Speed = Mathf.RoundToInt(spd) + "";
        // Pet HP uses treasure ability 301, while the hero uses 302.
        ch.ExtHp = "" + (StringUtils.GetIntValue(ch.ExtHp) + this.getTreasureById(301));

        //饰品装备提高加成			

        string ringCode = pets.GetActivedEquip(GameUtils.GearPostion.Jiezhi);
        string necklaceCode = pets.GetActivedEquip(GameUtils.GearPostion.Xiangliang);
        // Only the ring and necklace codes of the pet's active equipment are applied, and empty
        // codes are skipped.
        if (!string.IsNullOrEmpty(ringCode))
        {
            ch.WearGear(Gear.RecoverFromCode(ringCode));
        }
        if (!string.IsNullOrEmpty(necklaceCode))
        {
            ch.WearGear(Gear.RecoverFromCode(necklaceCode));
        }

        // Runs last, after all stats and gear are set.
        ch.CalcDexAndHp();
        return ch;
    }
    //获取聚宝盆能力值
    public int getTreasureById(int id)
    {

        // Returns 0 when no treasure data is present or its treasureId parses to 0.
        if (treasure == null || StringUtils.GetIntValue(Instance.treasure["treasureId"].ToString()) == 0)
        {
            return 0;
        }
        // Each ability entry is an [id, value] pair. The value of the first entry whose id matches
        // is returned, and 0 is returned when none matches.
        for (int i = 0; i < treasure["ability"].Count; i++)
        {
            if (StringUtils.GetIntValue(treasure["ability"][i][0].ToString()) == id)
            {
                return StringUtils.GetIntValue(treasure["ability"][i][1].ToString());
            }
        }

        return 0;
    }


}
