/*
 * Spawns the SkillName prefab under a parent, sets its label to the skill name and starts the
 * label's position tween. Close destroys the spawned object.
 */
using UnityEngine;

/// <summary>
/// 技能名号。
/// </summary>
public class SkillNameFx : MonoBehaviour {

    public static void Show(GameObject parent, string skillName)
    {
        GameObject go = UILoader.load("Prefab/SkillName", parent);
        go.transform.Find("Label").GetComponent<UILabel>().text = skillName;
        go.transform.Find("Label").GetComponent<TweenPosition>().PlayForward();
    }

    public void Close()
    {
        Destroy(gameObject);
    }

	// Use this for initialization
	void Start () {
        
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
