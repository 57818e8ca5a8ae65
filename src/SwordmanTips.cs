/*
 * Shows a confirmation dialog from a prefab: both buttons are labelled and wired when it is
 * created, the Cancel button is hidden in OneButton style, and each button closes the dialog
 * before running its stored callback.
 */
using UnityEngine;

/// <summary>
/// 主题确认框：正文加"确定"（与"取消"）按钮，点击任一按钮先关闭对话框再执行对应回调。
/// </summary>
public class SwordmanTips : MonoBehaviour
{
    public enum Style
    {
        OneButton,
        TwoButton
    }

    private Callback _onCancel;
    private Callback _onConfirm;

    public static SwordmanTips ShowTips(GameObject parent, string text, Style style, Callback onConfirm)
    {
        // Passes no cancel callback.
        return ShowTips(parent, text, style, null, onConfirm);
    }

    public static SwordmanTips ShowTips(GameObject parent, string text, Style style, Callback onCancel, Callback onConfirm)
    {
        GameObject go = UILoader.load("Prefab/SwordmanTips", parent);
        go.name = "SwordmanTips";
        SwordmanTips tips = go.GetComponent<SwordmanTips>();
        tips._onCancel = onCancel;
        tips._onConfirm = onConfirm;
        go.transform.Find("Text").GetComponent<UILabel>().text = text;
        tips.SetButton("Confirm", "确定", tips.Confirm);
        tips.SetButton("Cancel", "取消", tips.Cancel);
        // In OneButton style the Cancel button is hidden but keeps its handler.
        go.transform.Find("Cancel").gameObject.SetActive(style == Style.TwoButton);
        return tips;
    }

    public static void SimpleTip(GameObject parent, string text)
    {
        // One button and no callbacks, so Confirm only closes it.
        ShowTips(parent, text, Style.OneButton, null, null);
    }

    private void SetButton(string name, string text, EventDelegate.Callback onClick)
    {
        Transform button = transform.Find(name);
        button.Find("Label").GetComponent<UILabel>().text = text;
        button.GetComponent<UIButton>().onClick.Add(new EventDelegate(onClick));
    }

    public void Confirm()
    {
        // Destroy takes effect at the end of the frame, so the callback runs with the dialog still
        // present, and a new dialog it opens gets the same name.
        Destroy(gameObject);
        if (_onConfirm != null)
        {
            _onConfirm();
        }
    }

    public void Cancel()
    {
        Destroy(gameObject);
        if (_onCancel != null)
        {
            _onCancel();
        }
    }
}
