/*
 * Adds a black mask with a loading label under a UI parent, either fully opaque just before a
 * scene load or with a chosen alpha under the application's UI root.
 */
using UnityEngine;

/**
 * 场景切换的加载遮罩
 */
public class ScenceLoading
{
	public static void Loading(GameObject parent, string sceneName)
	{
		// The mask is added before LoadLevel so it covers the screen until the new scene replaces
		// it.
		MakeMask(parent, "Loading", 1f);
		Application.LoadLevel(sceneName);
	}

	//调用者以GameObject.Find(name)找回
	public static GameObject CreateLoadingMask(float alpha)
	{
		return MakeMask(ApplicationInit.uiRoot, "LoadingMask", alpha);
	}

	private static GameObject MakeMask(GameObject parent, string name, float alpha)
	{
		GameObject mask = NGUITools.AddChild(parent);
		mask.name = name;
		Color color = new Color(0f, 0f, 0f);
		// Alpha runs from 0, clear, to 1, opaque black.
		color.a = alpha;
		mask.GetComponent<UISprite>().color = color;
		mask.transform.Find("Label").GetComponent<UILabel>().text = "加载中...";
		return mask;
	}
}
