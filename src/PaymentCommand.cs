/*
 * Builds the u031 request that sends an iOS purchase receipt and trade id as plain JSON under r
 * and tid. The int overload converts the id to a string and delegates.
 */
using LitJson;

public class PaymentCommand : CommandBase
{
    /// <summary>
    /// 发送认证Receipt
    /// </summary>
    /// <param name="receipt">iOS Receipt</param>
    /// <param name="tradeID">支付ID</param>
    /// <returns></returns>
    public static MessageStructure SendIosIapReceipt(string receipt, string tradeID)
    {
        MessageStructure cmd = CreateMessageStructureWithToken();
        cmd.command = "u031";

        JsonData data = new JsonData();
        data["r"] = receipt;
        data["tid"] = tradeID;
        cmd.m = data.ToJson();

        return cmd;
    }

    public static MessageStructure SendIosIapReceipt(string receipt, int tradeID)
    {
        return SendIosIapReceipt(receipt, tradeID.ToString());
    }
}
