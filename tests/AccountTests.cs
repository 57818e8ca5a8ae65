using System.Linq;
using Xunit;

/// <summary>
/// Mail, meridians, alchemy and payment (issue 8): the first commit has no screen for them, so the
/// jobs are driven as the host's `call` does (UserCommand builders sent to the server stand-in) and
/// read back from the store and Swordman.
/// </summary>
public class AccountTests
{
    [Fact]
    public void MailIsStoredOnceAndItsGiftFillsTheBagAndJewelleryOnlyOnce()
    {
        using (World w = new World())
        {
            w.EnterGame();
            w.Ask(UserCommand.MailInfo());
            w.Ask(UserCommand.MailInfo()); // the stand-in hands each mail out once: an empty list adds nothing
            Assert.Equal(1, MailDao.getMailCount());
            Mail mail = MailDao.getList().Values.Single();
            Assert.Equal("初入江湖", MailDao.getInfo(mail.id).title);
            Assert.Equal(mail.gift, MailDao.getAllGift().Single());

            int gears = Swordman.Instance.Gears.Count;
            w.Ask(UserCommand.ReciveMail(mail.gift, null));
            Assert.Equal(gears + 1, Swordman.Instance.Gears.Count);
            Assert.Equal(GameUtils.GearPostion.Kuzi, Swordman.Instance.Gears.Last().Postion);
            Assert.Equal(3, Swordman.Instance.GetJewelleryVolume("30000")); // two from the start, one from the mail
            MailDao.setStatus(mail.id, 2);
            Assert.Equal(2, MailDao.getInfo(mail.id).status);
            Assert.Empty(MailDao.getAllGift());

            w.Ask(UserCommand.ReciveMail(mail.gift, null)); // refused (ret 1): nothing more
            Assert.Equal(gears + 1, Swordman.Instance.Gears.Count);
            Assert.Equal(3, Swordman.Instance.GetJewelleryVolume("30000"));
        }
    }

    [Fact]
    public void MeridianUpgradesReachTheNextFightsCharacterAndARefusalChangesNothing()
    {
        using (World w = new World())
        {
            w.EnterGame();
            Swordman.Instance.Jinmai = null;
            w.Ask(UserCommand.MeridiansInfo(3));
            Assert.Equal(new int[9], Swordman.Instance.Jinmai);
            Character before = Swordman.Instance.GetCharacter();

            w.Ask(UserCommand.AcupointUpgrade(1)); // 阴维脉 1: 200 coin, 20 power
            Assert.Equal(0, (int)MeridiansUpgrade.result["ret"]);
            Assert.Equal(MeridiansUpgrade.result["c"].ToString(), Swordman.Instance.Coin);
            Assert.Equal(MeridiansUpgrade.result["q"].ToString(), Swordman.Instance.Power);
            w.Ask(UserCommand.alchemy(3));
            w.Ask(UserCommand.alchemy(3)); // two meridian points brewed
            w.Ask(UserCommand.MeridiansInfo(5)); // circulation 1: 1000 coin, 100 power, one point
            Assert.Equal(MeridiansUpgrade.result["c"].ToString(), Swordman.Instance.Coin);
            Assert.Equal("1", Swordman.Instance.Meridians);
            w.Ask(UserCommand.MeridiansInfo(3));
            Assert.Equal(new[] { 1, 0, 0, 0, 0, 0, 0, 0, 1 }, Swordman.Instance.Jinmai);

            // Meridian 101 gives strength 10, circulation 1000 strength/speed/def 30 and hp 150.
            Character after = Swordman.Instance.GetCharacter();
            Assert.Equal(int.Parse(before.Atk) + 40, int.Parse(after.Atk));
            Assert.Equal(int.Parse(before.Speed) + 30, int.Parse(after.Speed));
            Assert.Equal(int.Parse(before.Def) + 30, int.Parse(after.Def));
            Assert.True(int.Parse(after.Maxhp) > int.Parse(before.Maxhp));

            Swordman.Instance.Coin = "7"; // circulation 2 is refused: too poor
            w.Ask(UserCommand.MeridiansInfo(5));
            Assert.Equal(1, (int)MeridiansUpgrade.result["ret"]);
            Assert.Equal("7", Swordman.Instance.Coin);
            Assert.Equal("1", Swordman.Instance.Meridians);
        }
    }

    [Fact]
    public void AlchemyRepliesAreKeptAndTheLevelFollowsTheExperience()
    {
        using (World w = new World())
        {
            w.EnterGame();
            w.Ask(UserCommand.alchemy(1));
            Assert.Equal("31108", Alchemy.result.GetStringValue("i"));
            w.Ask(UserCommand.alchemyStatus(0));
            Assert.Equal(2, Alchemy.result.GetIntValue("f"));
            w.Ask(UserCommand.alchemyUseCash(1));
            Assert.Equal(3, Alchemy.result.GetIntValue("f"));
        }
    }

    [Fact]
    public void AlchemyLevelTableAtItsEdges()
    {
        Swordman.Reset();
        Assert.Equal("0", Swordman.Instance.AlchemyLv); // no experience loaded yet
        Swordman.Instance.AlchemyExp = Alchemy.getNextLvExp(9).ToString(); // what Shop's skill 65 gives
        Assert.Equal("10", Swordman.Instance.AlchemyLv);
        Assert.Equal(0, Alchemy.getLv(null));
        Assert.Equal(0, Alchemy.getLv(""));
        Assert.Equal(0, Alchemy.getLv("99"));
        Assert.Equal(1, Alchemy.getLv("100"));
        // Shop's skills 65 and 66 (and the server stand-in) rely on levels 10 and 20 starting here.
        Assert.Equal(5500, Alchemy.getNextLvExp(9));
        Assert.Equal(21000, Alchemy.getNextLvExp(19));
        for (int lv = 0; lv < 30; lv++)
        {
            int exp = Alchemy.getNextLvExp(lv);
            Assert.Equal(lv, Alchemy.getLv((exp - 1).ToString()));
            Assert.Equal(lv + 1, Alchemy.getLv(exp.ToString()));
        }
        Assert.Equal(30, Alchemy.getLv("99999999"));
        Assert.Equal(Alchemy.getNextLvExp(29), Alchemy.getNextLvExp(30));
    }

    [Fact]
    public void PaymentListsProductsAnswersUnpaidAndResendsStoredReceipts()
    {
        using (World w = new World())
        {
            w.EnterGame(() => LJSDK.Instance.Login("player1")); // channel login: pay only reaches the SDK after it

            PaymentDao.addTradeInfo("receipt-1");
            Assert.Single(PaymentDao.getAllTradeRecords());
            Payment.MakePayment(World.Find("UI Root/BattleField"));
            const string grid = "UI Root/Payment/Panel/Products/Grid/";
            Assert.Equal(6, World.Find(grid.TrimEnd('/')).GetComponent<UIGrid>().GetChildList().Count);
            Assert.Equal("60宝玉", World.Text(grid + "1/title"));
            Assert.Equal("￥648", World.Text(grid + "6/price"));
            w.RunUntil(() => PaymentDao.getAllTradeRecords().Count == 0, 10); // u031 confirmed

            World.Tap(grid + "1");
            Assert.NotNull(World.Find("UI Root/waitting_plane"));
            w.RunUntil(() => World.Find("UI Root/UITips") != null, 10);
            Assert.Equal("支付失败，请重新购买！", World.Text("UI Root/UITips/Content"));
            Assert.Null(World.Find("UI Root/waitting_plane"));
        }
    }
}
