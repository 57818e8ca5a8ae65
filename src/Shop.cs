/*
 * Runs a store window with six goods slots. On Start it loads the on-sale list and the bought
 * count for the current store type. If the stored day marker is stale it regenerates the list,
 * then fills the header and the slots. Clicking a slot opens a confirm panel and records the
 * selected lid, its real item id and the discounted price in fields. Buying checks the matching
 * currency, deducts it, grants the item to Swordman.Instance, sends the purchase to the server and
 * rebuilds every view. A paid refresh regenerates the list for 50 宝玉. storeType is static and must
 * be set before Start runs.
 */
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 商店界面。
/// </summary>
public class Shop : MonoBehaviour
{
    public static volatile JsonData result;
    /// <summary>
    /// Root of the goods grid and header. Start looks it up by child name, so the prefab needs a
    /// child called shop.
    /// </summary>
    private Transform _shopPanel;
    /// <summary>
    /// Detail and confirm panel. Its TweenScale and TweenAlpha, cached in Start, show and hide it.
    /// </summary>
    private Transform _confirmPanel;
    private TweenScale tweenS;
    private TweenAlpha tweenA;
    /// <summary>
    /// 当前在售的商品
    /// </summary>
    private List<int> lids;
    /// <summary>
    /// 商店类型
    /// </summary>
    public static int storeType = 1;
    /// <summary>
    /// 选中的物品
    /// </summary>
    private int rid;
    /// <summary>
    /// 选中的商品
    /// </summary>
    private int lid;
    /// <summary>
    /// 尊敬度
    /// </summary>
    private int selled;
    /// <summary>
    /// Discounted price of the selected goods. Only initConfirm sets it, and buyGoods and
    /// updateBoughtData read it, so a slot must be opened before buying.
    /// </summary>
    private int price;

    /// <summary>
    /// Holds the gear built by the last equipment purchase. initConfirm and getGearItem read it
    /// after updateBoughtData sets it, and every purchase message sends it to the server.
    /// </summary>
    private Gear gear = new Gear();
    void Awake()
    {
        // Awake runs when the prefab is instantiated, so storeType may still hold an earlier value
        // at this point.
        gameObject.name = "Shop";
        ApplicationInit.Init();
    }

    // Use this for initialization
    void Start()
    {
        _shopPanel = transform.Find("shop");
        _confirmPanel = transform.Find("confirm");
        tweenS = _confirmPanel.GetComponent<TweenScale>();
        tweenA = _confirmPanel.GetComponent<TweenAlpha>();
        // Order matters here: initData fills lids and selled, and initPanel and initGoods read
        // them.
        initData();
        initPanel();
        initGoods();
    }
    /// <summary>
    /// 调取窗口
    /// </summary>
    /// <param name="parent">父级对象</param>
    public static void MakeShop(GameObject parent, int store)
    {
        // The prefab is loaded before the static type is set. This works because only Start and
        // later code read storeType.
        UILoader.load("Prefab/Shop", parent);
        storeType = store;
    }

    /// <summary>
    /// 初始化物品
    /// </summary>
    private void initGoods()
    {
        //先隐藏
        for (int i = 1; i < 7; i++)
        {
            // All six slots start hidden, so slots of bought goods or beyond the list stay empty.
            _shopPanel.Find("goods/" + i).gameObject.SetActive(false);
        }
        //拉取当前数据
        for (int i = 0; i < lids.Count; i++)
        {
            // Slot position follows the list index: lids[i] always goes to slot i+1. A bought item
            // therefore leaves a gap instead of shifting later goods up.
            int lid = lids[i];
            if (!GoodsDao.isGoodsBought(lid, storeType))
            {
                Goods goods = GoodsDao.getGoodsByLid(lid);
                int dis = GoodsDao.getGoodsDiscount(lid, storeType);
                Color lightColor = Color.white;
                lightColor.a = 0.5f;
                Transform container = _shopPanel.Find("goods/" + (i + 1) + "/Container");
                // Stores the lid on the slot's bg object, and showGoodsDetail reads it back from
                // the clicked object.
                container.Find("bg").GetComponent<Id>().id = lid;
                // Catalogue ids below 200 are shown as skills and a few fixed ids get fixed names.
                // All others are looked up as gear templates whose classLevel picks the color and
                // border.
                if (goods.id < 200)
                {
                    Skill skill = SkillDao.GetSkill(goods.id);
                    lightColor = this.GetClassColor(3);
                    container.Find("border").GetComponent<UISprite>().spriteName = this.getClassBorder(3);
                    container.Find("name").GetComponent<UILabel>().text = skill.name;
                }
                else if (goods.id == 999)
                {
                    lightColor = this.GetClassColor(3);
                    container.Find("name").GetComponent<UILabel>().text = "朱雀";
                    container.Find("border").GetComponent<UISprite>().spriteName = this.getClassBorder(3);
                }
                else if (goods.id == 998)
                {
                    lightColor = this.GetClassColor(3);
                    container.Find("name").GetComponent<UILabel>().text = "青龙";
                    container.Find("border").GetComponent<UISprite>().spriteName = this.getClassBorder(3);
                }
                else if (goods.id == 997)
                {
                    lightColor = this.GetClassColor(3);
                    container.Find("name").GetComponent<UILabel>().text = "三清龙灵戒";
                    container.Find("border").GetComponent<UISprite>().spriteName = this.getClassBorder(3);
                }
                else if (goods.id == 996)
                {
                    lightColor = this.GetClassColor(3);
                    container.Find("name").GetComponent<UILabel>().text = "超值大礼包";
                    container.Find("border").GetComponent<UISprite>().spriteName = this.getClassBorder(3);
                }
                else
                {
                    GearTemplate gear = GearDao.GetGearTemplateByID(goods.id);
                    lightColor = this.GetClassColor(gear.classLevel);
                    container.Find("name").GetComponent<UILabel>().text = gear.name;
                    container.Find("border").GetComponent<UISprite>().spriteName = this.getClassBorder(gear.classLevel);
                }
                if (dis == 100)
                {
                    container.Find("discount").gameObject.SetActive(false);
                }
                else
                {
                    // The discount sprite is named by the number itself, so dis 80 selects sprite
                    // "80". A value of 100 means full price and hides the badge.
                    container.Find("discount").GetComponent<UISprite>().spriteName = "" + dis;
                    container.Find("discount").gameObject.SetActive(true);
                }
                container.Find("lignt").GetComponent<UISprite>().color = lightColor;
                container.Find("item").GetComponent<UI2DSprite>().sprite2D = SpriteUtil.GetSprite("Item/" + goods.icon);
                // This is integer math, so the price rounds down. Price 333 at dis 85 gives 333*85
                // = 28305, and 28305/100 = 283. initConfirm uses the same formula.
                container.Find("price").GetComponent<UILabel>().text = "" + goods.price * dis / 100;
                container.Find("icon").GetComponent<UISprite>().spriteName = getMoneyIcon(goods.token);
                container.Find("count").GetComponent<UILabel>().text = "" + goods.number;
                _shopPanel.Find("goods/" + (i + 1)).gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// 初始化数据
    /// </summary>
    private void initData()
    {
        //拉取当前在售的商品
        lids = GoodsDao.getSellingGoods(storeType);
        //尊敬度
        selled = GoodsDao.getBuyedCount(storeType);
        // Server time, not device time, decides whether a daily refresh is due.
        DateTime now = Global.getDateTime(Global.getServerTimestamp());
        //聚宝阁每天12点,0点刷新
        if (storeType == 2)
        {
            // Each refresh key stores the day of year of its last run. The keys are built from the
            // user uid and the server, so each account and server is tracked separately.
            int time = now.Hour;
            // Noon refresh: runs at most once per day, and only at 12:00 or later.
            if (time >= 12 && (ConfigDao.getIntValue("shopUpdate1#" + Swordman.Instance.Uid + "#" + Global.LAST_SERVER) != now.DayOfYear))
            {
                // isPay is false, so the automatic refresh costs nothing.
                doRefreshGoodsDataInfo(false);
                ConfigDao.setIntValue("shopUpdate1#" + Swordman.Instance.Uid + "#" + Global.LAST_SERVER, now.DayOfYear);
            }
            // Midnight refresh: runs on the first open of each new day. On the first open of a day
            // after 12:00 both markers are stale, so updateSellingGoods runs twice in a row.
            if (ConfigDao.getIntValue("shopUpdate2#" + Swordman.Instance.Uid + "#" + Global.LAST_SERVER) != now.DayOfYear)
            {
                doRefreshGoodsDataInfo(false);
                ConfigDao.setIntValue("shopUpdate2#" + Swordman.Instance.Uid + "#" + Global.LAST_SERVER, now.DayOfYear);
            }

        }
        else if (storeType == 1)
        {
            //比武商店每天0点刷新
            if (ConfigDao.getIntValue("shopUpdate3#" + Swordman.Instance.Uid + "#" + Global.LAST_SERVER) != now.DayOfYear)
            {
                doRefreshGoodsDataInfo(false);
                ConfigDao.setIntValue("shopUpdate3#" + Swordman.Instance.Uid + "#" + Global.LAST_SERVER, now.DayOfYear);
            }


        }
    }
    /// <summary>
    /// 刷新在售商品
    /// </summary>
    /// <param name="isPay">付款标识</param>
    private void doRefreshGoodsDataInfo(bool isPay)
    {
        //拉取当前在售的商品
        lids = GoodsDao.updateSellingGoods(storeType);
        // Only manual refreshes pay. The code deducts 50 宝玉 locally, asks the dashboard to redraw
        // and reports the cost through the socket.
        if (isPay)
        {//付款
            Swordman.Instance.Cash = StringUtils.IncreaseIntValue(Swordman.Instance.Cash, -50);
            GameMaster.BorcastGameMaster(GameMaster.MasterResponse.RefreshDashBoard);
            TelsavanSocket.SendMessageSilently(SwordmanCommand.CostSomething(1, 50));
        }
    }
    /// <summary>
    /// 刷新在售商品
    /// </summary>
    private void doRefreshGoodsInfo()
    {
        // Reached only from the confirm dialog in refreshGoodsInfo, which has already checked the
        // balance. initData runs after the paid update and re-reads the selling list, so the
        // screen shows the new goods.
        TelsavanToast.MakeToast("刷新成功", gameObject);
        doRefreshGoodsDataInfo(true);
        initData();
        initPanel();
        initGoods();
    }

    /// <summary>
    /// 商品购买
    /// </summary>
    private void doBuyGoods()
    {
        TelsavanToast.MakeToast("购买成功", gameObject);

        // Marking the goods bought first makes initGoods hide that slot during the rebuild.
        GoodsDao.setGoodsBought(lid, storeType);
        //更新数据
        updateBoughtData();
        // Switches the open panel to its bought state. That layout needs this.gear, set by
        // updateBoughtData, to show the granted gear's stats and icon.
        initConfirm(false);
        // Reloads the list and the bought count, so the 尊敬度 header includes this purchase.
        initData();
        initPanel();
        initGoods();
    }
    /// <summary>
    /// 更新金钱数据
    /// </summary>
    private void updateBoughtData()
    {
        string text = string.Empty;
        Goods goods = GoodsDao.getGoodsByLid(lid);
        // The token selects the currency, using the same codes as buyGoods and getMoneyIcon. Any
        // other token deducts nothing.
        switch (goods.token)
        {
            case 1:
                // Deducts the price cached by initConfirm, not a fresh lookup.
                Swordman.Instance.Coin = StringUtils.IncreaseIntValue(Swordman.Instance.Coin, -price);
                break;
            case 2:
                Swordman.Instance.Cash = StringUtils.IncreaseIntValue(Swordman.Instance.Cash, -price);
                break;
            case 3:
                Swordman.Instance.Godpoint = StringUtils.IncreaseIntValue(Swordman.Instance.Godpoint, -price);
                break;
        }
        // What is granted depends on rid, the real item id from showGoodsDetail, not the catalogue
        // id. The bounds are exclusive, so gear is 10000 to 22999.
        if (rid > 9999 && rid < 23000)
        {//装备
            // The new gear object goes into the field and is passed to UserCommand.buyGoods below
            // along with its name.
            gear = GearDao.GetGearTemplateByID(rid).ToGear();
            text = gear.GearName;
        }
        else if (rid > 29999 && rid < 32000)
        {//徽章
            // Adds goods.number copies, so one purchase can grant a stack.
            Swordman.Instance.AddJewellery("" + rid, goods.number);
        }
        else if (rid > 199 && rid < 300)
        {//其他
            // Each case raises one string-valued stat by goods.number. Ids from 200 to 299 without
            // a case grant nothing here.
            switch (rid)
            {
                case 200://经脉
                    Swordman.Instance.Meridians = StringUtils.IncreaseIntValue(Swordman.Instance.Meridians, goods.number);
                    break;
                case 201://转修
                    Swordman.Instance.Transmigration = StringUtils.IncreaseIntValue(Swordman.Instance.Transmigration, goods.number);
                    break;
                case 202://铜币
                    Swordman.Instance.Coin = StringUtils.IncreaseIntValue(Swordman.Instance.Coin, goods.number);
                    break;
                case 203://真气
                    Swordman.Instance.Power = StringUtils.IncreaseIntValue(Swordman.Instance.Power, goods.number);
                    break;
                case 204://仙缘点
                    Swordman.Instance.Godpoint = StringUtils.IncreaseIntValue(Swordman.Instance.Godpoint, goods.number);
                    break;
                case 205://宝玉
                    Swordman.Instance.Cash = StringUtils.IncreaseIntValue(Swordman.Instance.Cash, goods.number);
                    break;
                case 206://兑换币
                    Swordman.Instance.BossCoin = StringUtils.IncreaseIntValue(Swordman.Instance.BossCoin, goods.number);
                    break;
            }
        }
        //暂定此方式直接获取宠物
        else if (rid == 999)
        {

            // Sets the petList entry to 1 whatever it held before, so buying it again changes
            // nothing.
            Swordman.Instance.Pets.petList[1] = 1;
        }
        else if (rid == 998)
        {
            Swordman.Instance.Pets.petList[3] = 1;
        }
        else if (rid == 996)
        {
            Swordman.Instance.AddJewellery("30060", 2);
            Swordman.Instance.AddJewellery("30061", 2);
            Swordman.Instance.AddJewellery("30062", 2);
            Swordman.Instance.AddJewellery("30063", 2);
            Swordman.Instance.AddJewellery("30064", 2);
            Swordman.Instance.Power = StringUtils.IncreaseIntValue(Swordman.Instance.Power, 2000);
            Swordman.Instance.Meridians = StringUtils.IncreaseIntValue(Swordman.Instance.Meridians, 20);
            Swordman.Instance.AddJewellery("31205", 20);
            Swordman.Instance.AddJewellery("31108", 20);
            // Records the bundle purchase in local config, keyed by uid and server like the
            // refresh markers.
            ConfigDao.setBoolValue("a2Bought#" + Swordman.Instance.Uid + "#" + Global.LAST_SERVER, true);
        }
        //暂定此方式直接获取法宝
        else if (rid == 997)
        {
            Swordman.Instance.treasure["treasureList"][3] = 1;
        }
        else if (rid < 200)
        {//技能
            // Only rids 65 and 66 set an experience floor. For other skills skillExp stays 0, so
            // AlchemyExp keeps its value unless it is below 0.
            int skillExp = 0;
            if (rid == 65)
            {
                skillExp = Alchemy.getNextLvExp(9);
            }
            else if (rid == 66)
            {
                skillExp = Alchemy.getNextLvExp(19);
            }
            int alchemyExp = StringUtils.GetIntValue(Swordman.Instance.AlchemyExp);
            // Takes the larger value, so existing experience is never lowered. With 500 stored and
            // a floor of 300, 500 is kept.
            alchemyExp = alchemyExp > skillExp ? alchemyExp : skillExp;
            Swordman.Instance.AlchemyExp = "" + alchemyExp;
            Goods gd = GoodsDao.getGoodsByLid(lid);
            Skill sk = SkillDao.GetSkill(gd.id);
            // The skill name becomes the text sent with the purchase. For goods that are neither
            // gear nor skills, text stays empty.
            text = sk.name;
        }
        // Sent after all local changes. gear is the field, so a non-gear purchase sends whatever
        // gear the field last held.
        TelsavanSocket.SendMessageSilently(UserCommand.buyGoods(lid, price, rid, gear, text));
        GameMaster.BorcastGameMaster(GameMaster.MasterResponse.RefreshDashBoard);
    }
    /// <summary>
    /// 碰到刷新按钮
    /// </summary>
    public void refreshGoodsInfo()
    {

        // Checks the balance before asking, so the confirm callback can count on at least 50 宝玉.
        if (StringUtils.GetIntValue(Swordman.Instance.Cash) < 50)
        {
            new UITips(gameObject).show("提示", "刷新商品需要50宝玉，宝玉不足。");
        }
        else
        {
            // doRefreshGoodsInfo runs only if the player confirms the tip.
            new UITips(gameObject).show("提示", "刷新商品需要50宝玉，确定刷新？", new EventDelegate.Callback(doRefreshGoodsInfo));
        }
    }

    /// <summary>
    /// 碰到购买按钮
    /// </summary>
    public void buyGoods()
    {
        // Uses the lid and price from the last showGoodsDetail call.
        Goods goods = GoodsDao.getGoodsByLid(lid);
        int token = goods.token;
        int current = 0;
        string tokenName = "代币";
        // An unknown token leaves current at 0. Any positive price is then refused, and only a
        // price of 0 goes through.
        switch (token)
        {
            case 1:
                current = StringUtils.GetIntValue(Swordman.Instance.Coin);
                tokenName = "铜币";
                break;
            case 2:
                current = StringUtils.GetIntValue(Swordman.Instance.Cash);
                tokenName = "宝玉";
                break;
            case 3:
                current = StringUtils.GetIntValue(Swordman.Instance.Godpoint);
                tokenName = "仙缘点";
                break;
        }
        // With price 283 and 200 铜币 this shows the shortage message. The purchase goes ahead only
        // when the balance is at least the price.
        if (current < price)
        {
            new UITips(gameObject).show("提示", "购买此商品需要" + price + tokenName + "，" + tokenName + "不足。");
        }
        else
        {
            doBuyGoods();
        }
    }
    /// <summary>
    /// 初始化面板
    /// </summary>
    private void initPanel()
    {
        // Only types 1 and 2 have a header layout. Any other type keeps the prefab's defaults.
        if (storeType == 1)
        {//比武
            _shopPanel.Find("bg/Sprite/label").gameObject.GetComponent<UI2DSprite>().sprite2D = SpriteUtil.GetSprite("fonts/biwushangdian");
            _shopPanel.Find("money").gameObject.GetComponent<UILabel>().text = "仙缘点:" + StringUtils.GetIntValue(Swordman.Instance.Godpoint);
            _shopPanel.Find("refreshTime").gameObject.GetComponent<UILabel>().text = "0点自动刷新";
            _shopPanel.Find("detail").gameObject.SetActive(false);
        }
        else if (storeType == 2)
        {//聚宝阁
            _shopPanel.Find("bg/Sprite/label").gameObject.GetComponent<UI2DSprite>().sprite2D = SpriteUtil.GetSprite("fonts/jubaoge");
            // 尊敬度 comes from the bought count through getRespectPoint.
            _shopPanel.Find("money").gameObject.GetComponent<UILabel>().text = "尊敬度:" + getRespectPoint() + "%";
            _shopPanel.Find("refreshTime").gameObject.GetComponent<UILabel>().text = "0点,12点自动刷新";
            _shopPanel.Find("detail").gameObject.SetActive(true);
        }
    }
    /// <summary>
    /// 检索当前尊敬度
    /// </summary>
    /// <returns></returns>
    private int getRespectPoint()
    {
        int result = 0;
        // Maps the bought count to a percentage: 3 gives 50 and 6 gives 100. Zero, negative counts
        // and counts above 6 give 0.
        switch (selled)
        {
            case 1:
                result = 16;
                break;
            case 2:
                result = 32;
                break;
            case 3:
                result = 50;
                break;
            case 4:
                result = 66;
                break;
            case 5:
                result = 82;
                break;
            case 6:
                result = 100;
                break;
            default:
                result = 0;
                break;
        }
        return result;
    }

    /// <summary>
    /// 关闭窗口
    /// </summary>
    public void close()
    {
        // Reverses the shop panel's own tweens. exit is chained to the alpha tween's finish, so
        // the object is destroyed only after the fade.
        TweenScale ts = _shopPanel.GetComponent<TweenScale>();
        TweenAlpha ta = _shopPanel.GetComponent<TweenAlpha>();
        ta.SetOnFinished(new EventDelegate.Callback(exit));
        ts.PlayReverse();
        ta.PlayReverse();
    }
    /// <summary>
    /// 销毁窗口
    /// </summary>
    private void exit()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// 获取class颜色
    /// </summary>
    /// <param name="clazz"></param>
    /// <returns></returns>
    private Color GetClassColor(int clazz)
    {
        // Maps classLevel 0 to 4 to a color with alpha 1. Out-of-range levels fall back to white,
        // matching the fallback in getClassBorder.
        switch (clazz)
        {
            case 0:
                return new Color(1.0f, 1.0f, 1.0f);
            case 1:
                return new Color(0.1175f, 1.0f, 0.0f);
            case 2:
                return new Color(0.0f, 0.3175f, 1.0f);
            case 3:
                return new Color(0.7765f, 0.0f, 1.0f);
            case 4:
                return new Color(1.0f, 0.5f, 0.0f);
            default:
                return Color.white;
        }
    }

    /// <summary>
    /// 获取class贴图
    /// </summary>
    /// <param name="clazz"></param>
    /// <returns></returns>
    private string getClassBorder(int clazz)
    {
        // Border sprite names use the same 0 to 4 scale as GetClassColor. Unknown levels use the
        // level-0 sprite.
        switch (clazz)
        {
            case 0:
                return "bai";
            case 1:
                return "lv";
            case 2:
                return "lan";
            case 3:
                return "zi";
            case 4:
                return "chen";
            default:
                return "bai";
        }
    }
    /// <summary>
    /// 币种
    /// </summary>
    /// <param name="token"></param>
    /// <returns></returns>
    private string getMoneyIcon(int token)
    {
        // Uses the same token codes as buyGoods and updateBoughtData. Unknown tokens show the coin
        // icon.
        switch (token)
        {
            case 1:
                return "coin";
            case 2:
                return "gold";
            case 3:
                return "godPoint";
            default:
                return "coin";
        }
    }

    /// <summary>
    /// 显示详细信息
    /// </summary>
    /// <param name="go"></param>
    public void showGoodsDetail(GameObject go)
    {
        // The clicked object must carry an Id component. initGoods writes the lid onto each slot's
        // bg.
        lid = go.GetComponent<Id>().id;
        // The real id can differ from the catalogue goods.id. Purchase effects, and the owned
        // count after buying, use this one.
        rid = GoodsDao.getGoodsRealId(lid, storeType);
        tweenA.PlayForward();
        tweenS.PlayForward();
        // true selects the pre-purchase layout with a green buy button.
        initConfirm(true);

    }
    /// <summary>
    /// 隐藏详细信息
    /// </summary>
    public void hideGoodsDetail()
    {
        tweenA.PlayReverse();
        tweenS.PlayReverse();
    }
    /// <summary>
    /// 初始化商品详细
    /// </summary>
    private void initConfirm(bool buyBefore)
    {
        // Called with buyBefore true when a slot is opened and false right after a purchase. The
        // false path shows the received item and a button that only closes the panel.
        Goods goods = GoodsDao.getGoodsByLid(lid);
        int dis = GoodsDao.getGoodsDiscount(lid, storeType);
        Color lightColor = Color.white;
        lightColor.a = 0.5f;
        Transform container = _confirmPanel.Find("Container");
        container.Find("item").GetComponent<UI2DSprite>().sprite2D = SpriteUtil.GetSprite("Item/" + goods.icon);
        if (goods.id < 200)
        {//技能
            Skill skill = SkillDao.GetSkill(goods.id);
            lightColor = this.GetClassColor(3);
            container.Find("border").GetComponent<UISprite>().spriteName = this.getClassBorder(3);
            container.Find("name").GetComponent<UILabel>().text = skill.name;
            container.Find("comment").GetComponent<UILabel>().text = skill.comment;
        }
        else if (goods.id == 999)
        {
            lightColor = this.GetClassColor(3);
            container.Find("name").GetComponent<UILabel>().text = "朱雀";
            container.Find("border").GetComponent<UISprite>().spriteName = this.getClassBorder(3);
            container.Find("comment").GetComponent<UILabel>().text = "购买后可解锁神兽朱雀。";
        }
        else if (goods.id == 998)
        {
            lightColor = this.GetClassColor(3);
            container.Find("name").GetComponent<UILabel>().text = "青龙";
            container.Find("border").GetComponent<UISprite>().spriteName = this.getClassBorder(3);
            container.Find("comment").GetComponent<UILabel>().text = "购买后可解锁神兽青龙。";
        }
        else if (goods.id == 996)
        {
            lightColor = this.GetClassColor(3);
            container.Find("name").GetComponent<UILabel>().text = "超值大礼包";
            container.Find("border").GetComponent<UISprite>().spriteName = this.getClassBorder(3);
            container.Find("comment").GetComponent<UILabel>().text = "购买后可获得2000真气、10个四级仙石、20个通络丹、20个神兽进化丹、20个器魂丹。。";
        }
        else if (goods.id == 997)
        {
            lightColor = this.GetClassColor(3);
            container.Find("name").GetComponent<UILabel>().text = "三清龙灵戒";
            container.Find("border").GetComponent<UISprite>().spriteName = this.getClassBorder(3);
            container.Find("comment").GetComponent<UILabel>().text = "购买后可解锁法宝三清龙灵戒。";
        }
        else
        {//其他物品
            // Before purchase the catalogue template is shown. After purchase the name and border
            // come from rid's template, and for gear rids the stat text and icon come from
            // this.gear.
            GearTemplate gear = GearDao.GetGearTemplateByID(goods.id);
            container.Find("comment").GetComponent<UILabel>().text = gear.comment;
            if (!buyBefore)
            {
                gear = GearDao.GetGearTemplateByID(rid);
                if (rid > 9999 && rid < 23000)
                {
                    container.Find("comment").GetComponent<UILabel>().text = getGearItem();
                    container.Find("item").GetComponent<UI2DSprite>().sprite2D = SpriteUtil.GetSprite("Item/" + this.gear.Icon);
                }
            }
            // The classLevel of whichever template was chosen above sets the color and border.
            lightColor = this.GetClassColor(gear.classLevel);
            container.Find("name").GetComponent<UILabel>().text = gear.name;
            container.Find("border").GetComponent<UISprite>().spriteName = this.getClassBorder(gear.classLevel);
        }
        if (dis == 100)
        {
            container.Find("discount").gameObject.SetActive(false);
        }
        else
        {
            container.Find("discount").GetComponent<UISprite>().spriteName = "" + dis;
            container.Find("discount").gameObject.SetActive(true);
        }
        container.Find("lignt").GetComponent<UISprite>().color = lightColor;
        // Sets the field that buyGoods checks and updateBoughtData deducts. For example, price 500
        // at dis 80 gives 400.
        price = goods.price * dis / 100;
        container.Find("price").GetComponent<UILabel>().text = "价格:" + price;
        container.Find("count").GetComponent<UILabel>().text = "" + goods.number;
        // Counts owned copies of the catalogue id by default. The bought path replaces this with
        // the count for rid.
        string countStr = getGoodsHave(goods.id);
        List<EventDelegate> eds = new List<EventDelegate>();
        if (!buyBefore)
        {
            _confirmPanel.Find("ok").GetComponent<UISprite>().spriteName = "button_red";
            UIButton uib = _confirmPanel.Find("ok").GetComponent<UIButton>();
            uib.hoverSprite = "button_red";
            uib.normalSprite = "button_red";
            _confirmPanel.Find("ok/Label").GetComponent<UILabel>().text = "已购买";
            eds.Add(new EventDelegate(hideGoodsDetail));
            // Assigning a new list replaces any earlier handler, so the button never carries both
            // the buy and the hide action.
            uib.onClick = eds;
            countStr = getGoodsHave(rid);
        }
        else
        {
            _confirmPanel.Find("ok").GetComponent<UISprite>().spriteName = "button_green";
            UIButton uib = _confirmPanel.Find("ok").GetComponent<UIButton>();
            uib.hoverSprite = "button_green";
            uib.normalSprite = "button_green";
            eds.Add(new EventDelegate(buyGoods));
            uib.onClick = eds;
            _confirmPanel.Find("ok/Label").GetComponent<UILabel>().text = "购买";
        }
        // getGoodsHave can return an unset stat string, so null or empty is shown as 0.
        if (string.IsNullOrEmpty(countStr)) { countStr = "0"; }
        container.Find("have").GetComponent<UILabel>().text = "已有:" + countStr;
    }
    /// <summary>
    /// 获取已有物品数量
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    private string getGoodsHave(int id)
    {
        // Returns text because the stats are stored as strings on Swordman.Instance. Ids that no
        // branch covers give "0".
        string result = "0";
        if (id == 999 || id == 998 || id == 997)
        {//神兽不鉴定
            result = "0";
        }
        else if (id == 208 || id == 209 || id == 207)
        {
            // These ids show 未知 instead of a count.
            result = "未知";
        }
        else if (id > 9999 && id < 23000)
        {//装备物品
            // Counts every inventory gear whose GearID equals id, so duplicates add up.
            List<Gear> gears = Swordman.Instance.GetGears();
            int ownedCount = 0;
            foreach (Gear g in gears)
            {
                if (g.GearID == id)
                {
                    ownedCount++;
                }
            }
            result = "" + ownedCount;
        }
        else if (id > 29999 && id < 32000)
        {//徽章不鉴定
            result = "" + Swordman.Instance.GetJewelleryVolume("" + id);
        }
        else if (id > 199 && id < 300)
        {//部分属性不鉴定
            // 206 has no case here, so its owned count shows 0.
            switch (id)
            {
                case 200://仙气
                    result = Swordman.Instance.Meridians;
                    break;
                case 201://轮回
                    result = Swordman.Instance.Transmigration;
                    break;
                case 202://铜钱
                    result = Swordman.Instance.Coin;
                    break;
                case 203://真气
                    result = Swordman.Instance.Power;
                    break;
                case 204://仙缘点
                    result = Swordman.Instance.Godpoint;
                    break;
                case 205://宝玉
                    result = Swordman.Instance.Cash;
                    break;
            }
        }
        return result;
    }

    /// <summary>
    /// 获取装备说明。
    /// </summary>
    private string getGearItem()
    {
        // Builds multi-line text with NGUI color tags, where [e18040] sets a color and [-]
        // restores the previous one. Only positive stats are listed.
        string target = string.Empty;
        string temp;
        if (gear.Def > 0 || gear.Hp > 0)
        {
            if (gear.Def > 0)
            {
                target += "[e18040]护甲:[-] " + gear.Def + "\n";
            }
            if (gear.Hp > 0)
            {
                target += "[e18040]气血:[-] " + gear.Hp + "\n";
            }
        }
        temp = string.Empty;
        // temp is cleared before each reuse, so 力道, 身法 and 武学 are each appended once.
        if (gear.Atk > 0)
        {
            temp += "[e18040]力道:[-] " + gear.Atk + "\n";
        }
        target += temp;
        if (gear.Speed > 0)
        {
            if (!string.IsNullOrEmpty(temp)) temp = string.Empty;
            temp += "[e18040]身法:[-] " + gear.Speed + "\n";
            target += temp;
        }
        if (gear.Skill > 0)
        {
            if (!string.IsNullOrEmpty(temp)) temp = string.Empty;
            temp += "[e18040]武学:[-] " + gear.Skill + "\n";
            target += temp;
        }
        // Damage appears only when both bounds are positive.
        if (gear.MinDex > 0 && gear.MaxDex > 0)
        {
            target += "[e18040]伤害:[-] " + gear.MinDex + " - " + gear.MaxDex + "\n";
        }
        if (gear.Crit > 0)
        {
            // Crit is read in ten-thousandths: Crit 1500 becomes 0.15, and the p format prints it
            // as about 15%. The spacing and decimals follow the current culture.
            target += String.Format("[ff0000]提升暴击概率：{0:p} [-] ", 1.0f * gear.Crit / 10000);
        }
        return target;
    }
}
