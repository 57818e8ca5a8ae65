/// <summary>
/// Row of table iap: a stored purchase receipt still to be confirmed by the server.
/// </summary>
public class TradeRecord
{
    public int TradeLocalID { get; set; }
    public string TradeReceipt { get; set; }
}
