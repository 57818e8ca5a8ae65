/*
 * Manages store goods: the encoded goods definitions in the Goods table, and each player's daily
 * selection in GoodsSelling, scoped by a "Uid#LAST_SERVER" string. getSellingGoods reads today's
 * unbought selection for a store. When none is left, updateSellingGoods rolls a new one from
 * getGoodsScreen's candidates, using getRandomId for weighted picks and getLvArea for level bands,
 * then reads it back. The purchase helpers mark rows bought and read back each row's discount and
 * rolled real id. Throughout, "today" is the server date's DayOfYear % 6, so it runs from 0 to 5.
 */
using System;
using System.Collections.Generic;

using LitJson;

public class GoodsDao 
{
    /// <summary>
    /// Holds decoded goods by lid, is shared process-wide and is never cleared here; only
    /// getGoodsByLid fills it.
    /// </summary>
    static Dictionary<int, Goods> cache = new Dictionary<int, Goods>();
    /// <summary>
    /// A single Random instance is shared by every roll in updateSellingGoods and getRandomId.
    /// </summary>
    static System.Random random = new System.Random();

    public static void AddEncodedRecord(Goods g)
    {
        DBHelper dbHelper = DBManager.getDBHelper();
        // The filterable fields sit in plain columns next to the encoded JSON of the whole Goods
        // object, so queries such as getGoodsScreen and getMustGoods can filter without decoding.
        string query = "insert into Goods (lid, id, store, school, trigger, lv, content) values  (" + g.lid + "," + g.id + "," + g.store + "," + g.school + "," + g.trigger + "," + g.lv + ", '" + RC4.encode(JsonMapper.ToJson(g), "YOUR_GAME_DATA_KEY") + "')";
        dbHelper.Excute(query);
        dbHelper.Finish();
    }

    public static void CleanTable()
    {
        DBHelper dbHelper = DBManager.getDBHelper();
        string query = "Delete from Goods";
        dbHelper.Excute(query);
        dbHelper.Finish();
    }

    public static Goods getGoodsByLid(int lid)
    {
        if (cache.ContainsKey(lid))
        {
            return cache[lid];
        }

        DBHelper dbHelper = DBManager.getDBHelper();
        string query = "select content from Goods  WHERE lid =" + lid;
        Mono.Data.Sqlite.SqliteDataReader reader = dbHelper.ExecuteQuery(query);

        Goods re = null;

        try
        {
            if (reader != null)
            {
                if (reader.Read())
                {
                    re = LitJson.JsonMapper.ToObject<Goods>(RC4.decode(reader.GetString(0), "YOUR_GAME_DATA_KEY"));
                    // Cached under the decoded lid, which is the one later lookups test.
                    cache.Add(re.lid, re);
                    reader.Close();
                }
            }
        }
        catch (Exception ex)
        {
            LoggerHelper.LogException(ex);
        }
        finally
        {
            dbHelper.Finish();
        }

        return re;
    }

    public static List<int> getSellingGoods(int store)
    {
        List<int> list = new List<int>();
        // Day index from 0 to 5; for example, DayOfYear 45 gives 3. Rows saved under another day
        // index don't match, so a new day, or buying every row, leaves the list empty.
        int today = Global.getDateTime(Global.getServerTimestamp()).DayOfYear % 6;
        DBHelper dbHelper = DBManager.getDBHelper();
        string query = "select lid from GoodsSelling  WHERE day = " + today + " and store = " + store + " and bought = 0 AND uid = '" + Swordman.Instance.Uid + "#" + Global.LAST_SERVER + "' order by lid desc";
        Mono.Data.Sqlite.SqliteDataReader reader = dbHelper.ExecuteQuery(query);

        try
        {
            while (reader != null && reader.Read())
            {
                list.Add(reader.GetInt32(0));
            }
            reader.Close();
        }
        catch (Exception ex)
        {
            LoggerHelper.LogException(ex);            
        }
        finally
        {
            dbHelper.Finish();
        }

        // An empty result triggers a fresh roll, and updateSellingGoods returns by calling back
        // here, so the caller gets the rows as stored.
        if (list.Count == 0)
            return updateSellingGoods(store);
        else
            return list;
    }

    public static List<int> updateSellingGoods(int store)
    {
        List<int> list = new List<int>();
        List<int> goodsId = new List<int>();
        int today = Global.getDateTime(Global.getServerTimestamp()).DayOfYear % 6;
        DBHelper dbHelper = DBManager.getDBHelper();

        // These candidates are already filtered by store, school, level band and day.
        List<Goods> goods = getGoodsScreen(store);
        List<Skill> learnedSkills = Swordman.Instance.GetVaildSkill();

        List<int> learnedSkillsId = new List<int>();
        // These flags take ids out of the roll. petList[1] equal to 1 excludes 999 in store 1,
        // petList[3] equal to 1 excludes 998 in store 2, and treasureList[3] equal to "1" excludes
        // 997 in store 2.
        bool petBought = Swordman.Instance.Pets.petList[1] == 1;
        bool gpetBought = Swordman.Instance.Pets.petList[3] == 1;
        bool monBought = Swordman.Instance.treasure["treasureList"][3].ToString() == "1";
        foreach (Skill s in learnedSkills)
            learnedSkillsId.Add(s.id);

        // The old selection for this store and player is deleted only in the store 1 and store 2
        // branches; for any other store nothing is deleted or inserted.
        String query = "Delete from GoodsSelling WHERE store = " + store + " AND uid = '" + Swordman.Instance.Uid + "#" + Global.LAST_SERVER + "'";

        if (store == 1)
        {
            dbHelper.Excute(query);
            // Store 1 draws up to six goods uniformly. A rejected draw is removed from the
            // candidates and i steps back, so the loop runs until six are accepted or the
            // candidates run out.
            for (int i = 0; i < 6 && goods.Count > 0; ++i)
            {
                int index = random.Next(goods.Count);
                Goods selected = goods[index];
                int baseId = selected.id;
                // Rejects a base id already picked, the id of a learned skill, and 999 under the
                // pet flag above.
                if (goodsId.Contains(baseId) || learnedSkillsId.Contains(baseId) || (baseId == 999 && petBought))
                {
                    goods.RemoveAt(index);
                    --i;
                    continue;
                }
                int realId = baseId;
                // Goods with a level band roll their concrete item: the dropRate weights pick an
                // index into dropType. For example, dropRate {1,3} with dropType {501,502} gives
                // 502 three times in four.
                if (selected.lv != 0)
                {
                    int rateIndex = getRandomId(selected.dropRate);
                    realId = selected.dropType[rateIndex];
                }
                // lid identifies the offer, and realId is stored as rid so getGoodsRealId can read
                // it back at purchase.
                list.Add(selected.lid);
                goodsId.Add(baseId);
                query = "insert into GoodsSelling (lid, rid, bought, day, store, discount, uid) values  (" + selected.lid + "," + realId + ", 0, " + today + "," + store + ", 100, '" + Swordman.Instance.Uid + "#" + Global.LAST_SERVER + "')";
                dbHelper.Excute(query);
            }
        }
        else if (store == 2)
        {
            // Counted before the old rows are deleted, so this is the number of purchases from the
            // selection being replaced. The discount for the first two slots falls 5 points per
            // purchase: 0 gives 90, 2 gives 80 and 6 gives 60.
            int buyedTimes = getBuyedCount(store);
            int discount = 90 - buyedTimes * 5;
            // The slot, from 0 to 5, where mustGoods may replace the draw.
            int discountId = random.Next(6);
            Goods mustGoods = null;
            // Six purchases pick a random goods with id 209, three to five purchases pick one with
            // id 208, and fewer than three leave mustGoods null.
            if (buyedTimes == 6)
                mustGoods = getMustGoods(209, store);
            else if (buyedTimes > 2)
                mustGoods = getMustGoods(208, store);
            dbHelper.Excute(query);
            // Store 2 draws by each candidate's proportion weight. A rejected draw sets its weight
            // to zero, and the loop ends after six accepted picks or once every weight is zero.
            int[] rates = new int[goods.Count];
            for (int i = 0; i < goods.Count; ++i)
            {
                rates[i] = goods[i].proportion;
            }
            for (int i = 0; i < 6 && Array.Exists(rates, r => r > 0); ++i)
            {
                int curDiscount = 100;
                int index = getRandomId(rates);
                Goods selected = goods[index];
                int baseId = selected.id;
                // The substitute is used only when its id is not already picked and is not a
                // learned skill.
                if (i == discountId && mustGoods != null && !goodsId.Contains(mustGoods.id) && !learnedSkillsId.Contains(mustGoods.id))
                {
                    selected = mustGoods;
                    baseId = mustGoods.id;
                }
                // The last slot is forced to a random store 2 goods with id 996 when config "a2"
                // is 1, the player's "a2Bought#Uid#LAST_SERVER" flag is not true and VIP is at
                // least 3.
                if(i == 5 && !ConfigDao.getBoolValue("a2Bought#" + Swordman.Instance.Uid + "#" + Global.LAST_SERVER) 
                    && ConfigDao.getIntValue("a2") == 1 && Swordman.Instance.GetVIP() >= 3)
                {
                    selected = getMustGoods(996, 2);
                    baseId = selected.id;
                }    
                // A rejection zeroes rates[index], the weight of the drawn candidate, even when it
                // was a substitute that got rejected.
                if (goodsId.Contains(baseId) || learnedSkillsId.Contains(baseId) || (baseId == 998 && gpetBought) || (baseId == 997 && monBought))
                {
                    rates[index] = 0;
                    --i;
                    continue;
                }
                // Only slots 0 and 1 get the reduced discount; the other slots stay at 100.
                if (i == 0 || i == 1)
                    curDiscount = discount;
                int realId = baseId;
                if (selected.lv != 0)
                {
                    int rateIndex = getRandomId(selected.dropRate);
                    realId = selected.dropType[rateIndex];
                }
                list.Add(selected.lid);
                goodsId.Add(baseId);
                query = "insert into GoodsSelling (lid, rid, bought, day, store, discount,uid) values  (" + selected.lid + "," + realId + ", 0, " + today + "," + store + "," + curDiscount + ", '" + Swordman.Instance.Uid + "#" + Global.LAST_SERVER + "')";
                dbHelper.Excute(query);
            }
        }
        dbHelper.Finish();

        // The result comes from a fresh getSellingGoods read, ordered by lid descending, rather
        // than from the list built above.
        return getSellingGoods(store);
    }

    public static Goods getMustGoods(int id, int store)
    {

        Goods re = null;

        DBHelper dbHelper = DBManager.getDBHelper();
        // Picks one random row with the given id and store whose lv is 0 or the player's level
        // band. It returns null when no row matches or decoding fails.
        string query = "SELECT content FROM Goods WHERE id = " + id + " and (lv = 0 or lv = " + getLvArea(Swordman.Instance.GetLevel()) + ") and store = " + store + " ORDER BY random() LIMIT 1";
        Mono.Data.Sqlite.SqliteDataReader reader = dbHelper.ExecuteQuery(query);

        try
        {
            if (reader != null)
            {
                if (reader.Read())
                {
                    re = LitJson.JsonMapper.ToObject<Goods>(RC4.decode(reader.GetString(0), "YOUR_GAME_DATA_KEY"));
                    reader.Close();
                }
            }
        }
        catch (Exception ex)
        {
            LoggerHelper.LogException(ex);
        }
        finally
        {
            dbHelper.Finish();
        }

        return re;
    }

    public static void setGoodsBought(int lid, int store)
    {
        DBHelper dbHelper = DBManager.getDBHelper();
        string query = "UPDATE GoodsSelling SET bought = 1 WHERE lid = " + lid + " AND store = " + store + " AND uid = '" + Swordman.Instance.Uid + "#" + Global.LAST_SERVER + "'";
        dbHelper.Excute(query);
        dbHelper.Finish();
    }

    public static int getBuyedCount(int store)
    {
        int count = 0;

        DBHelper dbHelper = DBManager.getDBHelper();
        // Counts bought rows for this store and player; gives 0 when no row is read or the query
        // fails.
        string query = "SELECT count(*) FROM GoodsSelling WHERE store = " + store + " AND bought = 1 AND uid = '" + Swordman.Instance.Uid + "#" + Global.LAST_SERVER + "'";
        Mono.Data.Sqlite.SqliteDataReader reader = dbHelper.ExecuteQuery(query);

        try
        {
            if (reader != null)
            {
                if (reader.Read())
                {
                    count = reader.GetInt32(0);
                    reader.Close();
                }
            }
        }
        catch (Exception ex)
        {
            LoggerHelper.LogException(ex);
        }
        finally
        {
            dbHelper.Finish();
        }

        return count;
    }

    public static bool isGoodsBought(int lid, int store)
    {
        // Defaults to true, so a lid that is not in the current selection, or a failed read,
        // counts as already bought.
        bool bought = true;

        DBHelper dbHelper = DBManager.getDBHelper();
        string query = "SELECT bought FROM GoodsSelling WHERE store = " + store + " AND lid = " + lid + " AND uid = '" + Swordman.Instance.Uid + "#" + Global.LAST_SERVER + "'";
        Mono.Data.Sqlite.SqliteDataReader reader = dbHelper.ExecuteQuery(query);

        try
        {
            if (reader != null)
            {
                if (reader.Read())
                {
                    if (reader.GetInt32(0) == 0)
                        bought = false;
                    reader.Close();
                }
            }
        }
        catch (Exception ex)
        {
            LoggerHelper.LogException(ex);
        }
        finally
        {
            dbHelper.Finish();
        }

        return bought;
    }

    public static List<Goods> getGoodsScreen(int store)
    {
        List<Goods> list = new List<Goods>();
        int today = Global.getDateTime(Global.getServerTimestamp()).DayOfYear % 6;
        int lvArea = getLvArea(Swordman.Instance.GetLevel());
        DBHelper dbHelper = DBManager.getDBHelper();
        // Leaves out lids 2, 159, 160, 161 and 162 outright. School 0, lv 0 and trigger 0 match
        // every school, level band and day index.
        string query = "select content from Goods  WHERE store = " + store + " and lid not in(2,159,160,161,162) and (school = 0 or school = " + Swordman.Instance.GetSchool() + ") and (lv = 0 or lv = " + lvArea + ") and (trigger = " + today + " or trigger = 0)";
        Mono.Data.Sqlite.SqliteDataReader reader = dbHelper.ExecuteQuery(query);

        try
        {
            while (reader != null && reader.Read())
            {
                list.Add(LitJson.JsonMapper.ToObject<Goods>(RC4.decode(reader.GetString(0), "YOUR_GAME_DATA_KEY")));
            }
            reader.Close();
        }
        catch (Exception ex)
        {
            LoggerHelper.LogException(ex);
        }
        finally
        {
            dbHelper.Finish();
        }

        return list;
    }

    /// <summary>
    /// Rounds a level to a band of 5. A last digit of 0 to 2 rounds down to the ten, 3 to 7 goes to
    /// the ten plus 5, and 8 or 9 goes up to the next ten; for example, 22 gives 20, 23 gives 25
    /// and 28 gives 30.
    /// </summary>
    public static int getLvArea(int lv)
    {
        int deta = lv % 10;
        int re = lv - (lv % 10);
        if (deta < 3) { }
        else if (deta < 8)
        {
            re += 5;
        }
        else
        {
            re += 10;
        }

        return re;
    }

    /// <summary>
    /// Weighted index pick. With rates {3,0,5} the total is 8 and ran falls in 0 to 7. If ran is 5,
    /// it passes index 0 and drops to 2, passes the zero weight, and lands on index 2. A
    /// zero-weight entry is never chosen unless every weight is zero, in which case 0 is returned.
    /// </summary>
    public static int getRandomId(int[] rates)
    {
        int count = 0;
        foreach (int rate in rates)
        {
            count += rate;
        }
        int ran = random.Next(count);
        for (int i = 0; i < rates.Length; ++i)
        {
            if (ran < rates[i])
                return i;
            else
                ran -= rates[i];
        }
        return 0;
    }

    public static int getGoodsDiscount(int lid, int store)
    {
        // Stays 100 when the lid has no row for this store and player.
        int discount = 100;

        DBHelper dbHelper = DBManager.getDBHelper();
        string query = "SELECT discount FROM GoodsSelling WHERE store = " + store + " AND lid = " + lid + " AND uid = '" + Swordman.Instance.Uid + "#" + Global.LAST_SERVER + "'";
        Mono.Data.Sqlite.SqliteDataReader reader = dbHelper.ExecuteQuery(query);

        try
        {
            if (reader != null)
            {
                if (reader.Read())
                {
                    discount = reader.GetInt32(0);
                    reader.Close();
                }
            }
        }
        catch (Exception ex)
        {
            LoggerHelper.LogException(ex);
        }
        finally
        {
            dbHelper.Finish();
        }

        return discount;
    }

    public static int getGoodsRealId(int lid, int store)
    {
        // Stays 0 when no row is found.
        int realId = 0;

        DBHelper dbHelper = DBManager.getDBHelper();
        string query = "SELECT rid FROM GoodsSelling WHERE store = " + store + " AND lid = " + lid + " AND uid = '" + Swordman.Instance.Uid + "#" + Global.LAST_SERVER + "'";
        Mono.Data.Sqlite.SqliteDataReader reader = dbHelper.ExecuteQuery(query);

        try
        {
            if (reader != null)
            {
                if (reader.Read())
                {
                    realId = reader.GetInt32(0);
                    reader.Close();
                }
            }
        }
        catch (Exception ex)
        {
            LoggerHelper.LogException(ex);
        }
        finally
        {
            dbHelper.Finish();
        }

        return realId;
    }
}
