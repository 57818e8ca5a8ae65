using UnityEngine;

/// <summary>
/// 浮动提示：在parent下显示一行文字，约2秒后自动消失。
/// </summary>
public class TelsavanToast : MonoBehaviour
{
    private const float DURATION = 2.0f;

    public static void MakeToast(string text, GameObject parent)
    {
        GameObject go = UILoader.load("Prefab/TelsavanToast", parent);
        go.name = "TelsavanToast";
        go.GetComponent<UILabel>().text = text;
        Destroy(go, DURATION);
    }
}
