// Stand-in for the NGUI widget kit: widgets only hold their state (text, value, sprite, depth,
// lines); nothing is drawn. The host's `tree` command shows that state.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;
    public int depth;
    // Blank widgets are as tall as the game's log panel (BattleField keeps height / 29 log lines).
    public int height = 600;
}

public class UILabel : UIWidget
{
    public string text = string.Empty;
    public int fontSize = 20;
}

public class UISprite : UIWidget
{
    public string spriteName = string.Empty;
}

public class UI2DSprite : UIWidget
{
    private Sprite _sprite;
    public Sprite nextSprite;

    public Sprite sprite2D
    {
        get { return nextSprite ?? _sprite; }
        set { _sprite = value; nextSprite = null; }
    }
}

public class UIProgressBar : MonoBehaviour
{
    private float _value;

    public float value
    {
        get { return _value; }
        set { _value = Mathf.Clamp01(value); }
    }
}

public class UISlider : UIProgressBar { }

public class UIInput : MonoBehaviour
{
    public string value = string.Empty;
    /// <summary>
    /// RemoveFocus does nothing in this stub, whereas NGUI's deselects the input.
    /// </summary>
    public void RemoveFocus() { }
}

public class UIPanel : MonoBehaviour
{
    public int depth;
}

public class UITextList : MonoBehaviour
{
    public int paragraphHistory = 100;
    internal readonly List<string> lines = new List<string>();

    public IList<string> Lines { get { return lines.AsReadOnly(); } }

    public void Add(string text)
    {
        lines.Add(text);
        while (lines.Count > Mathf.Clamp(paragraphHistory, 0, int.MaxValue)) lines.RemoveAt(0);
    }
}

// Lays its active children out in a column, in their order.
public class UIGrid : MonoBehaviour
{
    /// <summary>
    /// NGUI's grid defaults to a horizontal layout of 200-unit cells. This one always stacks active
    /// children downward, e.g. the third child at y = -200.
    /// </summary>
    public float cellHeight = 100f;

    public bool repositionNow { set { if (value) Reposition(); } }

    public void AddChild(Transform trans)
    {
        trans.parent = transform;
        Reposition();
    }

    public List<Transform> GetChildList()
    {
        List<Transform> list = new List<Transform>();
        foreach (Transform child in transform)
            if (child.gameObject.activeSelf) list.Add(child);
        return list;
    }

    public void Reposition()
    {
        List<Transform> list = GetChildList();
        for (int i = 0; i < list.Count; i++) list[i].localPosition = new Vector3(0, -i * cellHeight, 0);
    }
}

public class UIScrollView : MonoBehaviour { }

public class UIDragScrollView : MonoBehaviour
{
    public UIScrollView scrollView;
}

public class UIPlayAnimation : MonoBehaviour { }

public class UIButton : MonoBehaviour
{
    public List<EventDelegate> onClick = new List<EventDelegate>();
    public string normalSprite { get; set; }
    public string hoverSprite;
    public Sprite normalSprite2D { get; set; }
    public Sprite hoverSprite2D;
    public Sprite pressedSprite2D;
    public Sprite disabledSprite2D;
    public bool isEnabled { get; set; } = true;

    // A tap on the button.
    public void OnClick()
    {
        if (isEnabled) EventDelegate.Execute(onClick);
    }
}

public class EventDelegate
{
    public delegate void Callback();

    private readonly Callback _callback;

    public EventDelegate(Callback call) { _callback = call; }

    public void Execute()
    {
        if (_callback != null) _callback();
    }

    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        foreach (EventDelegate d in list.ToArray()) d.Execute();
    }
}

public static class NGUITools
{
    public static GameObject GetRoot(GameObject go)
    {
        Transform t = go.transform;
        while (t.parent != null) t = t.parent;
        return t.gameObject;
    }

    /// <summary>
    /// NGUI's AddChild also resets the child's local position, rotation and scale and gives it the
    /// parent's layer; this one only sets the parent.
    /// </summary>
    public static GameObject AddChild(GameObject parent)
    {
        GameObject go = new GameObject("GameObject");
        go.transform.parent = parent.transform;
        return go;
    }
}
