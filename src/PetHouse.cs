/*
 * Runs the pet screen: it shows the active pet's model, tier stars, stats and equipped gear, and
 * it lets the player switch pets, feed the "31205" jewellery to add experience, and open a gear
 * selector for either slot. Almost every change follows the same path: update
 * Swordman.Instance.Pets, send a command through TelsavanSocket, then call Load. Load calls
 * Checked to redraw the selector list, stars, price and info text, and then rebuilds the pet model
 * and gear icons. _Price is set by Checked and read by GrowUp, so it always reflects the pet that
 * was last drawn.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System;

public class PetHouse : MonoBehaviour
{
    /// <summary>
    /// Loads the prefab under the NGUI root and calls Load at once, so the panel is filled before
    /// Unity runs Start on the new object.
    /// </summary>
    public static PetHouse CallPetHosue(GameObject parent)
    {
        GameObject uiRoot = NGUITools.GetRoot(parent);
        GameObject go = UILoader.load("Prefab/PetHouse", uiRoot);
        PetHouse ph = go.GetComponent<PetHouse>();
        ph.Load();
        return ph;
    }

    bool petChanged = false;

    /// <summary>
    /// Turns the button back on one second after ChangePet disabled it, which stops the player from
    /// firing repeated pet-change messages.
    /// </summary>
    IEnumerator EnableButton(GameObject o)
    {
        yield return new WaitForSeconds(1.0f);
        o.GetComponent<UIButton>().enabled = true;
    }

    public void ChangePet(GameObject o)
    {
        o.GetComponent<UIButton>().enabled = false;
        // Started by name, so the method name EnableButton must stay as it is.
        StartCoroutine("EnableButton", o);
        string petName = o.name;
        if (petName.Equals("potion"))
        {
            GrowUp();
            return;
        }
        // Button names map to zero-based pet indices. For example, "Pet3" becomes 3 − 1 = 2, which
        // indexes petList and is what Pets.p stores.
        int petId = StringUtils.GetIntValue(petName.Replace("Pet", string.Empty)) - 1;
        // A petList entry above zero means the pet is unlocked. Otherwise a localized "not open"
        // toast is shown for that index.
        if (Swordman.Instance.Pets.petList[petId] > 0)
        {
            Swordman.Instance.Pets.p = petId;
            TelsavanSocket.SendMessageSilently(SwordmanCommand.ChangePet(petId));
            petChanged = true;
            Load();
        }
        else
        {
            TelsavanToast.MakeToast(TextResource.Instance.Text("pet.notopen." + petId), this.gameObject);
            return;
        }
    }

    private int _Price;
    /// <summary>
    /// Disables the potion button while it works. On failure it re-enables the button directly. On
    /// success Load re-enables it and recomputes _Price for the new experience.
    /// </summary>
    void GrowUp()
    {
        transform.Find("Pet/Action/potion").GetComponent<UIButton>().enabled = false;
        int val = Swordman.Instance.GetJewelleryVolume("31205");
        // _Price comes from the last Checked call. The stock is read again here, so the check uses
        // the current amount.
        if (val < _Price)
        {
            SwordmanTips.SimpleTip(gameObject, TextResource.Instance.Text("pet.grow.notenough.resource"));
            transform.Find("Pet/Action/potion").GetComponent<UIButton>().enabled = true;
        }
        else
        {
            Swordman.Instance.CostJewellery("31205", _Price);
            Swordman.Instance.Pets.AddExp();
            TelsavanSocket.SendMessageSilently(SwordmanCommand.AddPetExp(Swordman.Instance.Pets.p));
            GameObject parent = transform.Find("Pet/PetAvator").gameObject;
            UILoader.load("Fx/PetFx", parent);
            Load();
        }
    }

    /// <summary>
    /// Redraws everything for the active pet Pets.p. The selector index is one-based, so p = 2
    /// checks Pet3 and loads "Prefab/Pet03".
    /// </summary>
    void Load()
    {
        int p = Swordman.Instance.Pets.p;
        Checked(p + 1);
        Transform currentPet = gameObject.transform.Find("Pet/PetAvator/pet");
        if(null != currentPet)
        {
            // DestroyImmediate is used instead of Destroy. Destroy only removes the object at the
            // end of the frame, so the new "pet" child and later Find calls would still see the
            // old one.
            DestroyImmediate(currentPet.gameObject);
        }
        GameObject parent = transform.Find("Pet/PetAvator").gameObject;
        GameObject go = UILoader.load("Prefab/Pet0" + (p + 1), parent);
        go.name = "pet";
        transform.Find("Pet/Action/potion").GetComponent<UIButton>().enabled = true;
        Transform t1 = gameObject.transform.Find("Pet/PetAvator/pos1");
        Transform t2 = gameObject.transform.Find("Pet/PetAvator/pos2");
        // Any old gear icons named "Gear" are removed before new icons are built. Without this,
        // repeated Load calls would stack icons in each slot.
        Transform g1 = t1.Find("Gear");
        Transform g2 = t2.Find("Gear");
        if (g1 != null)
        {
            DestroyImmediate(g1.gameObject);
        }
        if (g2 != null)
        {
            DestroyImmediate(g2.gameObject);
        }
        string activedEquip1 = Swordman.Instance.Pets.GetActivedEquip(GameUtils.GearPostion.Jiezhi);
        string activedEquip2 = Swordman.Instance.Pets.GetActivedEquip(GameUtils.GearPostion.Xiangliang);
        // Each slot shows either the gear rebuilt from its stored code or, when the code is null
        // or empty, the "tip" placeholder.
        if (!string.IsNullOrEmpty(activedEquip1))
        {
            gameObject.transform.Find("Pet/PetAvator/pos1/tip").gameObject.SetActive(false);
            Gear g = Gear.RecoverFromCode(activedEquip1);
            GearIcon gi = GearIcon.MakeGearIcon(t1.gameObject, g);
            gi.name = "Gear";
        }
        else
        {
            gameObject.transform.Find("Pet/PetAvator/pos1/tip").gameObject.SetActive(true);
        }

        if (!string.IsNullOrEmpty(activedEquip2))
        {
            gameObject.transform.Find("Pet/PetAvator/pos2/tip").gameObject.SetActive(false);
            Gear g = Gear.RecoverFromCode(activedEquip2);
            GearIcon gi = GearIcon.MakeGearIcon(t2.gameObject, g);
            gi.name = "Gear";
        }
        else
        {
            gameObject.transform.Find("Pet/PetAvator/pos2/tip").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// The pet model is hidden while the selector is open. Load is passed as the close callback,
    /// and it destroys the hidden model and loads a fresh one.
    /// </summary>
    public void ShowGearSelector(GameObject o)
    {
        Transform currentPet = gameObject.transform.Find("Pet/PetAvator/pet");
        if (null != currentPet)
        {
            currentPet.gameObject.SetActive(false);
        }
        string name = o.name;
        if (name.Equals("pos1"))
        {
            GameObject go = UILoader.load("Prefab/PetGearSelector", this.gameObject);
            PetGearSelector pgs = go.GetComponent<PetGearSelector>();
            pgs.Load(GameUtils.GearPostion.Jiezhi);
            pgs.SetOnClose(new Callback(Load));
        }
        else if (name.Equals("pos2"))
        {
            GameObject go = UILoader.load("Prefab/PetGearSelector", this.gameObject);
            PetGearSelector pgs = go.GetComponent<PetGearSelector>();
            pgs.Load(GameUtils.GearPostion.Xiangliang);
            pgs.SetOnClose(new Callback(Load));
        }
    }

    /// <summary>
    /// x is one-based (1–4). The chosen entry is enlarged, shown in full colour and marked
    /// Selected. The other entries are greyed out at normal scale.
    /// </summary>
    void Checked(int x)
    {
        for (int i = 1; i < 5; i++)
        {
            GameObject parent = gameObject.transform.Find("Pet/PetSelector/PetList/Pet" + i).gameObject;
            UI2DSprite img = parent.GetComponentInChildren<UI2DSprite>();
            UISprite sp = parent.GetComponent<UISprite>();
            if (i == x)
            {
                sp.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
                img.color = Color.white;
                parent.transform.Find("Selected").gameObject.SetActive(true);
                int exp = Swordman.Instance.Pets.petExp[x - 1];
                // Every 10 experience points make one tier, and the remainder shows as stars. For
                // example, exp 25 gives tier 3, 5 stars and a price of 3 × 5 = 15 items.
                int petClass = exp / 10 + 1;
                UIGrid grid = gameObject.transform.Find("Pet/Stars/Grid").GetComponent<UIGrid>();
                // Above 38 experience the feed action is hidden, so no further potion can be used
                // for this pet.
                if (exp > 38)
                {
                   gameObject.transform.Find("Pet/Action").gameObject.SetActive(false);
                }
                else
                {
                    gameObject.transform.Find("Pet/Action").gameObject.SetActive(true);
                }
                List<Transform> childs = grid.GetChildList();
                for (int j = 0; j < childs.Count; j++)
                {
                    DestroyImmediate(childs[j].gameObject);
                }
                int cnt = Swordman.Instance.GetJewelleryVolume("31205");
                _Price = petClass * 5;
                gameObject.transform.Find("Pet/Action/potion/icon/Label").GetComponent<UILabel>().text = _Price + "/" + cnt;

                // The price label turns red when the stock is below the price, which is the same
                // condition that makes GrowUp refuse.
                if (cnt < _Price)
                {
                    gameObject.transform.Find("Pet/Action/potion/icon/Label").GetComponent<UILabel>().color = Color.red;
                }
                else
                {
                    gameObject.transform.Find("Pet/Action/potion/icon/Label").GetComponent<UILabel>().color = Color.white;
                }


                for (int j = 0; j < exp % 10; j++)
                {
                    GameObject go = UILoader.load("Prefab/Star", grid.gameObject);
                    grid.AddChild(go.transform);
                }
                grid.Reposition();
                ShowInfo(x - 1, exp / 10 + 1);
                gameObject.transform.Find("Pet/Stars/Name").GetComponent<UILabel>().text = TextResource.Instance.Text("pet.class.name." + petClass) + " " + TextResource.Instance.Text("pet.name." + (x - 1)) + "(Lv. " + Swordman.Instance.GetLevel() + ")";
            }
            else
            {
                parent.transform.Find("Selected").gameObject.SetActive(false);
                sp.transform.localScale = Vector3.one;
                img.color = Color.gray;
            }
        }
    }

    /// <summary>
    /// Builds five stat lines from the pet character using NGUI colour tags. It then adds an effect
    /// text looked up by pet index and tier.
    /// </summary>
    void ShowInfo(int petID, int petClass)
    {
        Character cc = Swordman.Instance.GetPetCharacter();
        StringBuilder sbd = new StringBuilder();
        sbd.Append("[900000]力道:[-] ").Append(" [004c1b]").Append(cc.Atk).Append("[-]\n");
        sbd.Append("[900000]护甲:[-] ").Append(" [004c1b]").Append(cc.Def).Append("[-]\n");
        sbd.Append("[900000]筋骨:[-] ").Append(" [004c1b]").Append(cc.Stamina).Append("[-]\n");
        sbd.Append("[900000]身法:[-] ").Append(" [004c1b]").Append(cc.Speed).Append("[-]\n");
        sbd.Append("[900000]武学:[-] ").Append(" [004c1b]").Append(cc.Skill).Append("[-]\n");
        sbd.Append("\n[723906]").Append(TextResource.Instance.Text("pet.effect." + petID + "." + petClass));
        gameObject.transform.Find("Pet/Info/Detail").GetComponent<UILabel>().text = sbd.ToString();
    }

    void ShowGrowProcess()
    { }

	// Use this for initialization
	void Start () {
        transform.Find("Pet/PetSelector/PetList/Pet1/Head").GetComponent<UI2DSprite>().nextSprite = SpriteUtil.GetSprite("avator/10");
        transform.Find("Pet/PetSelector/PetList/Pet2/Head").GetComponent<UI2DSprite>().nextSprite = SpriteUtil.GetSprite("avator/11");
        transform.Find("Pet/PetSelector/PetList/Pet3/Head").GetComponent<UI2DSprite>().nextSprite = SpriteUtil.GetSprite("avator/12");
        transform.Find("Pet/PetSelector/PetList/Pet4/Head").GetComponent<UI2DSprite>().nextSprite = SpriteUtil.GetSprite("avator/13");
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Plays the opening scale tween backwards and destroys the panel through Exit only once the
    /// tween has finished.
    /// </summary>
    public void Close()
    {
        TweenScale tp = gameObject.transform.Find("Pet").GetComponent<TweenScale>();
        tp.SetOnFinished(new EventDelegate.Callback(Exit));
        tp.PlayReverse();
        if (petChanged)
        {
            
        }
    }

    void Exit()
    {
        Destroy(gameObject);
    }
}
