/*
 * Builds an item icon from the JewelleryIcon prefab and keeps its item ID; taps on the
 * background's UIButton call OnClick, which passes the ID to the callback given to SetOnClick.
 */
using UnityEngine;

/// <summary>
/// 宝石/仙草图标（Prefab/JewelleryIcon）：背景"Bg"、图标、名称与数量；点击时把物品ID交给回调。
/// </summary>
public class JewelleryIcon : MonoBehaviour
{
    private int _id;
    private Callback<int> _onClick;

    public static JewelleryIcon MakeJewelleryIcon(GameObject parent, Gear gear, int depth, int count)
    {
        GameObject go = UILoader.load("Prefab/JewelleryIcon", parent);
        JewelleryIcon icon = go.GetComponent<JewelleryIcon>();
        icon._id = gear.GearID;
        Transform t = go.transform;
        // Depths stack background, icon and labels at depth, depth+1 and depth+2.
        t.Find("Bg").GetComponent<UISprite>().depth = depth;
        UI2DSprite sprite = t.Find("Icon").GetComponent<UI2DSprite>();
        sprite.depth = depth + 1;
        sprite.sprite2D = SpriteUtil.GetSprite("Item/" + gear.Icon);
        UILabel name = t.Find("Name").GetComponent<UILabel>();
        name.depth = depth + 2;
        name.text = GameUtils.getInstance().ColouredName(gear);
        UILabel countLabel = t.Find("Count").GetComponent<UILabel>();
        countLabel.depth = depth + 2;
        // A count of 3 shows x3.
        countLabel.text = "x" + count;
        // The button sits on the Bg child, so taps must target that child, not the icon root.
        t.Find("Bg").GetComponent<UIButton>().onClick.Add(new EventDelegate(icon.OnClick));
        return icon;
    }

    public void SetOnClick(Callback<int> onClick)
    {
        _onClick = onClick;
    }

    public void OnClick()
    {
        // Taps before SetOnClick is called do nothing.
        if (_onClick != null)
        {
            _onClick(_id);
        }
    }
}
