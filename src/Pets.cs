/*
 * Pets keeps per-pet experience and equipment for the pet selected by p. Equipped gear is stored
 * as Gear.ToCode strings in petEquips, with two slots per pet: Jiezhi at p*2 and Xiangliang at
 * p*2+1. GearUp moves a gear from Swordman.Instance's inventory into its slot and sends back any
 * item it displaces, rebuilt by Gear.RecoverFromCode. PvpState is a stat snapshot of a Character
 * held mostly as strings: FromCharacter fills it, ToJson writes it with LitJson, and ToCharacter
 * builds a fresh Character from it.
 */
using System;
using System.Security;

using LitJson;

public class Pets
{
    /// <summary>
    /// Index of the current pet. petExp and petEquips are read at this index, so with 8 equip slots
    /// p must be 0-3.
    /// </summary>
    public int p;
    public int[] petList;
    public int[] petExp;
    public string[] petEquips = new string[8];
    public string[] extPower = new string[4];

    public void AddExp()
    {
        // Adds one point to the current pet; petExp must already have an entry at p.
        petExp[p] = petExp[p] + 1;
    }

    public int GearUp(Gear newGear)
    {
        // Only Jiezhi and Xiangliang positions have slots; every other position reads as empty.
        string oldGear = GetActivedEquip(newGear.Postion);
        if (!string.IsNullOrEmpty(oldGear))
        {
            // The stored code holds only ids and type values, so the displaced item is rebuilt
            // with fresh stats before it returns to inventory.
            Gear restGear = Gear.RecoverFromCode(oldGear);
            Swordman.Instance.Gears.Add(restGear);
        }
        // The slot is written before the item leaves inventory; the returned Guid is the newly
        // equipped item's.
        SetActivedEquip(newGear);
        Swordman.Instance.RemoveGear(newGear.Guid);
        return newGear.Guid;
    }

    public string GetPetEquip(int postion)
    {
        // An out-of-range position and a null array both read as empty instead of throwing.
        if (petEquips == null || petEquips.Length <= postion)
        {
            return string.Empty;
        }
        return petEquips[postion];
    }

    public void SetActivedEquip(Gear gear)
    {
        // Two slots per pet, so pet 2 uses indices 4 and 5.
        if (gear.Postion == GameUtils.GearPostion.Jiezhi)
        {
            petEquips[p * 2] = gear.ToCode();
        }
        else if (gear.Postion == GameUtils.GearPostion.Xiangliang)
        {
            petEquips[p * 2 + 1] = gear.ToCode();
        }

    }

    public string GetActivedEquip(GameUtils.GearPostion pos)
    {
        if (pos == GameUtils.GearPostion.Jiezhi)
        {
            return petEquips[p * 2];
        }
        else if (pos == GameUtils.GearPostion.Xiangliang)
        {
            return petEquips[p * 2 + 1];
        }
        return string.Empty;
    }
}

public class PvpState
{
    public int uid;
    public int rank;
    public int power;
    public int school;
    public int elo;

    public string minDex,
    maxDex,
    crt,
    dodge,
    hit,
    pvp,
    hp,
    maxHp,
    atk,
    speed,
    skill,
    stamina,
    def,
    lv,
    battleUnitName,
    avator;
    public int[] skills;

    public string ToJson()
    {
        JsonData json = new JsonData();

        JsonData sj = new JsonData();
        sj.SetJsonType(JsonType.Array);
        // A null skills array is written as an empty JSON array, so the Skills key is present
        // either way.
        if (skills != null)
        {
            for (int i = 0, l = skills.Length; i < l; i++)
            {
                sj.Add(skills[i]);
            }
        }

        // Key names are written exactly as shown: mostly capitalised, but battleUnitName and pvp
        // are lower case.
        json["Skills"] = sj;
        json["Uid"] = uid;
        json["Rank"] = rank;
        json["Power"] = power;
        json["School"] = school;
        json["Hp"] = hp;
        json["MaxHp"] = maxHp;
        json["Speed"] = speed;
        json["Skill"] = skill;
        json["Stamina"] = stamina;
        json["Def"] = def;
        json["Lv"] = lv;
        json["battleUnitName"] = battleUnitName;
        json["Avator"] = avator;
        json["Atk"] = atk;
        json["MaxDex"] = maxDex;
        json["MinDex"] = minDex;
        json["Crt"] = crt;
        json["Dodge"] = dodge;
        json["Hit"] = hit;
        json["pvp"] = pvp;

        return json.ToJson();
    }

    public Character ToCharacter()
    {
        Character role = new Character();
        role.Uid = Uid;
        role.School = school;
        role.Elo = elo;
        role.PvpRank = rank;

        // Hp starts at MaxHp, so the rebuilt character is at full health whatever Hp held.
        role.Hp = MaxHp;
        role.Maxhp = MaxHp;
        role.Lv = Lv;
        role.Name = BattleUnitName;
        // Avator is text in the snapshot and is converted to the character's integer id.
        role.AvatorID = StringUtils.GetIntValue(Avator);
        role.Stamina = Stamina;
        role.Atk = Atk;
        role.Speed = Speed;
        role.Skill = Skill;
        role.Def = Def;
        role.MinDex = MinDex;
        role.MaxDex = MaxDex;
        role.Crt = Crt;
        role.Dodge = Dodge;
        role.Hit = Hit;
        role.Pvp = Pvp;
        // The array is shared with this snapshot, not copied, so a change made through one shows
        // in the other.
        role.ZhudongSkill = skills;
        return role;
    }

    public void FromCharacter(Character c)
    {
        Uid = c.Uid;
        // Battle power is computed once, when the snapshot is taken.
        power = c.GetBattlePower();
        school = c.School;
        rank = c.PvpRank;
        elo = c.Elo;

        Hp = c.Hp;
        MaxHp = Hp;
        Lv = c.Lv;
        BattleUnitName = c.Name;
        MaxHp = c.Maxhp;
        Avator = c.AvatorID.ToString();
        Stamina = c.Stamina;
        Atk = c.Atk;
        Speed = c.Speed;
        Skill = c.Skill;
        Def = c.Def;
        MinDex = c.MinDex;
        MaxDex = c.MaxDex;
        Crt = c.Crt;
        Dodge = c.Dodge;
        Hit = c.Hit;
        Pvp = c.Pvp;

        skills = c.ZhudongSkill;
    }

    public string MinDex
    {

        get
        {
            return this.minDex;
        }

        set
        {
            this.minDex = value;
        }
    }

    public string MaxDex
    {

        get
        {
            return this.maxDex;
        }

        set
        {
            this.maxDex = value;
        }
    }

    public string Crt
    {

        get
        {
            return this.crt;
        }

        set
        {
            this.crt = value;
        }
    }

    public string Dodge
    {

        get
        {
            return this.dodge;
        }

        set
        {
            this.dodge = value;
        }
    }

    public string Hit
    {

        get
        {
            return this.hit;
        }

        set
        {
            this.hit = value;
        }
    }

    public string Pvp
    {

        get
        {
            return this.pvp;
        }

        set
        {
            this.pvp = value;
        }
    }

    public string Hp
    {

        get
        {
            return this.hp;
        }

        set
        {
            this.hp = value;
        }
    }

    public string MaxHp
    {

        get
        {
            return this.maxHp;
        }

        set
        {
            this.maxHp = value;
        }
    }

    public string Atk
    {

        get
        {
            return this.atk;
        }

        set
        {
            this.atk = value;
        }
    }

    public string Speed
    {

        get
        {
            return this.speed;
        }

        set
        {
            this.speed = value;
        }
    }

    public string Skill
    {

        get
        {
            return this.skill;
        }

        set
        {
            this.skill = value;
        }
    }

    public string Stamina
    {

        get
        {
            return this.stamina;
        }

        set
        {
            this.stamina = value;
        }
    }

    public string Def
    {

        get
        {
            return this.def;
        }

        set
        {
            this.def = value;
        }
    }

    public string Lv
    {

        get
        {
            return this.lv;
        }

        set
        {
            this.lv = value;
        }
    }

    public string BattleUnitName
    {

        get
        {
            return this.battleUnitName;
        }

        set
        {
            this.battleUnitName = value;
        }
    }

    public string Avator
    {

        get
        {
            return this.avator;
        }

        set
        {
            this.avator = value;
        }
    }

    public int[] Skills
    {

        get
        {
            return this.skills;
        }

        set
        {
            this.skills = value;
        }
    }

    public int Uid
    {

        get
        {
            return this.uid;
        }

        set
        {
            this.uid = value;
        }
    }
}
