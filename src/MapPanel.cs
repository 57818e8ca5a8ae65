using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Script of "Prefab/MapPanel" (BattleField.CallChangeMap): lists the PVE stages of one group of
/// GameUtils.StageGroup as PveMapItems, starting at the group of the current map. The groups up to
/// the one of the player's story step can be browsed.
/// </summary>
public class MapPanel : MonoBehaviour
{
	private int _group;

	void Start()
	{
		Load(GroupOf(Swordman.Instance.MapID));
	}

	public void NextGroup()
	{
		int last = GroupOf(System.Math.Max(Swordman.Instance.MapID, StringUtils.GetIntValue(Swordman.Instance.Step)));
		if (_group < last)
			Load(_group + 1);
	}

	public void PrevGroup()
	{
		if (_group > 1)
			Load(_group - 1);
	}

	/// <summary>
	/// PveMapItem sends it upwards once a map is chosen.
	/// </summary>
	public void Exit()
	{
		Destroy(gameObject);
	}

	private void Load(int group)
	{
		_group = group;
		UIGrid grid = transform.Find("Grid").GetComponent<UIGrid>();
		foreach (Transform t in grid.GetChildList())
		{
			DestroyImmediate(t.gameObject);
		}
		List<Stage> stages = StageDao.GetPveStageGroup(group);
		foreach (Stage s in stages)
		{
			GameObject item = UILoader.load("Prefab/PveMapItem", grid.gameObject);
			item.name = "Stage" + s.cid;
			item.GetComponent<PveMapItem>().Setup(s);
		}
		grid.Reposition();
		transform.Find("Title").GetComponent<UILabel>().text = "第" + group + "章";
	}

	/// <summary>
	/// StageGroup holds (lower exclusive, upper inclusive) stage ids per group; 1 when none fits.
	/// </summary>
	private static int GroupOf(int stageID)
	{
		int[] bounds = GameUtils.getInstance().StageGroup;
		for (int g = 1; 2 * g <= bounds.Length; g++)
		{
			if (stageID > bounds[2 * (g - 1)] && stageID <= bounds[2 * (g - 1) + 1])
				return g;
		}
		return 1;
	}
}
