/*
 * Loads the story-mode prefab under the parent's UI root and fills its title and poem labels with
 * text for the current Swordman step, then plays the mask tween. The confirm panel is shown, and
 * the object destroyed, on separate calls.
 */
using UnityEngine;

public class SwordmanStory : MonoBehaviour
{
	public static SwordmanStory CallStoryScene (GameObject parent) {
		GameObject sw = UILoader.load ("Prefab/StoryMode", NGUITools.GetRoot (parent));
		SwordmanStory ins = sw.GetComponent<SwordmanStory> ();
		ins.Load ();
		return ins;
	}

	public void Load () {
		// For step 3 the title key is "story.title.3" and the poem key is "story.3".
		gameObject.transform.Find ("Title").GetComponent<UILabel> ().text = TextResource.Instance.Text ("story.title." + Swordman.Instance.Step);

		gameObject.transform.Find ("poem").GetComponent<UILabel> ().text = TextResource.Instance.Text ("story." + Swordman.Instance.Step);
		TweenPosition mask = gameObject.transform.Find ("Mask").GetComponent<TweenPosition> ();
		mask.PlayForward ();
	}

	public void ShowConfrim () {
		gameObject.transform.Find ("bg/Confrim").gameObject.SetActive (true);
	}

	public void Close () {
		GameObject.Destroy (gameObject);
	}

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
