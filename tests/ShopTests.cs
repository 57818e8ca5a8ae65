/*
 * Opens the shop panels from World.AtPanels and drives them through their buttons: the contest
 * shop, store 1, refuses a purchase without points and refreshes for cash, and the treasure shop,
 * store 2, sells a chest whose gear arrives from the server and restocks the next day. Slots reads
 * the six goods slots keyed by the lid in each slot's Id component, and Confirm taps a dialog's
 * Confirm and lets a frame pass. Both shops open at the same path, so one must be closed before
 * the next opens.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

/// <summary>
/// The shop as GameMaster's menu opens it (Shop for the contest shop, TreasureShop), driven through its buttons.
/// </summary>
public class ShopTests
{
    const string ShopPath = "UI Root/Shop";

    static Shop Open(World w, int store)
    {
        // Store 1 opens the "Shop" panel; any other store opens "TreasureShop".
        return w.Open<Shop>(store == 1 ? "Shop" : "TreasureShop", ShopPath);
    }

    static void Close(World w, Shop shop)
    {
        shop.close();
        // Waiting for the panel to be gone keeps a following Open from finding the old one.
        w.RunUntil(() => World.Find(ShopPath) == null, 5);
    }

    /// <summary>The goods slots on show: slot path by the lid its Id carries.</summary>
    static Dictionary<int, string> Slots()
    {
        Dictionary<int, string> slots = new Dictionary<int, string>();
        // A bought slot has no bg and is left out, so the count falls from 6 after a purchase.
        for (int i = 1; i < 7; i++)
        {
            GameObject bg = World.Find(ShopPath + "/shop/goods/" + i + "/Container/bg");
            if (bg != null) slots.Add(bg.GetComponent<Id>().id, ShopPath + "/shop/goods/" + i + "/Container");
        }
        return slots;
    }

    static void Confirm(World w, string dialog)
    {
        World.Tap(dialog + "/Confirm");
        w.Tick();
    }

    [Fact]
    public void ContestShopShowsItsGoodsRefusesAPurchaseWithoutPointsAndRefreshesForFiftyCash()
    {
        using (World w = World.AtPanels())
        {
            Shop shop = Open(w, 1);
            Dictionary<int, string> slots = Slots();
            Assert.Equal(6, slots.Count);
            Assert.All(slots.Keys, l => Assert.Equal(1, GoodsDao.getGoodsByLid(l).store));
            Assert.Equal("仙缘点:0", World.Text(ShopPath + "/shop/money"));
            int lid = slots.Keys.First();
            Goods goods = GoodsDao.getGoodsByLid(lid);
            Assert.Equal(goods.price.ToString(), World.Text(slots[lid] + "/price"));
            // The godPoint icon marks a price paid in contest points.
            Assert.Equal("godPoint", World.Find(slots[lid] + "/icon").GetComponent<UISprite>().spriteName);

            // detail, then buy with no contest points: refused, nothing bought
            shop.showGoodsDetail(World.Find(slots[lid] + "/bg"));
            Assert.Equal("价格:" + goods.price, World.Text(ShopPath + "/confirm/Container/price"));
            Assert.Equal("购买", World.Text(ShopPath + "/confirm/ok/Label"));
            World.Tap(ShopPath + "/confirm/ok");
            Assert.Equal("购买此商品需要" + goods.price + "仙缘点，仙缘点不足。", World.Text(ShopPath + "/UITips/Content"));
            Confirm(w, ShopPath + "/UITips");
            Assert.False(GoodsDao.isGoodsBought(lid, 1));
            Assert.Equal(6, Slots().Count);
            Assert.Equal("0", Swordman.Instance.Godpoint);

            // paid refresh: asks first, then takes 50 cash
            shop.refreshGoodsInfo();
            // Cash starts at 200; the refresh asks first, so nothing is taken before Confirm.
            Assert.Equal("200", Swordman.Instance.Cash);
            Confirm(w, ShopPath + "/UITips");
            Assert.Equal("150", Swordman.Instance.Cash);
            Assert.Equal("刷新成功", World.Toast());
            Assert.Equal(6, Slots().Count);

            // too little cash: only the tip
            Swordman.Instance.Cash = "40";
            shop.refreshGoodsInfo();
            Assert.Equal("刷新商品需要50宝玉，宝玉不足。", World.Text(ShopPath + "/UITips/Content"));
            Confirm(w, ShopPath + "/UITips");
            // With 40 of the 50 needed, only the tip shows and cash stays at 40.
            Assert.Equal("40", Swordman.Instance.Cash);

            // pools of fewer than six distinct goods are stocked whole
            World.Import("goods", "[" + GoodsJson(100, 43, 1) + "," + GoodsJson(101, 44, 1) + "," + GoodsJson(102, 44, 1) + "," + GoodsJson(200, 54, 2) + "]");
            foreach (int store in new[] { 1, 2 })
            {
                // Running on a task with a 10-second wait makes a stocking loop that never ends
                // fail the test instead of hanging it.
                Task<List<int>> stock = Task.Run(() => GoodsDao.updateSellingGoods(store));
                Assert.True(stock.Wait(10000));
                Assert.Equal(store == 1 ? 2 : 1, stock.Result.Count);
            }
        }
    }

    static string GoodsJson(int lid, int id, int store)
    {
        return "{\"lid\":" + lid + ",\"id\":" + id + ",\"store\":" + store + ",\"school\":0,\"lv\":0,\"proportion\":5,\"number\":1,\"token\":3,\"price\":300,\"dropType\":[],\"dropRate\":[],\"trigger\":0,\"icon\":" + id + "}";
    }

    [Fact]
    public void TreasureShopSellsAGearThatArrivesFromTheServerAndRestocksFreeOnTheNextDay()
    {
        using (World w = World.AtPanels())
        {
            // level 3: the treasure shop's level-5 goods, among them the chest (lid 230) that
            // gives one gear of its list
            Swordman.Instance.Exp = "300";
            Close(w, Open(w, 2));
            // Stocking is drawn at random, so it is redrawn up to 300 times until chest 230 is
            // among the goods.
            for (int i = 0; i < 300 && !GoodsDao.getSellingGoods(2).Contains(230); i++) GoodsDao.updateSellingGoods(2);
            Shop shop = Open(w, 2);
            Assert.Equal("尊敬度:0%", World.Text(ShopPath + "/shop/money"));
            Dictionary<int, string> slots = Slots();
            Assert.True(slots.ContainsKey(230));
            // The base price of 200 is scaled by the discount percent; a discount of 80 gives 160,
            // with integer division dropping any fraction.
            int price = 200 * GoodsDao.getGoodsDiscount(230, 2) / 100;
            // The gear the chest gives is fixed before buying, so its name and arrival can be
            // checked afterwards.
            int rid = GoodsDao.getGoodsRealId(230, 2);
            Assert.Equal(price.ToString(), World.Text(slots[230] + "/price"));

            shop.showGoodsDetail(World.Find(slots[230] + "/bg"));
            Assert.Equal("精良宝箱", World.Text(ShopPath + "/confirm/Container/name"));
            // Before purchase the contents are unknown; after it, the name switches to the gear's.
            Assert.Equal("已有:未知", World.Text(ShopPath + "/confirm/Container/have"));
            World.Tap(ShopPath + "/confirm/ok");
            Assert.Equal("购买成功", World.Toast());
            Assert.Equal((200 - price).ToString(), Swordman.Instance.Cash);
            Assert.Equal(GearDao.GetGearTemplateByID(rid).name, World.Text(ShopPath + "/confirm/Container/name"));
            Assert.Equal("已购买", World.Text(ShopPath + "/confirm/ok/Label"));
            Assert.Equal(5, Slots().Count);
            // A Guid above 0 shows the server has stored the gear and given it its guid.
            w.RunUntil(() => Swordman.Instance.Gears.Exists(g => g.GearID == rid && g.Guid > 0), 10);

            // reopened the same day the bought slot stays empty
            Close(w, shop);
            Open(w, 2);
            Assert.Equal(5, Slots().Count);

            // a day later the shop restocks for free
            Close(w, World.Find(ShopPath).GetComponent<Shop>());
            // Shifting TIME_FIX by 86400 seconds, one day, makes the shop see the next day when it
            // opens.
            Global.TIME_FIX -= 86400;
            Open(w, 2);
            Assert.Equal(6, Slots().Count);
            // Cash unchanged shows the restock was free.
            Assert.Equal((200 - price).ToString(), Swordman.Instance.Cash);
        }
    }
}
