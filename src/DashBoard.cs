/*
 * Copies the player singleton's values into child labels named after each value; the labels change
 * only when RefreshDashBoard is called, and each named child must exist with a UILabel.
 */
using UnityEngine;

/// <summary>
/// The player's values from Swordman.Instance, one label each.
/// </summary>
public class DashBoard : MonoBehaviour
{
	public void RefreshDashBoard()
	{
		Swordman sm = Swordman.Instance;
		SetText("Name", sm.ScreemName);
		SetText("Lv", "Lv." + sm.GetLevel());
		// Exp, BossCoin and the Pvp values are strings turned into whole numbers by
		// StringUtils.GetIntValue; the other values come from getters.
		SetText("Exp", StringUtils.GetIntValue(sm.Exp).ToString());
		SetText("Coin", sm.GetCoin().ToString());
		SetText("Cash", sm.GetCash().ToString());
		SetText("Power", sm.GetPower().ToString());
		SetText("Vip", "VIP" + sm.GetVIP());
		SetText("BossCoin", StringUtils.GetIntValue(sm.BossCoin).ToString());
		SetText("PvpCoin", StringUtils.GetIntValue(sm.PvpCoin).ToString());
		SetText("PvpRank", StringUtils.GetIntValue(sm.PvpRank).ToString());
		SetText("Meridians", sm.GetMeridians().ToString());
	}

	private void SetText(string label, string text)
	{
		// A null text is written as an empty label.
		transform.Find(label).GetComponent<UILabel>().text = text ?? string.Empty;
	}
}
