using UnityEngine;

/// <summary>
/// 标记组件：商店的商品格子用它保存商品lid。
/// </summary>
public class Id : MonoBehaviour
{
    public int id;
}
