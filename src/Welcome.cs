/*
 * Drives the login screen. Awake initialises the application and makes this object the UI root.
 * ShowLoginServer lists the servers, selects the last-used or recommended one, saves it and sends
 * the login-server message. On a good reply the player either goes to registration or gets a
 * batched data request, and the loaded count decides between the game scene and an error tip.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/**
 * 登录页：选择服务器，登录游戏服务器并加载角色
 */
public class Welcome : MonoBehaviour
{
	public static string acc;
	//加载计数：发送前置1，w001/w010/w011/w012的处理各加1
	public static int retCount;

	private const string LAST_SERVER_KEY = "welcome.last.server";

	void Awake()
	{
		ApplicationInit.Init();
		// UITips' parameterless constructor reads uiRoot, so tips created after this parent to
		// this object.
		ApplicationInit.uiRoot = gameObject;
	}

	public void ShowLoginServer()
	{
		Dictionary<int, Server> servers = ServerDao.getServerList();
		if (servers.Count == 0) {
			new UITips(gameObject).show("提示", "没有可用的服务器，请稍后再试。");
			return;
		}

		string list = string.Empty;
		foreach (Server s in servers.Values) {
			list += s.name + " [" + ServerDao.getServerStatus(s.status) + "]\n";
		}
		transform.Find("Server/List").GetComponent<UILabel>().text = list.TrimEnd('\n');

		//上次登录的服务器，没有则用推荐服务器
		Server server;
		// PlayerPrefs.GetInt returns 0 for a missing key, so on the first run server id 0 is
		// looked up. Without such a server, the recommended one is used.
		if (!servers.TryGetValue(PlayerPrefs.GetInt(LAST_SERVER_KEY), out server)) {
			server = ServerDao.getRecommendServer();
		}
		transform.Find("Server/Current").GetComponent<UILabel>().text = server.name + " [" + ServerDao.getServerStatus(server.status) + "]";

		Global.LAST_SERVER = server.id;
		// The choice is saved even when it is the recommended server, so the next visit selects it
		// again.
		PlayerPrefs.SetInt(LAST_SERVER_KEY, server.id);
		PlayerPrefs.Save();

		//断开后SocketManager连接到选定的服务器
		SocketManager.GetInstance().close();
		// Clearing the token first means a token left from an earlier login cannot pass the
		// IsNullOrEmpty check in OnLoginServerResult.
		UserInfo.token = null;
		TelsavanSocket.SendSingleMessage(gameObject, SwordmanCommand.UserLoginServer(), OnLoginServerResult);
	}

	void OnLoginServerResult(string code, Exception err)
	{
		if (err != null || code == "login_error" || string.IsNullOrEmpty(UserInfo.token)) {
			LoggerHelper.Log("Login Server Failed");
			new UITips(gameObject).show("提示", "登陆服务器失败，请重新登陆！");
			return;
		}

		if (string.IsNullOrEmpty(UserInfo.name)) {
			ScenceLoading.Loading(gameObject, "RegisterNewPlayer");
			return;
		}

		// The count starts at 1 for the batch send. With all four handled replies it reaches 5,
		// the value OnPlayerLoaded requires; any missing reply leaves it at 4 or less, and the
		// error tip is shown.
		retCount = 1;
		TelsavanSocket s = TelsavanSocket.MakeSocketMessageBox(gameObject);
		s.AddMessage(SwordmanCommand.GetPlayerInfo());
		s.AddMessage(SwordmanCommand.OfflineBattle(0));
		s.AddMessage(SwordmanCommand.GetResouceInfo());
		s.AddMessage(SwordmanCommand.GetGearsInfo());
		s.AddMessage(SwordmanCommand.GetEquipmentInfo());
		s.AddOnFinished(new EventDelegate.Callback(OnPlayerLoaded));
		s.SendMessages();
	}

	void OnPlayerLoaded()
	{
		bool loaded = retCount >= 5;
		// Resetting to 0 keeps a stale count from carrying into the next load.
		retCount = 0;
		if (!loaded) {
			new UITips(gameObject).show("提示", "读取角色信息失败，请重新登陆！");
			return;
		}
		ScenceLoading.Loading(gameObject, "GameMaster");
	}
}
