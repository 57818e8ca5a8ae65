using UnityEngine;

/// <summary>
/// Short "double reward" effect: type 1 double exp, 2 double coin.
/// </summary>
public class DoubleUp : MonoBehaviour
{
	public static void ShowDoubleUp(int type, GameObject parent)
	{
		GameObject o = UILoader.load("Prefab/DoubleUp", parent);
		o.transform.Find("Label").GetComponent<UILabel>().text = type == 1 ? "历练翻倍！" : "铜钱翻倍！";
		Destroy(o, 2f);
	}
}
