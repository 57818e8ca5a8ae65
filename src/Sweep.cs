using UnityEngine;

/// <summary>
/// Clears a boss stage without a fight (PveMapItem.TrySweep, which checks VIP and the boss coin):
/// one boss coin is spent, the stage gives what a won battle gives (BattleField.BattleEnd) and the
/// result is uploaded like a battle (w003). The panel shows the rewards.
/// </summary>
public class Sweep : MonoBehaviour
{
	public static void ShowSweep(GameObject parent, Stage stage)
	{
		// Under the UI root: the map panel that asks for the sweep closes right after.
		GameObject o = UILoader.load("Prefab/Sweep", NGUITools.GetRoot(parent));
		o.GetComponent<Sweep>().Run(stage);
	}

	public void Close()
	{
		Destroy(gameObject);
	}

	private void Run(Stage stage)
	{
		if (stage == null)
		{
			Show("扫荡", "没有可以扫荡的关卡");
			return;
		}
		Swordman sm = Swordman.Instance;
		sm.BossCoin = StringUtils.DecreaseIntValue(sm.BossCoin, 1);

		int point = stage.exp;
		point += point * sm.getTreasureById(306) / 100 + point * (ConfigDao.getIntValue("a6") - 100) / 100;
		point += 5 * sm.GetVIP() * point / 100;
		int gold = Mathf.RoundToInt(UnityEngine.Random.Range(0.9f, 1.1f) * stage.gold);
		gold += gold * sm.getTreasureById(300) / 100 + gold * (ConfigDao.getIntValue("a5") - 100) / 100;
		int power = stage.energy;

		string lootText = "无";
		Gear loot = stage.LootGear();
		if (loot != null)
		{
			lootText = GameUtils.getInstance().ColouredName(loot);
			if ((int)loot.Material < 5 && (GameUtils.IsSellAble(loot) || sm.IsGearRepoFull()))
			{
				gold += loot.Value();
				lootText += "（已自动卖出）";
				loot = null;
			}
		}

		sm.Coin = StringUtils.IncreaseIntValue(sm.Coin, gold);
		sm.Exp = StringUtils.IncreaseIntValue(sm.Exp, point);
		sm.Power = StringUtils.IncreaseIntValue(sm.Power, power);
		TelsavanSocket.SendMessageSilently(SwordmanCommand.UploadBattleInfo(stage.cid, point, gold, sm.MapID, power, loot));
		GameMaster.BorcastGameMaster(GameMaster.MasterResponse.CheckGameLevel);
		GameMaster.BorcastGameMaster(GameMaster.MasterResponse.RefreshDashBoard);

		Show(stage.name + " 扫荡完成", "获得历练: " + point + "\n获得铜钱: " + gold + "\n获得真气: " + power + "\n掉落物品: " + lootText);
	}

	private void Show(string title, string content)
	{
		transform.Find("Title").GetComponent<UILabel>().text = title;
		transform.Find("Content").GetComponent<UILabel>().text = content;
	}
}
