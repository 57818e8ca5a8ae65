/*
 * Lists the bag gear for one position as full gear icons; tapping one equips it on the current pet
 * through Pets.GearUp, reports the change to the server without waiting for a reply and closes the
 * selector, after which the close callback runs.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 神兽饰品选择框（Prefab/PetGearSelector）：列出背包中该部位的装备，点击一件即给当前神兽装上并通知服务器。
/// </summary>
public class PetGearSelector : MonoBehaviour
{
    private Callback _onClose;

    public void SetOnClose(Callback onClose)
    {
        _onClose = onClose;
    }

    /// <summary>
    /// Icons are named by Guid, e.g. "Gears/Grid/12", and tapped through their UIButton.
    /// </summary>
    public void Load(GameUtils.GearPostion postion)
    {
        List<Gear> gears = Swordman.Instance.GearFilter(postion);
        UIGrid grid = transform.Find("Gears/Grid").GetComponent<UIGrid>();
        foreach (Gear g in gears)
        {
            // Depth 10 puts borders at 10, item sprites at 11 and labels at 12.
            GearIcon icon = GearIcon.MakeFullGearIcon(grid.gameObject, g, 10);
            icon.name = g.Guid.ToString();
            icon.GetComponent<UIButton>().onClick.Add(new EventDelegate(delegate { Choose(g); }));
            grid.AddChild(icon.transform);
        }
        grid.Reposition();
        // The empty notice is shown only when no gear matches.
        transform.Find("Empty").GetComponent<UILabel>().text = "没有可装备的" + Gear.GetPostionScreemName(postion);
        transform.Find("Empty").gameObject.SetActive(gears.Count == 0);
        transform.Find("Close").GetComponent<UIButton>().onClick.Add(new EventDelegate(Close));
    }

    private void Choose(Gear g)
    {
        // The guid returned by GearUp is sent with the gear's position and Pets.p.
        int guid = Swordman.Instance.Pets.GearUp(g);
        TelsavanSocket.SendMessageSilently(SwordmanCommand.PetGearUp(guid, (int)g.Postion, Swordman.Instance.Pets.p));
        Close();
    }

    public void Close()
    {
        // Destroy takes effect at the end of the frame, so the callback still runs with the
        // selector in place.
        Destroy(gameObject);
        if (_onClose != null)
        {
            _onClose();
        }
    }
}
