/*
 * Builds a tip dialog under a UI parent and fills its title and content labels. It wires a Confirm
 * and a Cancel button, each of which closes the dialog before running its callback. It then shows
 * or hides Cancel according to _hidden.
 */
using UnityEngine;

/**
 * 提示对话框：标题、内容、确定与取消按钮
 */
public class UITips
{
	private GameObject _parent;
	private GameObject _dialog;
	private bool _hidden;

	public UITips() : this(ApplicationInit.uiRoot)
	{
	}

	public UITips(GameObject parent)
	{
		// Falls back to the object named "UI Root" when the given parent is null.
		_parent = parent != null ? parent : GameObject.Find("UI Root");
	}

	//只有确定按钮
	public UITips show(string title, string content)
	{
		// Setting the flag before the call makes the shared show end by hiding Cancel. The flag
		// stays true for later show calls on this same instance.
		_hidden = true;
		return show(title, content, null, null);
	}

	public UITips show(string title, string content, EventDelegate.Callback onConfirm)
	{
		return show(title, content, null, onConfirm);
	}

	public UITips show(string title, string content, EventDelegate.Callback onCancel, EventDelegate.Callback onConfirm)
	{
		_dialog = NGUITools.AddChild(_parent);
		_dialog.name = "UITips";
		_dialog.transform.Find("Title").GetComponent<UILabel>().text = title;
		_dialog.transform.Find("Content").GetComponent<UILabel>().text = content;
		AddButton("Confirm", "确定", onConfirm);
		AddButton("Cancel", "取消", onCancel);
		// Applies the current _hidden flag, which is false for a new instance, to the freshly
		// built dialog.
		return hiddenButton(_hidden);
	}

	//隐藏取消按钮
	public UITips hiddenButton(bool hidden)
	{
		_hidden = hidden;
		if (_dialog != null) {
			_dialog.transform.Find("Cancel").gameObject.SetActive(!hidden);
		}
		return this;
	}

	private void AddButton(string name, string text, EventDelegate.Callback callback)
	{
		// Captures this dialog in a local so that a click destroys the dialog it was built on,
		// even if a later show call replaces _dialog.
		GameObject dialog = _dialog;
		Transform button = dialog.transform.Find(name);
		button.Find("Label").GetComponent<UILabel>().text = text;
		button.GetComponent<UIButton>().onClick.Add(new EventDelegate(() => {
			// The dialog is destroyed before the callback runs.
			UnityEngine.Object.Destroy(dialog);
			if (callback != null) {
				callback();
			}
		}));
	}
}
