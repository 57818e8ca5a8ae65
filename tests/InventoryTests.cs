/*
 * Drives the pet house, the pet gear selector, the jewellery and potion boxes and the gear
 * repository through their handlers and taps, each test starting from World.AtPanels. Drops reach
 * the bag from the server through Loot. Reload fetches the bag and item counts again, so checks
 * made after a tap read what the server stored rather than the client's own change. Child and
 * Label resolve paths relative to an opened panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The pet house, the jewellery and potion boxes and the gear repository as GameMaster opens them,
/// driven through their buttons.
/// </summary>
public class InventoryTests
{
    /// <summary>Fights won with these drops, reported as BattleField reports them (w003); the
    /// server gives each drop its guid.</summary>
    static List<Gear> Loot(World w, params int[] ids)
    {
        // The returned list is the live Gears list, so callers indexing it see the drops that have
        // arrived by the time the wait ends.
        List<Gear> bag = Swordman.Instance.Gears;
        // The target adds one per drop to gears plus all item stacks, because a drop may arrive
        // either as a gear or as a stackable item; two drops into an empty bag holding 12 items
        // end the wait at 14.
        int count = bag.Count + Swordman.Instance.Items.Values.Sum() + ids.Length;
        foreach (int id in ids)
            TelsavanSocket.SendMessageSilently(SwordmanCommand.UploadBattleInfo(1, 0, 0, 1, 0, GearDao.GetGearTemplateByID(id).ToGear()));
        w.RunUntil(() => bag.Count + Swordman.Instance.Items.Values.Sum() == count, 10);
        return bag;
    }

    /// <summary>The bag and the boxes as the server keeps them (w011, as at login).</summary>
    static void Reload(World w)
    {
        Swordman.Instance.Gears.Clear();
        // Emptying both first makes the wait below meaningful, since Items becomes non-empty only
        // once the server's reply has been applied.
        Swordman.Instance.Items = new Dictionary<string, int>();
        TelsavanSocket.SendMessageSilently(SwordmanCommand.GetGearsInfo());
        // The wait relies on the reply carrying at least one item stack.
        w.RunUntil(() => Swordman.Instance.Items.Count > 0, 10);
    }

    static GameObject Child(Component panel, string path)
    {
        return panel.transform.Find(path).gameObject;
    }

    static string Label(Component panel, string path)
    {
        return panel.transform.Find(path).GetComponent<UILabel>().text;
    }

    [Fact]
    public void PetHouseChangesToAnOpenPetOnlyAndGrowsItWhilePotionsLast()
    {
        using (World w = World.AtPanels())
        {
            Pets pets = Swordman.Instance.Pets;
            // Pets 1 and 4 are open and 2 and 3 closed; the house opens with Pet1, index 0,
            // selected.
            pets.petList = new[] { 1, 0, 0, 1 };
            PetHouse house = w.Open<PetHouse>("PetHouse", "UI Root/PetHouse(Clone)");
            Assert.True(Child(house, "Pet/PetSelector/PetList/Pet1/Selected").activeSelf);
            Assert.Equal("5/10", Label(house, "Pet/Action/potion/icon/Label"));

            house.ChangePet(Child(house, "Pet/PetSelector/PetList/Pet4"));
            // The index is zero-based, so choosing Pet4 sets p to 3.
            Assert.Equal(3, pets.p);
            Assert.True(Child(house, "Pet/PetSelector/PetList/Pet4/Selected").activeSelf);
            Assert.False(Child(house, "Pet/PetSelector/PetList/Pet1/Selected").activeSelf);
            Assert.Contains(TextResource.Instance.Text("pet.name.3"), Label(house, "Pet/Stars/Name"));

            house.ChangePet(Child(house, "Pet/PetSelector/PetList/Pet2"));
            // Tapping the closed Pet2 leaves the selection at 3 and only shows a toast.
            Assert.Equal(3, pets.p);
            Assert.Equal(TextResource.Instance.Text("pet.notopen.1"), World.Toast());

            // 5 potions a step at class 1: two steps from 10 potions, then the tip
            GameObject potion = Child(house, "Pet/Action/potion");
            house.ChangePet(potion);
            house.ChangePet(potion);
            // Two growth steps give the selected pet an experience of 2 and two entries in the
            // star grid.
            Assert.Equal(2, pets.petExp[3]);
            Assert.Equal(0, Swordman.Instance.GetJewelleryVolume("31205"));
            Assert.Equal(2, house.transform.Find("Pet/Stars/Grid").GetComponent<UIGrid>().GetChildList().Count);
            // The label reads cost over stock, so "5/10" has become "5/0".
            Assert.Equal("5/0", Label(house, "Pet/Action/potion/icon/Label"));
            house.ChangePet(potion);
            // A third step without potions leaves the experience unchanged and shows the tip in
            // SwordmanTips instead.
            Assert.Equal(2, pets.petExp[3]);
            Assert.Equal(TextResource.Instance.Text("pet.grow.notenough.resource"), Label(house, "SwordmanTips/Text"));

            // from level 30 on a pet keeps the top tier's share: 30% of its stamina
            Character hero = Character.InitEnemy(1, 1, "hero", 1, 0, 0, 100, 100, 100, 100, 10);
            hero.AttachPet(Character.InitEnemy(1, 1, "pet", 1, 0, 0, 100, 1000, 1000, 1000, 10), 1, 45);
            // The hero's own 100 plus 30% of the level-45 pet's 1000 gives "400".
            Assert.Equal("400", hero.Stamina);
        }
    }

    [Fact]
    public void PetGearSelectorPutsTheChosenRingOnThePetAndTheOldOneBackInTheBag()
    {
        using (World w = World.AtPanels())
        {
            List<Gear> bag = Loot(w, 13090, 13091);
            Gear first = bag[0], second = bag[1];
            // Opening pet 0 gives the house a pet whose equipment slots can be filled.
            Swordman.Instance.Pets.petList[0] = 1;
            PetHouse house = w.Open<PetHouse>("PetHouse", "UI Root/PetHouse(Clone)");

            // no necklace in the bag: the selector says so
            house.ShowGearSelector(Child(house, "Pet/PetAvator/pos2"));
            PetGearSelector selector = house.GetComponentInChildren<PetGearSelector>();
            Assert.Equal("没有可装备的配饰", Label(selector, "Empty"));
            Assert.True(Child(selector, "Empty").activeSelf);
            World.Tap("UI Root/PetHouse(Clone)/PetGearSelector(Clone)/Close");
            w.Tick();

            foreach (Gear ring in new[] { first, second })
            {
                // the rings in the bag: both, then the one not on the pet
                house.ShowGearSelector(Child(house, "Pet/PetAvator/pos1"));
                selector = house.GetComponentInChildren<PetGearSelector>();
                Assert.Equal(ring == first ? 2 : 1, selector.transform.Find("Gears/Grid").GetComponent<UIGrid>().GetChildList().Count);
                // Each gear icon in the grid is named by its Guid, which is how the tap picks this
                // ring.
                World.Tap("UI Root/PetHouse(Clone)/PetGearSelector(Clone)/Gears/Grid/" + ring.Guid);
                w.Tick();
                Assert.Null(World.Find("UI Root/PetHouse(Clone)/PetGearSelector(Clone)"));
                // petEquips holds the gear's code string, the form ToCode writes and
                // RecoverFromCode reads back.
                Assert.Equal(ring.ToCode(), Swordman.Instance.Pets.petEquips[0]);
                Assert.NotNull(World.Find("UI Root/PetHouse(Clone)/Pet/PetAvator/pos1/Gear"));
            }
            // After the swap the first ring is back in the bag and the second, now on the pet, has
            // left it.
            Assert.Equal(new[] { first.Guid }, bag.ConvertAll(g => g.Guid).ToArray());

            // the server keeps the same (w024): the pets as loaded at login
            Swordman.Instance.Pets.petEquips = new string[8];
            TelsavanSocket.SendMessageSilently(SwordmanCommand.GetPlayerInfo());
            w.RunUntil(() => Swordman.Instance.Pets.petEquips[0] != null, 10);
            Assert.Equal(second.Guid, Gear.RecoverFromCode(Swordman.Instance.Pets.petEquips[0]).Guid);

            // the hero's own empty ring slot takes the ring and gives nothing back to the bag
            Assert.Equal(string.Empty, Swordman.Instance.GetEquip(first.Postion));
            Swordman.Instance.GearUp(first);
            Assert.Equal(first.ToCode(), Swordman.Instance.GetEquip(first.Postion));
            // The GearID 0 check also catches an empty gear being put into the bag in place of the
            // unused slot.
            Assert.DoesNotContain(Swordman.Instance.Gears, g => g.Guid == first.Guid || g.GearID == 0);
        }
    }

    /// <summary>
    /// Gem and potion boxes open at the same path, so both share these constants; icons in the grid
    /// are named "&lt;id&gt;_Jewellery".
    /// </summary>
    const string Box = "UI Root/Jewellerybox(Clone)", Grid = Box + "/Repo/Gears/View/Grid/";

    [Fact]
    public void BoxesListGemsOrPotionsAndTheTappedIdCombinesSetsAndDrinks()
    {
        using (World w = World.AtPanels())
        {
            JewelleryBox gems = w.Open<JewelleryBox>("JewelleryBox", Box);
            Assert.Equal("x2", Label(gems, "Repo/Gears/View/Grid/30000_Jewellery/Count"));
            Assert.Null(World.Find(Grid + "31205_Jewellery"));
            Assert.False(Child(gems, "Empty").activeSelf);
            // DestroyImmediate removes the gem box at once, so the potion box can be opened at the
            // same path.
            UnityEngine.Object.DestroyImmediate(gems.gameObject);
            JewelleryBox potions = w.Open<JewelleryBox>("PotionBox", Box);
            Assert.Equal("仙草囊", Label(potions, "Repo/bg/Label"));
            Assert.Equal("x10", Label(potions, "Repo/Gears/View/Grid/31205_Jewellery/Count"));
            Assert.Null(World.Find(Grid + "30000_Jewellery"));

            // the id of a tapped icon goes to the box's caller, which sends the command
            Func<int, MessageStructure> command = null;
            // The lambda reads command when a tap happens, so assigning command later changes
            // which request each tap sends through this one callback.
            Callback<int> send = id => TelsavanSocket.SendMessageSilently(command(id));
            potions.SetCallBack(send);
            potions.ReLoadJewelleryBox();
            command = id => SwordmanCommand.DrinkPotion(id);
            World.Tap(Grid + "31108_Jewellery/Bg");
            UnityEngine.Object.DestroyImmediate(potions.gameObject);
            Reload(w);
            // Drinking one potion of id 31108 leaves 9 in the server's count, read after Reload.
            Assert.Equal(9, Swordman.Instance.GetJewelleryVolume("31108"));

            // The gem view is built directly under UI Root and uses the same paths as the box
            // opened before.
            gems = JewelleryBox.CallEmptyJewelleryBox(World.Find("UI Root"));
            gems.SetCallBack(send);
            gems.LoadJewelleryBox(true);
            command = id => SwordmanCommand.JewelleryCombine(id, 1);
            string gem = Grid + "30000_Jewellery/Bg";
            World.Tap(gem);
            Reload(w);
            Assert.Equal(2, Swordman.Instance.GetJewelleryVolume("30000")); // three make one

            // Only the ring enters the Gears list, the gem being counted in Items, so index 0 is
            // the ring when the bag holds no other gear.
            Gear ring = Loot(w, 30000, 13090)[0];
            World.Tap(gem);
            Reload(w);
            // With one more gem, three 30000s combine into one 30020, leaving none.
            Assert.Equal(0, Swordman.Instance.GetJewelleryVolume("30000"));
            Assert.Equal(1, Swordman.Instance.GetJewelleryVolume("30020"));
            gems.ReLoadJewelleryBox();
            Assert.Equal("x1", Label(gems, "Repo/Gears/View/Grid/30020_Jewellery/Count"));
            Assert.Null(World.Find(Grid + "30000_Jewellery"));

            // The gem id, the ring's Guid and 0 are sent; afterwards the ring's Jewellery field
            // holds the gem id.
            command = id => SwordmanCommand.AttachJewellery(id, ring.Guid, 0);
            World.Tap(Grid + "30020_Jewellery/Bg");
            Reload(w);
            Assert.Equal(0, Swordman.Instance.GetJewelleryVolume("30020"));
            Assert.Equal(30020, Swordman.Instance.Gears.Find(g => g.Guid == ring.Guid).Jewellery);
        }
    }

    [Fact]
    public void GearRepoSellsTheMarkedClassesAndBuysSpaceUntilCashRunsShortThenOffersPayment()
    {
        using (World w = World.AtPanels())
        {
            List<Gear> bag = Loot(w, 10020, 10021, 10022); // classes Bai, Lv, Lan
            // value is the sale price of the two drops whose classes are about to be marked for
            // sale.
            int value = bag[0].Value() + bag[1].Value();
            GearRepo repo = w.Open<GearRepo>("GearRepo", "UI Root/GearRepo(Clone)");
            Assert.Equal(3, repo.transform.Find("Repo/Gears/View/Grid").GetComponent<UIGrid>().GetChildList().Count);
            // Cout shows the bag count over the capacity, 3 of 50 before selling.
            Assert.Equal("3/50", Label(repo, "Repo/ActionBar/Size/Cout"));

            repo.Action(Child(repo, "Repo/ActionBar/BatchSell"));
            Assert.True(Child(repo, "BatchSell/BattleConfig").activeSelf);
            Func<int, string> mark = n => repo.transform.Find("BatchSell/BattleConfig/Config/AutoSale_" + n + "/Sprite").GetComponent<UISprite>().spriteName;
            // AutoSale_2 is tapped twice, which toggles it back off, so only classes 0 and 1 end
            // up checked.
            foreach (int n in new[] { 2, 2, 0, 1 }) repo.Action(Child(repo, "BatchSell/BattleConfig/Config/AutoSale_" + n));
            Assert.Equal(new[] { "checked", "checked", "unchecked" }, new[] { mark(0), mark(1), mark(2) });
            repo.Action(Child(repo, "BatchSell/BattleConfig/SellAll"));
            Assert.Equal(new[] { 10022 }, Swordman.Instance.Gears.ConvertAll(g => g.GearID).ToArray());
            // Coin starts at 2000 here, so the sale must add exactly value.
            Assert.Equal((2000 + value).ToString(), Swordman.Instance.Coin);
            Assert.Equal("1/50", Label(repo, "Repo/ActionBar/Size/Cout"));
            Assert.Equal("出售成功，获得" + value + "铜币。", World.Toast());
            Assert.False(Child(repo, "BatchSell/BattleConfig").activeSelf);

            // 50 cash for 5 places, asked first; from 200 cash four times
            for (int i = 1; i <= 4; i++)
            {
                repo.Action(Child(repo, "Repo/ActionBar/Size"));
                Assert.Equal(TextResource.Instance.Text("repo.buyRepo"), Label(repo, "SwordmanTips/Text"));
                World.Tap("UI Root/GearRepo(Clone)/SwordmanTips/Confirm");
                // Waiting for "1/55", "1/60" and so on makes each purchase reach the server before
                // the next tap.
                w.RunUntil(() => Label(repo, "Repo/ActionBar/Size/Cout") == "1/" + (50 + 5 * i), 10);
                w.Tick();
            }
            // Four purchases of 50 spend all 200 cash.
            Assert.Equal("0", Swordman.Instance.Cash);
            Assert.Equal((2000 + value).ToString(), Swordman.Instance.Coin); // the server sold the same
            repo.Action(Child(repo, "Repo/ActionBar/Size"));
            Assert.Equal("购买5仓库位置需要50宝玉，宝玉不足，是否前往充值？", Label(repo, "SwordmanTips/Text"));
            World.Tap("UI Root/GearRepo(Clone)/SwordmanTips/Confirm");
            Assert.NotNull(World.Find("UI Root/Payment"));
            // Capacity rose from 50 by four times 5 to 70, and the refused fifth purchase left it
            // there.
            Assert.Equal("70", Swordman.Instance.MaxGearCount);
        }
    }
}
