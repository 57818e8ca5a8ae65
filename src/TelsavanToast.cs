using UnityEngine;

/// <summary>
/// 浮动提示：在parent所在的UI Root下显示一行文字，约2秒后自动消失。
/// </summary>
public class TelsavanToast : MonoBehaviour
{
    private const float DURATION = 2.0f;

    public static void MakeToast(string text, GameObject parent)
    {
        // On the UI root, so that a toast outlives the panel that made it.
        GameObject go = UILoader.load("Prefab/TelsavanToast", NGUITools.GetRoot(parent));
        go.name = "TelsavanToast";
        go.GetComponent<UILabel>().text = text;
        Destroy(go, DURATION);
    }
}
