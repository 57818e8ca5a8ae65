/*
 * Drives the cultivation screen through the static mode field: 0 idle, 1 single, 2 double, 3
 * partner ended, 4 matching. Init starts three repeating timers: addMsg drains the static msgs
 * queue into the chat log each second, checkResult rolls a reward every 5 seconds while training,
 * and xiulianUpdate sends unsent gains every 30 seconds. current holds gains not yet reported and
 * is zeroed after each send, while all holds the session totals shown in the labels. isMatched,
 * matchedName, school and msgs are public statics that the matching loop and chat read.
 */
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;

public class Xiulian : MonoBehaviour
{
    private UITextList _msglog;
    private UIInput _msgInput;
    private UILabel _msg;
    public static int mode = 0;//0、未开始;1、单修；2、双修
    private int hour = 0;
    private int minute = 0;
    private int second = 0;
    private UILabel _timeS;
    private JsonData wBase;
    private JsonData sBase;
    private JsonData dBase;
    private UILabel _coin;
    private UILabel _power;
    private UILabel _cash;
    private UILabel _exp;
    /// <summary>
    /// Index order is power, coin, cash, exp throughout: weight, sBase, dBase, the labels and the
    /// reward switch all follow it.
    /// </summary>
    private int[] current = new int[4];//power,coin,cash,exp
    private int[] all = new int[4];
    /// <summary>
    /// Draw weights for GoodsDao.getRandomId; Init replaces all four from wBase, so these starting
    /// values only hold until then.
    /// </summary>
    private int[] weight = {0, 0, 120, 4000};
    private Transform _result;
    public static bool isMatched;
    public static string matchedName;
    public static int school;
    public static List<string> msgs = new List<string>();
    /// <summary>
    /// Counts matching requests sent in the current attempt; reset by showMatching and Init.
    /// </summary>
    private int matchTries;

    private void Awake()
    {
        // ApplicationInit is set up in Awake, so it is ready before Start runs.
        ApplicationInit.Init();
        ApplicationInit.uiRoot = gameObject;
    }

    private void Start()
    {
        _msglog = gameObject.transform.Find("Main/msgLog").GetComponent<UITextList>();
        _msg = gameObject.transform.Find("Main/inputBg/input").GetComponent<UILabel>();
        _msgInput = gameObject.transform.Find("Main/inputBg/input").GetComponent<UIInput>();
        _timeS = gameObject.transform.Find("update/Time/Label").GetComponent<UILabel>();
        _coin = gameObject.transform.Find("Main/getBg/coin").GetComponent<UILabel>();
        _cash = gameObject.transform.Find("Main/getBg/cash").GetComponent<UILabel>();
        _exp = gameObject.transform.Find("Main/getBg/exp").GetComponent<UILabel>();
        _power = gameObject.transform.Find("Main/getBg/power").GetComponent<UILabel>();
        _result = gameObject.transform.Find("An/result");
        gameObject.transform.Find("Main/names/name_self").GetComponent<UILabel>().text = Swordman.Instance.ScreemName;
        // These three arrays must be loaded before Init, which reads wBase, and before checkResult
        // reads sBase or dBase.
        wBase = ConfigDao.getJsonValue("wBase");
        sBase = ConfigDao.getJsonValue("sBase");
        dBase = ConfigDao.getJsonValue("dBase");
        // Index 4 matches no single case, so all four labels are written.
        setGetThing(4);
        Init();
    }

    private void Init()
    {
        mode = 0;
        hour = 0;
        minute = 0;
        second = 0;
        current = new int[4];
        all = new int[4];
        matchTries = 0;
        // Level moves weight from coin to power by 25 per level above 25. With level 30 and wBase
        // values of 1000 and 1000, power weighs 1125 and coin 875; below level 25 the shift
        // reverses.
        weight[0] = StringUtils.GetIntValue(wBase[0].ToString()) + (Swordman.Instance.GetLevel() - 25)*25;
        weight[1] = StringUtils.GetIntValue(wBase[1].ToString()) - (Swordman.Instance.GetLevel() - 25)*25;
        weight[2] = StringUtils.GetIntValue(wBase[2].ToString());
        weight[3] = StringUtils.GetIntValue(wBase[3].ToString());

        hideTips();
        UILoader.load("Prefab/Task_0" + Swordman.Instance.School, gameObject.transform.Find("An/single").gameObject);
        UILoader.load("Prefab/Task_0" + Swordman.Instance.School, gameObject.transform.Find("An/double/self").gameObject);
        gameObject.transform.Find("Main/player").GetComponent<UI2DSprite>().sprite2D = SpriteUtil.GetSprite("character/char" + Swordman.Instance.School);
        // Timers start 0.1 s, 1 s and 1 s from now and repeat every 1 s, 30 s and 5 s; mode alone
        // decides whether xiulianUpdate and checkResult do anything.
        InvokeRepeating("addMsg", 0.1f, 1.0f);
        InvokeRepeating("xiulianUpdate", 1f, 30f);
        InvokeRepeating("checkResult", 1f, 5f);
    }

    public void sendMsg()
    {
        // Chat is only sent in double mode; other modes just show a toast.
        if (mode != 2)
        {
            TelsavanToast.MakeToast("只有在双修下才能使用。", gameObject);
            return;
        }

        string str = _msg.text;
        // The placeholder text is skipped along with empty input, and the message is shown locally
        // as type 1 before it is sent.
        if (!string.IsNullOrEmpty(str) && str != "请输入消息内容")
        {
            addMsg(1, str);
            _msgInput.value = string.Empty;
            _msg.text = string.Empty;

            TelsavanSocket.SendMessageSilently(UserCommand.sendMsg(str));
        }
    }

    private void updateTime()
    {
        // Runs once a second from startTimeUpdate's timer and carries at 60, so 00:00:59 becomes
        // 00:01:00 and 00:59:59 becomes 01:00:00.
        second += 1;
        if (second >= 60)
        {
            second = 0;
            minute += 1;
        }
        if (minute >= 60)
        {
            minute = 0;
            hour += 1;
        }

        // Each part is zero-padded only below 10; an hour count of 100 or more shows as three
        // digits.
        string h = string.Empty + hour;
        if (hour < 10)
        {
            h = "0" + hour;
        }
        string m = string.Empty + minute;
        if (minute < 10)
        {
            m = "0" + minute;
        }
        string s = string.Empty + second;
        if (second < 10)
        {
            s = "0" + second;
        }
        _timeS.text = h + ":" + m + ":" + s;
    }

    private void endTimeUpdate()
    {
        // Cancelling updateTime stops the clock but keeps hour, minute and second until
        // startTimeUpdate resets them.
        CancelInvoke("updateTime");
        gameObject.transform.Find("update/Time").gameObject.SetActive(false);
    }

    private void startTimeUpdate()
    {
        second = 0;
        minute = 0;
        hour = 0;
        InvokeRepeating("updateTime", 0.1f, 1f);
        gameObject.transform.Find("update/Time").gameObject.SetActive(true);
    }

    public void catchE()
    {
        if (mode != 2)
        {
            TelsavanToast.MakeToast("只有在双修下才能使用。", gameObject);
        }
    }

    /// <summary>
    /// Takes at most one queued partner message per call, so with the 1 second timer a burst of
    /// three messages takes three seconds to appear.
    /// </summary>
    private void addMsg()
    {
        if (msgs.Count != 0)
        {
            addMsg(2, msgs[0]);
            msgs.RemoveAt(0);
        }
    }

    private void addMsg(int type, string content)
    {
        // The time comes from the server timestamp, and its fields are not zero-padded, so 9:05:03
        // prints as 9:5:3.
        DateTime date = Global.getDateTime(Global.getServerTimestamp());
        if (type == 1)
        {
            // Type 1 labels the line as the player and type 2 uses matchedName; any other type
            // adds content unchanged.
            content = "[9900CC]我[-][000000]:" + content + "[-][990000](" + date.Hour + ":" + date.Minute + ":" + date.Second + ")[-]";
        }
        else if (type == 2)
        {
            content = "[0000FF]" + matchedName + "[-][000000]:" + content + "[-][990000](" + date.Hour + ":" + date.Minute + ":" + date.Second + ")[-]";
        }
        _msglog.Add(content);
    }

    private void showMatching()
    {
        gameObject.transform.Find("update/load").gameObject.SetActive(true);
        // Mode 4 blocks startDouble and chat until matching resolves.
        mode = 4;
        matchTries = 0;
        InvokeRepeating("matching", 0.1f, 5f);
    }

    private void hideMatching()
    {
        CancelInvoke("matching");
        gameObject.transform.Find("update/load").gameObject.SetActive(false);
    }

    private void setGetThing(int index)
    {
        switch (index)
        {
            case 0:
                _power.text = "[00FFD9]" + all[0] + "[-]";
                break;
            case 1:
                _coin.text = "[0000FF]" + all[1] + "[-]";
                break;
            case 2:
                _cash.text = "[9900CC]" + all[2] + "[-]";
                break;
            case 3:
                _exp.text = "[990000]" + all[3] + "[-]";
                break;
            default:
                _power.text = "[00FFD9]" + all[0] + "[-]";
                _coin.text = "[0000FF]" + all[1] + "[-]";
                _cash.text = "[9900CC]" + all[2] + "[-]";
                _exp.text = "[990000]" + all[3] + "[-]";
                break;
        }
    }

    public void exit()
    {
        // Only active training asks for confirmation; idle, matching and mode 3 exit at once.
        if (mode == 1 || mode == 2)
        {
            new UITips(gameObject).show("提示", "正处于修炼状态，确定退出？", doExit);
        }
        else
        {
            doExit();
        }
    }

    public void doExit()
    {
        gameObject.transform.Find("An/double").gameObject.SetActive(false);
        gameObject.transform.Find("An/single").gameObject.SetActive(false);
        // Unsent gains are flushed with the current mode before current is zeroed and the scene
        // switches.
        TelsavanSocket.SendMessageSilently(UserCommand.xiulianUpdate(current, mode));
        for (int i = 0; i < 4; i++)
        {
            current[i] = 0;
        }
        ScenceLoading.Loading(gameObject, "GameMaster");
    }

    private void xiulianUpdate()
    {
        if (mode == 1 || mode == 2)
        {
            // The send must come before zeroing current, otherwise the gains since the last flush
            // would be lost.
            TelsavanSocket.SendMessageSilently(UserCommand.xiulianUpdate(current, mode));
            for (int i = 0; i < 4; i++)
            {
                current[i] = 0;
            }
        }
    }

    private void checkResult()
    {
        // startSingle resolves mode 3 by ending double mode and starting single mode, so the
        // reward roll below then runs in mode 1 on the same tick.
        if (mode == 3)
        {
            startSingle();
        }
        if (mode == 1 || mode == 2)
        {
            int index = GoodsDao.getRandomId(weight);
            int gain = 0;
            int count = 0;
            string str = string.Empty;
            // The base amount for the drawn index comes from dBase in double mode and from sBase
            // in single mode.
            if (mode == 2)
            {
                count = StringUtils.GetIntValue(dBase[index].ToString());
            }
            else if (mode == 1)
            {
                count = StringUtils.GetIntValue(sBase[index].ToString());
            }
            System.Random r = new System.Random();
            switch (index)
            {
                case 0:
                    gain = count;
                    str = "[00FFD9]真气+";
                    Swordman.Instance.Power = StringUtils.IncreaseIntValue(Swordman.Instance.Power, gain);
                    break;
                case 1:
                    // Coin gain is (level − 25) × 3 + base − 10 + a random 0 to 10. At level 30
                    // with base 50 that is 15 + 40 + 0..10, so 55 to 65.
                    count -= 10;
                    gain = (Swordman.Instance.GetLevel() - 25) * 3 + count + r.Next(11);
                    str = "[0000FF]铜币+";
                    Swordman.Instance.Coin = StringUtils.IncreaseIntValue(Swordman.Instance.Coin, gain);
                    break;
                case 2:
                    gain = count;
                    str = "[9900CC]宝玉+";
                    Swordman.Instance.Cash = StringUtils.IncreaseIntValue(Swordman.Instance.Cash, gain);
                    break;
                case 3:
                    count -= 10;
                    // Exp uses (level − 10) × 2 instead, so at level 30 with base 50 it is 40 + 40
                    // + 0..10, giving 80 to 90.
                    gain = (Swordman.Instance.GetLevel() - 10) * 2 + count + r.Next(11);
                    str = "[990000]历练值+";
                    Swordman.Instance.Exp = string.Empty + (StringUtils.GetIntValue(Swordman.Instance.Exp) + gain);
                    break;
            }
            // The gain goes both to current, for the next flush, and to all, for the labels.
            current[index] += gain;
            all[index] += gain;
            str += gain + "[-]";

            _result.gameObject.SetActive(true);
            setGetThing(index);
            _result.GetComponent<UILabel>().text = str;
            // Each tween is rewound before playing, so the result popup animates again on every
            // roll.
            _result.GetComponent<TweenPosition>().ResetToBeginning();
            _result.GetComponent<TweenPosition>().PlayForward();
            _result.GetComponent<TweenScale>().ResetToBeginning();
            _result.GetComponent<TweenScale>().PlayForward();
            _result.GetComponent<TweenAlpha>().ResetToBeginning();
            _result.GetComponent<TweenAlpha>().PlayForward();

            gameObject.transform.Find("Main/DashBoard").GetComponent<DashBoard>().RefreshDashBoard();
        }
    }

    public void hideTips()
    {
        _result.gameObject.SetActive(false);
    }

    public void startSingle()
    {
        switch (mode)
        {
            case 0:
                initSingle();
                break;
            case 1:
                TelsavanToast.MakeToast("已在单修！", gameObject);
                break;
            case 2:
                // Switching from double to single needs confirmation; changeSingle then ends
                // double mode and starts single mode.
                new UITips(gameObject).show("提示", "正处于双修状态，确定切换为单修？", changeSingle);
                break;
            case 3:
                TelsavanToast.MakeToast("对方已终止双修！", gameObject);
                endDouble();
                initSingle();
                break;
            // Choosing single mode while matching stops the matching timer and tells the server
            // double mode is over before single mode starts.
            case 4:
                hideMatching();
                endDouble();
                initSingle();
                break;
        }
    }

    private void changeSingle()
    {
        endDouble();
        initSingle();
    }

    private void endDouble()
    {
        TelsavanSocket.SendMessageSilently(UserCommand.endShuangxiu());
        gameObject.transform.Find("Main/names").gameObject.SetActive(false);
        gameObject.transform.Find("An/double").gameObject.SetActive(false);
        gameObject.transform.Find("Main/names").gameObject.SetActive(false);
        endTimeUpdate();
        // The partner's prefab clone is destroyed so the next match can load a different school's
        // prefab.
        Transform child = gameObject.transform.Find("An/double/matched/Task_0" + school + "(Clone)");
        if (child != null)
        {
            DestroyImmediate(child.gameObject);
        }
        mode = 0;
    }

    private void endSingle()
    {
        gameObject.transform.Find("An/single").gameObject.SetActive(false);
        if (mode != 3)
        {
            gameObject.transform.Find("Main/player").gameObject.SetActive(true);
        }
        endTimeUpdate();
        mode = 0;
    }

    public void startDouble()
    {
        if (mode == 2)
        {
            TelsavanToast.MakeToast("正在双修！", gameObject);
        }
        else if (mode == 4)
        {
            TelsavanToast.MakeToast("匹配中，请稍后……", gameObject);
        }
        else
        {
            if (mode == 1)
            {
                endSingle();
            }
            else if (mode == 3)
            {
                endDouble();
            }
            // Match state is cleared before matching starts, so matching only sees an isMatched
            // set after this point; school defaults to 1.
            isMatched = false;
            matchedName = string.Empty;
            school = 1;
            showMatching();
        }
    }

    private void matching()
    {
        // Each 5 second tick either finishes a match, gives up once matchTries exceeds 6, or sends
        // another request. Seven requests go out, and the eighth tick, about 35 seconds in, falls
        // back to single mode.
        if (isMatched)
        {
            hideMatching();
            initDouble();
        }
        else if (matchTries > 6)
        {
            hideMatching();
            new UITips(gameObject).show("提示", "未匹配到双修对象，请稍后再试！");
            initSingle();
        }
        else
        {
            TelsavanSocket.SendMessageSilently(UserCommand.matching());
            matchTries += 1;
        }
    }

    private void initDouble()
    {
        initAll();
        gameObject.transform.Find("Main/player").gameObject.SetActive(false);
        gameObject.transform.Find("An/double").gameObject.SetActive(true);
        gameObject.transform.Find("Main/names/name_matched").GetComponent<UILabel>().text = matchedName;
        gameObject.transform.Find("Main/names").gameObject.SetActive(true);
        if (school != 0)
        {
            UILoader.load("Prefab/Task_0" + school, gameObject.transform.Find("An/double/matched").gameObject);
        }
        startTimeUpdate();
        mode = 2;
    }

    private void initSingle()
    {
        initAll();
        gameObject.transform.Find("Main/player").gameObject.SetActive(false);
        gameObject.transform.Find("An/single").gameObject.SetActive(true);
        startTimeUpdate();
        mode = 1;
    }

    /// <summary>
    /// Only the session totals are cleared here; current keeps gains not yet sent.
    /// </summary>
    private void initAll()
    {
        for (int i = 0; i < 4; i++)
        {
            all[i] = 0;
        }
        setGetThing(4);
    }
}
