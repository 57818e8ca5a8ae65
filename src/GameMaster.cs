using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Controller of the GameMaster scene, on its "UI Root"; BattleField and DashBoard are children.
/// The handlers tell the live scene what changed through BorcastGameMaster.
/// </summary>
public class GameMaster : MonoBehaviour
{
	public enum MasterResponse
	{
		RefreshDashBoard,
		CheckGameLevel,
		OfflineBattle,
		StoryMode
	}

	/// <summary>Chance that an offline battle rolls loot (a stage's classDrop1-th battle always does).</summary>
	const float OfflineLootChance = 0.5f;

	private static GameMaster _instance;
	private int _lastLevel;

	/// <summary>
	/// Acts on the live scene; ignored when the GameMaster scene is not loaded.
	/// </summary>
	public static void BorcastGameMaster(MasterResponse response)
	{
		if (_instance == null)
			return;
		switch (response)
		{
			case MasterResponse.RefreshDashBoard:
				_instance.UpdateDashBoard();
				break;
			case MasterResponse.CheckGameLevel:
				_instance.CheckGameLevel();
				break;
			case MasterResponse.OfflineBattle:
				_instance.ClaimOfflineReward();
				break;
			case MasterResponse.StoryMode:
				SwordmanStory.CallStoryScene(_instance.gameObject);
				break;
		}
	}

	void Awake()
	{
		ApplicationInit.Init();
		_instance = this;
		_lastLevel = Swordman.Instance.GetLevel();
	}

	void Start()
	{
		UpdateDashBoard();
		ClaimOfflineReward();
		InvokeRepeating("RequestFlashNews", 1, 60);
		InvokeRepeating("ShowFlashNews", 2, 6);
	}

	void OnDestroy()
	{
		if (_instance == this)
			_instance = null;
	}

	public void UpdateDashBoard()
	{
		transform.Find("DashBoard").GetComponent<DashBoard>().RefreshDashBoard();
	}

	private void CheckGameLevel()
	{
		int lv = Swordman.Instance.GetLevel();
		if (lv > _lastLevel)
		{
			TelsavanToast.MakeToast("恭喜！等级提升到" + lv + "级", gameObject);
		}
		_lastLevel = lv;
	}

	private void RequestFlashNews()
	{
		TelsavanSocket.SendMessageSilently(SwordmanCommand.GetFlashNew());
	}

	private void ShowFlashNews()
	{
		Queue<FlashNews> news = Swordman.Instance.FlashNews;
		if (news.Count > 0)
		{
			FlashNews f = news.Dequeue();
			transform.Find("FlashNews").GetComponent<UILabel>().text = "[FFCC00]" + f.from + "[-]: " + f.content;
		}
		int mail = Swordman.Instance.MailCount;
		transform.Find("MailCount").GetComponent<UILabel>().text = mail > 0 ? mail.ToString() : string.Empty;
	}

	/// <summary>
	/// Shows the reward of the b battles on map m that the w044 reply stored and claims it (w004);
	/// the reply of w004 adds it to the player. Each battle gives the stage's exp, gold and energy
	/// and may loot a gear; gear that auto-sale takes, or that a full bag cannot hold, is sold.
	/// </summary>
	private void ClaimOfflineReward()
	{
		Swordman sm = Swordman.Instance;
		OfflineReward r = sm.OfflineReward;
		if (r == null)
			return;
		sm.OfflineReward = null;

		Stage s = StageDao.GetStage(r.m);
		int exp = 0, coin = 0, power = 0, sold = 0;
		int bag = sm.Gears.Count;
		int bagSize = StringUtils.GetIntValue(sm.MaxGearCount);
		List<string> codes = new List<string>();
		List<string> names = new List<string>();
		for (int n = 1; s != null && n <= r.b; n++)
		{
			exp += s.exp;
			coin += s.gold;
			power += s.energy;
			Gear g = s.classDrop1 > 0 && n % s.classDrop1 == 0 ? s.LootGear(n) : s.LootGear(OfflineLootChance);
			if (g == null)
				continue;
			bool equipment = (int)g.Material < 5;
			if (equipment && (GameUtils.IsSellAble(g) || bag >= bagSize))
			{
				coin += g.Value();
				sold++;
				continue;
			}
			if (equipment)
				bag++;
			codes.Add(g.ToCode());
			names.Add(GameUtils.getInstance().ColouredName(g));
		}
		TelsavanSocket.SendMessageSilently(SwordmanCommand.ClaimOfflineReward(r.i, r.b, r.m, string.Join("#", codes.ToArray()), coin, power, exp));

		string text = "在[0000FF]" + (s == null ? r.m.ToString() : s.name) + "[-]战斗" + r.b + "次\n"
			+ "获得历练: " + exp + "\n获得铜钱: " + coin + "\n获得真气: " + power;
		if (names.Count > 0)
			text += "\n获得物品: " + string.Join("、", names.ToArray());
		if (sold > 0)
			text += "\n自动卖出装备" + sold + "件";
		new UITips(gameObject).show("离线战斗", text);
	}

	/// <summary>
	/// Menu buttons of the scene, by button name.
	/// </summary>
	public void Action(GameObject o)
	{
		switch (o.name)
		{
			case "Shop":
				Shop.MakeShop(gameObject, 1);
				break;
			case "TreasureShop":
				Shop.MakeShop(gameObject, 2);
				break;
			case "RoadList":
				UILoader.load("Prefab/RoadList", gameObject);
				break;
			case "TreasureSelect":
				UILoader.load("Prefab/TreasureSelect", gameObject);
				break;
			case "Xiulian":
				ScenceLoading.Loading(gameObject, "Xiulian");
				break;
			case "PetHouse":
				PetHouse.CallPetHosue(gameObject);
				break;
			case "GearRepo":
				GearRepo.CallGearRepo(gameObject);
				break;
			case "PlayerInfo":
				PlayerInfo.CallPlayerInfo(gameObject);
				break;
			case "JewelleryBox":
				JewelleryBox.CallJewelleryBox(gameObject);
				break;
			case "PotionBox":
				JewelleryBox.CallPotionBox(gameObject);
				break;
		}
	}
}
