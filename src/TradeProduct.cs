/// <summary>
/// Row of table product: one recharge offer.
/// </summary>
public class TradeProduct
{
    public string ProductName { get; set; }
    public string Title { get; set; }
    public string Comment { get; set; }
    public int Coin { get; set; }
    public int Cash { get; set; }
    public int Price { get; set; }
    public string ProductIcon { get; set; }
    public int ProductID { get; set; }
    public int Channel { get; set; }
}
