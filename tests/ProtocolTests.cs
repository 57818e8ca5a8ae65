/*
 * Checks the network layer against a running server: SendSingleMessage boxes and their callbacks,
 * the login chain that fills uid, RC4 key and token, failure when the server stops, and that every
 * listed command builder gets an answer. The later tests need no World: they set UserInfo.token
 * and rc4 by hand, decode the frames the builders produce, round-trip RC4 with a known vector, and
 * count battles in StateFramUtils.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;
using Xunit;

/// <summary>The connection: boxes, MessageHandler and the handlers against the server stand-in;
/// the command builders' frames and RC4.</summary>
public class ProtocolTests
{
    static GameObject Root
    {
        get { return World.Find("UI Root"); }
    }

    [Fact]
    public void ABoxFinishesOnceItsReplyIsHandledAndTheLoginDecodesI002()
    {
        using (World w = new World())
        {
            w.Launch();
            // The server list starts empty, so the count of 1 recorded in the callback comes from
            // the s001 reply.
            ServerDao.initServer(new string[0]);
            int runs = 0, servers = -1;
            MessageStructure s001 = SystemCommand.GetSystemUpdateMessage();
            TelsavanSocket.SendSingleMessage(Root, s001, () => { runs++; servers = ServerDao.getServerList().Count; });
            MessageStructure s999 = SystemCommand.getDummyMessage();
            TelsavanSocket.SendMessageSilently(s999);
            // A message built later gets a larger sequence number sn.
            Assert.True(int.Parse(s999.sn) > int.Parse(s001.sn));
            w.RunUntil(() => runs > 0);
            // The extra 0.3 seconds shows the callback does not run a second time and the box has
            // been removed.
            w.Run(0.3);
            Assert.Equal(1, runs);
            Assert.Equal(1, servers);
            Assert.Null(World.Find("UI Root/SocketMessageBox"));

            // Clearing token and key first means the values checked after the server login come
            // from its reply.
            UserInfo.token = UserInfo.rc4 = null;
            UserInfo.setSSOID("core-test-device");
            TelsavanSocket.SendSingleMessage(Root, SwordmanCommand.UserLoginGroup(), () => runs++);
            w.RunUntil(() => runs == 2);
            Assert.False(UserInfo.isUidNull());
            string code = "unset";
            Exception error = null;
            // This callback form receives a code and an exception; both null mean the login
            // succeeded.
            TelsavanSocket.SendSingleMessage(Root, SwordmanCommand.UserLoginServer(), (c, e) => { code = c; error = e; runs++; });
            w.RunUntil(() => runs == 3);
            Assert.Null(error);
            Assert.Null(code);
            // The key taken from the reply is 16 characters long.
            Assert.Equal(16, UserInfo.getRc4Code().Length);
            Assert.False(string.IsNullOrEmpty(UserInfo.getToken()));

            // without the optional hide key the rest of the reply is still stored
            JsonData info = JsonMapper.ToObject("{\"slist\":\"[]\",\"t\":" + Global.getServerTimestamp() + ",\"v\":1,\"r\":1,\"acc\":\"a\",\"a2\":7,\"a456\":[1,2,3]}");
            Assert.NotEqual("error", SystemCommandHandler.runTask(1, info));
            Assert.Equal(7, ConfigDao.getIntValue("a2"));
            Assert.Equal(3, ConfigDao.getIntValue("a6"));
        }
    }

    [Fact]
    public void ALostConnectionFailsTheBoxAndTurnsTheNextRestIntoTheNetworkErrorLine()
    {
        using (World w = new World())
        {
            // EnterGame reaches GameMaster with BattleField running, whose battle log later shows
            // the network error line.
            w.EnterGame();
            w.StopServer();
            GameObject probe = NGUITools.AddChild(Root);
            probe.name = "Probe";
            bool finished = false;
            // The box is opened under Probe, so its failure dialog appears under that object,
            // where the test looks for it.
            TelsavanSocket.SendSingleMessage(probe, SwordmanCommand.GetResouceInfo(), () => finished = true);
            w.RunUntil(() => World.Find("UI Root/Probe/UITips") != null, 10);
            Assert.Equal("网络错误", World.Text("UI Root/Probe/UITips/Title"));
            // A failed box never calls its completion callback.
            Assert.False(finished);
            Assert.Equal(SocketManager.STATE.DISCONNECT, SocketManager.GetInstance().GetSocketState());

            UITextList log = World.Find("UI Root/BattleField/battlelog").GetComponent<UITextList>();
            string line = TextResource.Instance.Text("Common.NetworkError");
            // The 60-second limit gives the battle time to reach its next rest, when the error
            // line is written.
            w.RunUntil(() => log.Lines.Any(l => l.Contains(line)), 60);
        }
    }

    [Fact]
    public void EveryBuilderNoScreenSendsReachesTheServerAndIsAnswered()
    {
        using (World w = new World())
        {
            w.EnterGame();
            // the builders other tests send (mail, meridians, alchemy, PvP, jewellery, potions, receipts) are left out
            MessageStructure[] messages =
            {
                GameCommand.BeferMatch(1, "1", ""), GameCommand.AfterMatch(1, 1, 3), GameCommand.Inspire(1, 1),
                SangoExCommands.SendHpState(new[] { 100, 80 }), SangoExCommands.GetPVEBonus(), SangoExCommands.Relive(1),
                SangoExCommands.GetPlayerInfo(), SangoExCommands.CostHealPotion(), SangoExCommands.Fight(1, 1),
                SangoExCommands.GetItemRepo(), SangoExCommands.GetMegaSlot(), SangoExCommands.BuyInAp(),
                SangoExCommands.BuyElementViaCash(), SangoExCommands.BuyElementViaAP(new List<string> { "1", "2" }),
                SangoExCommands.GetSoulCardRepo(), SangoExCommands.SellMasterCardOut(1), SangoExCommands.LevelUp(1),
                SangoExCommands.Summon(1, 1), SystemCommand.getDummyMessage(),
                SwordmanCommand.BuyBossCoin(), SwordmanCommand.BuyPvpCoin(), SwordmanCommand.EnchanceGear(1, 1, 1),
                SwordmanCommand.GearUp(1, 1), SwordmanCommand.SaveSkillConfig(""), SwordmanCommand.SelloutGear(1)
            };
            List<string> answered = new List<string>();
            foreach (MessageStructure m in messages)
            {
                string command = m.command;
                TelsavanSocket.SendSingleMessage(Root, m, () => answered.Add(command));
            }
            w.RunUntil(() => answered.Count == messages.Length, 30);
            // Comparing in order checks that answers come back in the order the messages were
            // sent.
            Assert.Equal(Array.ConvertAll(messages, m => m.command), answered.ToArray());
            Assert.Null(World.Find("UI Root/UITips"));
        }
    }

    [Fact]
    public void TheBuildersFramesCarryTheTokenAndEachKindsEncoding()
    {
        // Fixed values let frames be decoded without a login; both are reset to null at the end
        // because UserInfo is static and shared with other tests.
        UserInfo.token = "tok";
        UserInfo.rc4 = "0123456789abcdef";
        MessageStructure cost = SwordmanCommand.CostSomething(2, 30);
        Assert.Equal("x999", cost.command);
        Assert.Equal("tok", cost.t);
        // This body is RC4 encoded as hex, while BeferMatch below uses the other encoding, read
        // with RC4.decode.
        JsonData body = JsonMapper.ToObject(RC4.DecodeHex(cost.m, UserInfo.rc4));
        Assert.Equal(2, (int)body["t"]);
        Assert.Equal(30, (int)body["c"]);

        Gear gear = new Gear { Guid = 77 };
        // Battle results are sent as plain comma-separated numbers, with "#" and the gear code
        // appended only when a gear is given.
        Assert.Equal("123,10,20,3,40#" + gear.ToCode(), SwordmanCommand.UploadBattleInfo(123, 10, 20, 3, 40, gear).m);
        Assert.Equal("123,10,20,3,40", SwordmanCommand.UploadBattleInfo(123, 10, 20, 3, 40, null).m);

        MessageStructure match = GameCommand.BeferMatch(2, "p", "c");
        Assert.Equal("tok", match.t);
        body = JsonMapper.ToObject(RC4.decode(match.m, UserInfo.getRc4Code()));
        Assert.Equal(2, (int)body["t"]);
        Assert.Equal("p", (string)body["p"]);

        MessageStructure dummy = SystemCommand.getDummyMessage();
        Assert.Equal("{}", dummy.m);
        Assert.False(string.IsNullOrEmpty(dummy.t));
        // The dummy frame carries an empty JSON body and a token of its own rather than
        // UserInfo.token.
        Assert.NotEqual("tok", dummy.t);

        MessageStructure receipt = PaymentCommand.SendIosIapReceipt("r", 5);
        Assert.Equal("tok", receipt.t);
        // The receipt body is plain JSON, with the tid number written as a string.
        Assert.Equal("5", (string)JsonMapper.ToObject(receipt.m)["tid"]);
        Assert.Equal("tok", SangoExCommands.GetPlayerInfo().t);
        Assert.StartsWith("u001{", UserCommand.MailInfo().toCommand());
        // Bodies carrying the current time are allowed one second of slack for a tick between
        // building and checking.
        Assert.InRange((int)JsonMapper.ToObject(UserCommand.alchemyUseCash(1).m)["now"], Global.getServerTimestamp() - 1, Global.getServerTimestamp());
        Assert.InRange((int)JsonMapper.ToObject(UserCommand.changeTreasure(new JsonData()).m)["t1"], Global.getServerTimestamp() - 1, Global.getServerTimestamp());
        UserInfo.token = UserInfo.rc4 = null;
    }

    [Fact]
    public void Rc4RoundTripsChineseTextWithTheGamesKeys()
    {
        const string text = "{\"name\":\"紫霄·云裳套装\",\"n\":1}";
        foreach (string key in new[] { UpdateHandler.GCK, "YOUR_GAME_DATA_KEY", "0123456789abcdef" })
        {
            // Each key is tried in both encodings: hex through EncodeHex and DecodeHex, and the
            // other through encode and decode.
            string hex = RC4.EncodeHex(text, key), b64 = RC4.encode(text, key);
            Assert.Matches("^[0-9A-F]+$", hex);
            Assert.Equal(text, RC4.DecodeHex(hex, key));
            // The encoded text must differ from the input, so an encoder that returns it unchanged
            // fails.
            Assert.NotEqual(text, b64);
            Assert.Equal(text, RC4.decode(b64, key));
        }
        // The published RC4 test vector: Key / Plaintext.
        Assert.Equal("BBF316E8D940AF0AD3", RC4.EncodeHex("Plaintext", "Key"));
    }

    [Fact]
    public void StateFramUtilsCountsWinsAndLosses()
    {
        StateFramUtils s = new StateFramUtils();
        Assert.Equal(0, s.GetBattleTimes());
        s.AddOneBattle(true);
        s.AddOneBattle(true);
        s.AddOneBattle(false);
        // Wins and losses both count: two wins and one loss give 3 battles.
        Assert.Equal(3, s.GetBattleTimes());
    }
}
