/*
 * Stores a local user profile, then sends a group-login message; on its reply it either shows a
 * failure tip or hands over to this object's Welcome component.
 */
using UnityEngine;

public class GameWelcome : MonoBehaviour {

	UI2DSprite bg;

	void Awake () {
		// Awake runs before Start, so bg is cached before Start sets its sprite.
		bg = gameObject.transform.Find ("bg_panel/bg").GetComponent<UI2DSprite> ();
	}

	public void TryLogin1() {
		UserInfo.setSSOChannel (0);
		UserInfo.setSSOID (Global.GetUC ());
		UserInfo.setName ("本机用户");
		UserInfo.save ();
		// Invoke finds LoginGameGroup by its name string, so renaming that method breaks this
		// call.
		Invoke ("LoginGameGroup", 0.1f);
	}

	void LoginGameGroup() {
		TelsavanSocket socketEvent = TelsavanSocket.MakeSocketMessageBox (this.gameObject);
		socketEvent.AddOnFinished (OnLoginGameGroupComplete);

		socketEvent.SendMessage (SwordmanCommand.UserLoginGroup ());
	}

	
	void OnLoginGameGroupComplete() {
		// A null uid after the reply counts as a failed login.
		if (UserInfo.isUidNull()) {
			LoggerHelper.Log ("Login Game Group Failed");
			( new UITips()).show("提示", "登陆失败！");
			return;
		}
		GetComponent<Welcome>().ShowLoginServer();
	}
	void Start () {
		bg.nextSprite = SpriteUtil.GetSprite ("background/welcome_bg");
	}
	
	// Update is called once per frame
	void Update () {

	}
}
