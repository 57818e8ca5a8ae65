using UnityEngine;

/// <summary>
/// Skill cut-in shown before a player skill (BattleField.ShowSkillFx); it goes away after the
/// pause BattleField makes for it, or earlier when BattleField destroys it at the end of a fight.
/// </summary>
public class SwordmanStunt : MonoBehaviour
{
	public static SwordmanStunt MakeStunt(GameObject parent, string skillName)
	{
		GameObject o = UILoader.load("Prefab/SwordmanStunt", parent);
		SwordmanStunt ss = o.GetComponent<SwordmanStunt>();
		ss.transform.Find("SkillName").GetComponent<UILabel>().text = skillName;
		Destroy(o, 3.5f);
		return ss;
	}

	/// <summary>
	/// Puts the cut-in just above the panel at the given depth.
	/// </summary>
	public void SetPanelDepth(int depth)
	{
		gameObject.GetComponent<UIPanel>().depth = depth + 1;
	}
}
