/*
 * Opens the payment panel under the UI root, fills one existing row per product from PaymentDao
 * and resends every stored iOS receipt; tapping a row starts the SDK purchase and shows a waiting
 * label that stays until ClearWaittingPlane removes it.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 充值界面（Prefab/Payment）：列出可购买的商品，点击商品经渠道SDK支付；打开时补发尚未确认的iOS收据。
/// </summary>
public class Payment : MonoBehaviour
{
    private const string WAITTING_PLANE = "waitting_plane";

    public static void MakePayment(GameObject parent)
    {
        // Loaded under the root of parent, not parent itself, and named Payment so the panel can
        // be found by that name.
        GameObject go = UILoader.load("Prefab/Payment", NGUITools.GetRoot(parent));
        go.name = "Payment";
        go.GetComponent<Payment>().Load();
        // The u031 handler removes a receipt once the server confirms it.
        foreach (TradeRecord tr in PaymentDao.getAllTradeRecords())
        {
            // Every stored receipt is sent again each time the panel opens; with none stored
            // nothing is sent.
            TelsavanSocket.SendMessageSilently(PaymentCommand.SendIosIapReceipt(tr.TradeReceipt, tr.TradeLocalID));
        }
    }

    /// <summary>
    /// Products are named by ProductID, e.g. "Panel/Products/Grid/1", and tapped through their
    /// UIButton.
    /// </summary>
    private void Load()
    {
        List<TradeProduct> products = PaymentDao.getAllProducts();
        UIGrid grid = transform.Find("Panel/Products/Grid").GetComponent<UIGrid>();
        foreach (TradeProduct tp in products)
        {
            // The row must already exist in the grid under the product's ID, e.g. Grid/1 for
            // product 1.
            Transform item = grid.transform.Find(tp.ProductID.ToString());
            item.Find("icon").GetComponent<UISprite>().spriteName = tp.ProductIcon;
            item.Find("title").GetComponent<UILabel>().text = tp.Title;
            item.Find("comment").GetComponent<UILabel>().text = tp.Comment;
            // A price of 6 shows as ￥6.
            item.Find("price").GetComponent<UILabel>().text = "￥" + tp.Price;
            item.GetComponent<UIButton>().onClick.Add(new EventDelegate(delegate { Buy(tp); }));
        }
        grid.Reposition();
        transform.Find("Panel/Close").GetComponent<UIButton>().onClick.Add(new EventDelegate(Close));
    }

    private void Buy(TradeProduct tp)
    {
        // The panel's name, Payment, and an empty string are passed first, followed by the
        // product's fields.
        AndroidPay.BuySomething(gameObject.name, string.Empty, tp.ProductID.ToString(), tp.Title, tp.Comment, tp.Price, tp.Channel);
        GameObject plane = new GameObject(WAITTING_PLANE);
        // The waiting label hangs under the UI root, not the panel, so it survives Close; each
        // purchase adds one and ClearWaittingPlane removes one per call.
        plane.transform.parent = NGUITools.GetRoot(gameObject).transform;
        plane.AddComponent<UILabel>().text = "正在等待支付结果……";
    }

    public void Close()
    {
        Destroy(gameObject);
    }

    public static void ClearWaittingPlane()
    {
        // GameObject.Find finds only active objects.
        GameObject plane = GameObject.Find(WAITTING_PLANE);
        if (plane != null)
        {
            Destroy(plane);
        }
    }
}
