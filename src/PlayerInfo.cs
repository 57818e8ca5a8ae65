/*
 * Runs the player profile panel: it shows name, soul, rebirth count, level, experience and VIP
 * details, and handles the buttons for browsing VIP tiers, sound settings, voucher codes and paid
 * renaming. Start restores the sound check marks from PlayerPrefs and caches the config and
 * voucher tweens. It then opens the info tween, whose finish fills the panel through
 * InitPlayerInfoPanel. Action routes every button by its GameObject name and plays ButtonFx on it.
 * Voucher and rename requests go through TelsavanSocket with callbacks that report the outcome.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Proto;

public class PlayerInfo : MonoBehaviour
{
    /// <summary>
    /// The VIP tier currently on display. It starts at the player's VIP in InitPlayerInfoPanel and
    /// is then moved by the Left and Right buttons.
    /// </summary>
    private int vip;
    private int maxVIp = 5;
    private TweenScale cdkeyT;
    private TweenScale configT;
    private static  Dictionary<string,int> fk; 
	/// <summary>
	/// Voucher result read by checkVoucherResult: 0 means success, and anything else, including the
	/// -1 reset value, means failure.
	/// </summary>
	public static int ret = -1;
    public static PlayerInfo CallPlayerInfo(GameObject parent)
    {
        GameObject go = UILoader.load("Prefab/PlayerInfo", NGUITools.GetRoot(parent));
        return go.GetComponent<PlayerInfo>();
    }

    void LoadVipDetails()
    {
        transform.Find("info/VIP/Info").GetComponent<UILabel>().text = TextResource.Instance.Text("vip.detail." + vip);
    }

    public void Action(GameObject o)
    {
        
        string name = o.name;
        StartCoroutine("ButtonFx", o);
        switch (name)
            {
                // Left drops to 0 from 1 or below. Right caps at maxVIp, so at 5 it stays 5.
                case "Left": vip = vip > 1 ? vip - 1 : 0; LoadVipDetails(); break;
                case "Right": vip = vip < maxVIp ? vip + 1 : maxVIp; LoadVipDetails(); break;
                case "ChangeName": break;
                case "CDKey": cdkeyT.PlayForward(); break;
                case "enter": sendVoucherMsg(); break;
                case "cancel": cdkeyT.PlayReverse(); break;
                case "Config": configT.PlayForward(); break;
                case "close": configT.PlayReverse(); break;
                case "music": changeSoundMusic(); break;
                case "sound": changeSoundEffect(); break;
                default: break;
			}
    }

    /// <summary>
    /// A stored value of 1 means muted with the check hidden. 0 means unmuted with the check shown.
    /// Each click flips the value and saves it at once.
    /// </summary>
    public void changeSoundEffect()
    {
        GameObject lb =transform.Find("config/sound/check").gameObject;
        if (PlayerPrefs.GetInt("system.sound.effect")==1)
        {
            PlayerPrefs.SetInt("system.sound.effect", 0);
            PlayerPrefs.Save();
            AudioCentre.INSTANCE.SetFXMusicMute(false);
            lb.SetActive(true);
        }
        else
        {
            PlayerPrefs.SetInt("system.sound.effect", 1);
            PlayerPrefs.Save();
            AudioCentre.INSTANCE.SetFXMusicMute(true);
            lb.SetActive(false);
        }
    }

    public void changeSoundMusic()
    {
        GameObject lb = transform.Find("config/music/check").gameObject;
        if (PlayerPrefs.GetInt("system.sound.music") == 1)
        {
            PlayerPrefs.SetInt("system.sound.music", 0);
            PlayerPrefs.Save();
            AudioCentre.INSTANCE.SetBGMusicMute(false);
            lb.SetActive(true);
        }
        else
        {
            PlayerPrefs.SetInt("system.sound.music", 1);
            PlayerPrefs.Save();
            AudioCentre.INSTANCE.SetBGMusicMute(true);
            lb.SetActive(false);
        }
    }

	private void checkVoucherResult() {
		if(ret == 0){
			new UITips(gameObject).show("提示", "兑换成功，请通过邮件领取！");
		}else{
			new UITips(gameObject).show("提示", "兑换失败，请确认后重新兑换！");
		}
	}

	/// <summary>
	/// Trims the code and rejects it if it is empty or still the placeholder text that
	/// initCdkeyPanel writes.
	/// </summary>
	private void sendVoucherMsg () {
		// Reset before sending, so a result left over from an earlier voucher is not read as this
		// one's.
		ret = -1;
		string voucherCode = transform.Find("cdKey/Value").GetComponent<UILabel>().text;
		voucherCode = voucherCode.Trim();
		if(String.IsNullOrEmpty(voucherCode) || voucherCode == String.Empty || voucherCode == "请输入密钥"){
			TelsavanToast.MakeToast("请输入正确的密钥。",gameObject);
			return;
		}
		TelsavanSocket.SendSingleMessage(this.gameObject, UserCommand.voucher(voucherCode),new EventDelegate.Callback(checkVoucherResult));
	}

	private void initCdkeyPanel()
    {
		// Runs whenever the voucher tween finishes, in either direction, so the input goes back to
		// the placeholder.
		transform.Find("cdKey/Value").GetComponent<UILabel>().text = "请输入密钥";
    }

    void Start()
    {
        GameObject lbM = transform.Find("config/music/check").gameObject;
        GameObject lbS = transform.Find("config/sound/check").gameObject;
        // GetInt returns 0 for a missing key, so a fresh install shows both check marks and treats
        // sound as unmuted.
        if (PlayerPrefs.GetInt("system.sound.effect") == 0)
        {
            lbS.SetActive(true);
        }
        else
        {
            lbS.SetActive(false);
        }
        if (PlayerPrefs.GetInt("system.sound.music") == 0)
        {
            lbM.SetActive(true);
        }
        else
        {
            lbM.SetActive(false);
        }

        // These tweens are cached here and used by Action, so the config and voucher buttons
        // depend on Start having run.
        configT = transform.Find("config").GetComponent<TweenScale>();
        cdkeyT = transform.Find("cdKey").GetComponent<TweenScale>();
		cdkeyT.SetOnFinished(new EventDelegate.Callback(initCdkeyPanel));
		if(Global.hideKey == 0){
			transform.Find("info/CDKey").gameObject.SetActive(true);
		}else{
			transform.Find("info/CDKey").gameObject.SetActive(false);
		}
        TweenScale tp = transform.Find("info").GetComponent<TweenScale>();
        // The panel is filled only after the open animation finishes.
        tp.SetOnFinished(new EventDelegate.Callback(InitPlayerInfoPanel));
        tp.PlayForward();
    }

    public void ShowSoulBuffer()
    {
        int soul = Swordman.Instance.GetSoul();
        string desc = string.Empty;
        if (soul > 0)
        {
            // The bonus shown is 50 × LevelPower(soul), together with the localized name of that
            // soul level.
            desc = TextResource.Instance.FormatedText("soul.des", TextResource.Instance.Text("soul.text." + soul),(50 * GameUtils.LevelPower(soul)).ToString());
        }
        else
        {
            desc = TextResource.Instance.Text("soul.des.none");
        }
        SwordmanTips.SimpleTip(gameObject, desc); 
    }

    void InitPlayerInfoPanel()
    {
        transform.Find("info/BaseInfo/Name/Edit").GetComponent<UILabel>().text = Swordman.Instance.ScreemName;
        transform.Find("info/BaseInfo/Name/ChangeName").GetComponent<UIInput>().value = Swordman.Instance.ScreemName;
        transform.Find("info/BaseInfo/Soul/Label").GetComponent<UILabel>().text = TextResource.Instance.Text("soul.text." + Swordman.Instance.Soul);
        // Root is parsed to an int and used as an index into ChineseNumber, followed by the
        // rebirth suffix.
        transform.Find("info/BaseInfo/Root/Label").GetComponent<UILabel>().text = GameUtils.ChineseNumber[StringUtils.GetIntValue(Swordman.Instance.Root)] + "转";
        transform.Find("info/BaseInfo/Lv/Label").GetComponent<UILabel>().text = "Lv. "+ Swordman.Instance.GetLevel();
        string exp = Swordman.Instance.Exp;
        // Values of 10 or more are split into first digit and the rest. For example, "12345" shows
        // "1" in frist and "2345" in all.
        if (StringUtils.GetIntValue(exp) < 10)
        {
            transform.Find("info/BaseInfo/Exp/all").GetComponent<UILabel>().text = exp;
        }
        else
        {
            transform.Find("info/BaseInfo/Exp/frist").GetComponent<UILabel>().text = exp.Substring(0, 1);
            transform.Find("info/BaseInfo/Exp/all").GetComponent<UILabel>().text = exp.Substring(1, exp.Length - 1);
        }
        transform.Find("info/VIP/Current/Label").GetComponent<UILabel>().text = Swordman.Instance.GetVIP().ToString();
        transform.Find("info/Character").GetComponent<UI2DSprite>().nextSprite = SpriteUtil.GetSprite("character/char" + Swordman.Instance.School);
        TweenScale tp = transform.Find("info/Character").GetComponent<TweenScale>();
        tp.PlayForward();
        vip = Swordman.Instance.GetVIP();
        LoadVipDetails();
        
    }

    /// <summary>
    /// Nothing is charged if the name is unchanged. Renaming costs 50 cash. Without enough cash,
    /// the confirm button opens payment instead, and cancelling restores the current name in both
    /// widgets.
    /// </summary>
    public void OnChangeNameSubmit()
    {
        transform.Find("info/BaseInfo/Name/ChangeName").GetComponent<UIInput>().RemoveFocus();
        if (Swordman.Instance.ScreemName == transform.Find("info/BaseInfo/Name/ChangeName").GetComponent<UIInput>().value)
        {
            LoggerHelper.Log("Name Not Changed");
            return;
        }

        if (Swordman.Instance.GetCash() < 50)
        {
            SwordmanTips.ShowTips(this.gameObject, TextResource.Instance.FormatedText("generic.not.have.enough.cash", "改名", "50"), SwordmanTips.Style.TwoButton, new Callback(ChangeNameCancelled), new Callback(this.CallPayment));
        }
        else
        {
            SwordmanTips.ShowTips(this.gameObject, "改名需要花费50宝玉，确定修改？", SwordmanTips.Style.TwoButton, new Callback(ChangeNameCancelled), new Callback(ChangeNameComfirmed));
        }
    }

    public void CallPayment()
    {
        Payment.MakePayment(this.gameObject);
    }

    public void ChangeNameCancelled()
    {
        transform.Find("info/BaseInfo/Name/Edit").GetComponent<UILabel>().text = Swordman.Instance.ScreemName;
        transform.Find("info/BaseInfo/Name/ChangeName").GetComponent<UIInput>().value = Swordman.Instance.ScreemName;
    }

    public void ChangeNameComfirmed()
    {
        TelsavanSocket.SendSingleMessage(this.gameObject, SwordmanCommand.PlayerChangeName(transform.Find("info/BaseInfo/Name/ChangeName").GetComponent<UIInput>().value), new Action<string, Exception>(ChangeName));
    }

    /// <summary>
    /// Server code 1 means the rename was accepted. 50 cash is then deducted locally and the new
    /// name stored. Code 2 shows the invalid-name toast, and other codes do nothing.
    /// </summary>
    public void ChangeName(string feeback, Exception err)
    {
        if (null != err)
        {
            SwordmanTips.SimpleTip(gameObject, TextResource.Instance.Text("system.error"));
            return;
        }

        int code = StringUtils.GetIntValue(feeback);
        switch (code)
        {
            case 1: 

                TelsavanToast.MakeToast(TextResource.Instance.Text("name.changed"), this.gameObject); 
                Swordman.Instance.Cash = StringUtils.DecreaseIntValue(Swordman.Instance.Cash, 50);
                Swordman.Instance.ScreemName = transform.Find("info/BaseInfo/Name/ChangeName").GetComponent<UIInput>().value;
                break;
            case 2: 
                TelsavanToast.MakeToast(TextResource.Instance.Text("name.unvailed"), this.gameObject); 
                break;
            default: break;
        }
    }

    /// <summary>
    /// The dashboard refresh is broadcast before the closing tween starts, and Closer destroys the
    /// panel only after the tween finishes.
    /// </summary>
    public void Exit()
    {
        GameMaster.BorcastGameMaster(GameMaster.MasterResponse.RefreshDashBoard);
        TweenScale tp = transform.Find("info").GetComponent<TweenScale>();
        tp.SetOnFinished(new EventDelegate.Callback(Closer));
        tp.PlayReverse();
        
    }

    void Closer()
    {
        Destroy(this.gameObject);
    }

    /// <summary>
    /// Grows the button to 1.16 scale in eight steps, shrinks from 1.15 to 1.03, then restores the
    /// scale of 1 the steps are counted from.
    /// </summary>
    private IEnumerator ButtonFx(GameObject o)
    {
        var t = o.transform;
        for (int i = 1; i <= 8; i++)
        {
            float sc = 1 + 0.02f * i;
            t.localScale = new Vector3(sc, sc, sc);
            // WaitForSeconds resumes no earlier than the next frame, so each scale step lasts at
            // least one frame.
            yield return new WaitForSeconds(0.005f);
        }

        for (int i = 0; i <= 6; i++)
        {
            float sc = 1.15f - 0.02f * i;
            t.localScale = new Vector3(sc, sc, sc);
            yield return new WaitForSeconds(0.005f);
        }
        t.localScale = Vector3.one;
    }
}
