/*
 * Builds the x-prefixed requests for player info, item and card repositories, fights, revives,
 * purchases and card slots. Requests without arguments are just a token plus a command with an
 * empty m. Requests with arguments start from that layer or from the token-and-command layer, then
 * overwrite m with plain, unencrypted JSON.
 */
using System.Collections.Generic;
using LitJson;

public class SangoExCommands : CommandBase
{
    public static MessageStructure SendHpState(int[] state)
    {
        // The empty m set by the helper is replaced below, so only the token and command carry
        // over.
        MessageStructure cmd = CreateMessageStructureWithTokenAndNullMessage("x010");

        JsonData data = new JsonData();
        // The array's text form comes from StringUtils.ArrayToString and is sent as one string
        // under st.
        data["st"] = StringUtils.ArrayToString(state);
        cmd.m = data.ToJson();

        return cmd;
    }

    public static MessageStructure GetPVEBonus()
    {
        return CreateMessageStructureWithTokenAndNullMessage("x009");
    }

    public static MessageStructure Relive(int slotid)
    {
        MessageStructure cmd = CreateMessageStructureWithTokenAndNullMessage("x022");
        JsonData data = new JsonData();
        // The slot id goes under s here, while the card slot commands below use st.
        data["s"] = slotid;
        cmd.m = data.ToJson();
        return cmd;
    }

    public static MessageStructure GetPlayerInfo()
    {
        return CreateMessageStructureWithTokenAndNullMessage("x001");
    }

    public static MessageStructure CostHealPotion()
    {
        return CreateMessageStructureWithTokenAndNullMessage("x029");
    }

    public static MessageStructure Fight(int type, int stage)
    {
        MessageStructure cmd = CreateMessageStructureWithTokenAndNullMessage("x003");
        JsonData data = new JsonData();
        data["t"] = type;
        data["s"] = stage;
        cmd.m = data.ToJson();

        return cmd;
    }

    #region SSO摇包

    /// <summary>
    /// 取得道具包
    /// </summary>
    /// <returns></returns>
    public static MessageStructure GetItemRepo()
    {
        return CreateMessageStructureWithTokenAndNullMessage("x002");
    }
    #endregion

    public static MessageStructure GetMegaSlot()
    {
        return CreateMessageStructureWithTokenAndNullMessage("x005");
    }

    public static MessageStructure BuyInAp()
    {
        return CreateMessageStructureWithTokenAndNullMessage("x101");
    }

    public static MessageStructure BuyElementViaCash()
    {
        return CreateMessageStructureWithTokenAndNullMessage("x102");
    }

    public static MessageStructure BuyElementViaAP(List<string> req)
    {
        // This starts from the token-and-command layer rather than the empty-message one, so m is
        // set only once, from the JSON below.
        MessageStructure cmd = CreateMessageStructureWithToken("x103");

        string ap = string.Empty;
        // Every item is followed by a comma, so a list of "3" and "7" gives "3,7," and an empty
        // list gives an empty string.
        foreach (string item in req)
        {
            ap += item + ",";
        }
        JsonData data = new JsonData();
        data["ap"] = ap;
        cmd.m = data.ToJson();

        return cmd;
    }

    public static MessageStructure GetSoulCardRepo()
    {
        return CreateMessageStructureWithTokenAndNullMessage("x006");
    }

    public static MessageStructure SellMasterCardOut(int slotID)
    {
        MessageStructure cmd = CreateMessageStructureWithTokenAndNullMessage("x021");
        JsonData data = new JsonData();
        data["st"] = slotID;
        cmd.m = data.ToJson();

        return cmd;
    }

    public static MessageStructure LevelUp(int slotID)
    {
        MessageStructure cmd = CreateMessageStructureWithToken("x023");
        JsonData data = new JsonData();
        data["st"] = slotID;
        cmd.m = data.ToJson();

        return cmd;
    }

    /// <summary>
    /// Summon sends the slot under st and the summoned id under sid.
    /// </summary>
    public static MessageStructure Summon(int slotID, int sid)
    {
        MessageStructure cmd = CreateMessageStructureWithToken("x020");
        JsonData data = new JsonData();
        data["sid"] = sid;
        data["st"] = slotID;
        cmd.m = data.ToJson();

        return cmd;
    }
}
