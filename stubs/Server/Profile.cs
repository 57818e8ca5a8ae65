// Stand-in for the game's server (not the real one): one player's state, kept in memory only.
using System;
using System.Collections.Generic;
using LitJson;

namespace StandIn
{
    /// <summary>
    /// A gear as its code "guid,gearID,type,type2,enhance,jewellery" (Gear.ToCode).
    /// </summary>
    class GearItem
    {
        public int Guid, Id, Type, Type2, Enhance, Jewel;

        public static GearItem Parse(string code)
        {
            int[] v = new int[6];
            string[] parts = (code ?? string.Empty).Split(',');
            for (int i = 0; i < v.Length && i < parts.Length; i++)
            {
                int.TryParse(parts[i].Trim(), out v[i]);
            }
            return new GearItem { Guid = v[0], Id = v[1], Type = v[2], Type2 = v[3], Enhance = v[4], Jewel = v[5] };
        }

        public override string ToString()
        {
            return Guid + "," + Id + "," + Type + "," + Type2 + "," + Enhance + "," + Jewel;
        }
    }

    class Profile
    {
        public int Uid;
        public bool Bot;
        public string Name = string.Empty;
        /// <summary>Whether w002 has created the character (and given the starter kit).</summary>
        public bool Created;
        public int School = 1, Map = 1, Step = 1, MaxGear = 50, Day;
        public long Exp, Cash = 200, Coin = 2000, Power = 200, BossCoin = 1, PvpCoin = 5;
        public long Godpoint, Meridians, Transmigration, AlchemyExp;
        public int Elo = 1000, BuyBossTimes, BuyFastTimes, AlchemyFree = 3, NextGuid = 1;
        public string AutoSale = "0,0,0,0,0";
        public List<GearItem> Gears = new List<GearItem>();
        public string[] Equip = NewStrings(14);
        public SortedDictionary<string, int> Items = new SortedDictionary<string, int>(StringComparer.Ordinal);
        public int[] Jinmai = new int[9], Roads = new int[9];
        public int[] PetList = new int[4], PetExp = new int[4];
        public int Pet;
        public string[] PetEquips = NewStrings(8);
        public string[] Skills = { "0,-1,-1,-1,-1", "0,-1,-1,-1,-1", "0,-1,-1,-1,-1" };
        public List<int> ExtSkills = new List<int>();
        public int SkillGroup;
        public JsonData Treasure = JsonMapper.ToObject("{\"treasureId\":0,\"treasureList\":[0,0,0,0],\"treasureExp\":[0,0,0,0],\"useTime\":0,\"powerHave\":0,\"ability\":[]}");
        /// <summary>Mails not yet fetched by u001 (all keep their giftId until claimed).</summary>
        public List<JsonData> NewMails = new List<JsonData>();
        public Dictionary<string, JsonData> Gifts = new Dictionary<string, JsonData>();
        public HashSet<string> UsedCodes = new HashSet<string>();
        /// <summary>Last PvpState JSON the client uploaded with w030.</summary>
        public JsonData PvpState;
        public string RewardId = string.Empty;
        public long LastSeen, OfflineSecs;
        /// <summary>Cultivation partner: a uid, 0 for none.</summary>
        public int Partner;
        public bool PartnerLeft;
        public List<string> PartnerMsgs = new List<string>();

        static string[] NewStrings(int n)
        {
            string[] a = new string[n];
            for (int i = 0; i < n; i++) a[i] = string.Empty;
            return a;
        }

        /// <summary>GameUtils.GetLevel: level L starts at 50 * L * (L - 1) exp.</summary>
        public int Level
        {
            get
            {
                int lv = 1;
                while (lv < 150 && Exp >= 50L * lv * (lv + 1)) lv++;
                return lv;
            }
        }

        public int Item(string id)
        {
            int n;
            return Items.TryGetValue(id, out n) ? n : 0;
        }

        /// <summary>Adds (or with a negative count takes) consumables, never below 0.</summary>
        public void AddItem(string id, int n)
        {
            Items[id] = Math.Max(0, Item(id) + n);
        }

        /// <summary>Adds n of a resource by its shop id: 200 meridians, 201 transmigration, 202 coin,
        /// 203 power, 204 godpoint, 205 cash, 206 boss coin; false for any other id.</summary>
        public bool AddResource(int id, long n)
        {
            switch (id)
            {
                case 200: Meridians += n; break;
                case 201: Transmigration += n; break;
                case 202: Coin += n; break;
                case 203: Power += n; break;
                case 204: Godpoint += n; break;
                case 205: Cash += n; break;
                case 206: BossCoin += n; break;
                default: return false;
            }
            return true;
        }

        /// <summary>Gives the gear a new guid; consumables (ids &gt;= 30000) go to Items, the rest to
        /// the backpack.</summary>
        public GearItem Take(GearItem g)
        {
            g.Guid = NextGuid++;
            if (g.Id >= 30000)
            {
                AddItem(g.Id.ToString(), 1);
            }
            else
            {
                Gears.Add(g);
            }
            return g;
        }

        public GearItem FindGear(int guid)
        {
            return Gears.Find(g => g.Guid == guid);
        }

        /// <summary>A gear in the backpack or worn; slot is its Equip index when worn (for writing it
        /// back), else -1.</summary>
        public GearItem FindGear(int guid, out int slot)
        {
            GearItem g = FindGear(guid);
            slot = Array.FindIndex(Equip, c => c.Length > 0 && GearItem.Parse(c).Guid == guid);
            if (g == null && slot > 0) g = GearItem.Parse(Equip[slot]);
            return g;
        }

        /// <summary>Sells a backpack gear for Content.GearValue coin: the price, 0 without the gear.</summary>
        public int Sell(int guid)
        {
            GearItem g = FindGear(guid);
            if (g == null) return 0;
            Gears.Remove(g);
            int price = Content.GearValue(g.Id);
            Coin += price;
            return price;
        }

        /// <summary>Daily counters: purchases reset, PvP and boss coins refilled.</summary>
        public void NewDay()
        {
            int today = DateTime.Now.Year * 1000 + DateTime.Now.DayOfYear;
            if (Day == today) return;
            Day = today;
            BuyBossTimes = BuyFastTimes = 0;
            AlchemyFree = 3;
            PvpCoin = Math.Max(PvpCoin, 5);
            BossCoin = Math.Max(BossCoin, 1);
        }

        /// <summary>The treasure object, with the unlock the client applies itself at level 20 (its
        /// VIP unlock never comes: the stand-in's players have paid nothing).</summary>
        public JsonData TreasureJson()
        {
            if (Level >= 20) Treasure["treasureList"][0] = 1;
            return Treasure;
        }

        public JsonData SkillJson()
        {
            return GameServer.J("s", Skills, "e", ExtSkills, "ed", SkillGroup);
        }

        /// <summary>PvP rank-list entry "name#head#power#lv" (PvpRankItem.Load).</summary>
        public string RankLine()
        {
            return Name + "#" + School + "#" + BattlePower() + "#" + Level;
        }

        public int BattlePower()
        {
            return PvpState != null ? Content.Int(PvpState, "power") : Level * 50;
        }

        /// <summary>
        /// The PvpState record (Pets.cs) of this player: the uploaded one, or one made from the level
        /// for players that never uploaded and for the stand-in's own fighters. Keys are the field
        /// names that JsonMapper.ToObject&lt;PvpState[]&gt; fills.
        /// </summary>
        public JsonData PvpJson(int rank)
        {
            JsonData s = PvpState;
            if (s == null)
            {
                int lv = Level;
                s = new JsonData();
                s["hp"] = s["maxHp"] = (200 + lv * 60).ToString();
                s["atk"] = s["def"] = s["speed"] = s["skill"] = s["stamina"] = (10 + lv * 4).ToString();
                s["minDex"] = (5 + lv * 2).ToString();
                s["maxDex"] = (10 + lv * 3).ToString();
                s["crt"] = s["dodge"] = s["hit"] = s["pvp"] = "0";
                s["skills"] = GameServer.V(new[] { 0, 0, 0, 0, 0 });
            }
            s["uid"] = Uid;
            s["rank"] = rank;
            s["power"] = BattlePower();
            s["school"] = School;
            s["elo"] = Elo;
            s["lv"] = Level.ToString();
            s["battleUnitName"] = Name;
            s["avator"] = School.ToString();
            return s;
        }
    }
}
