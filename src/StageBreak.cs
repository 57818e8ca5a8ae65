using UnityEngine;

/// <summary>
/// Closable stage-break panel; Close removes the whole object, not just hides it.
/// </summary>
public class StageBreak : MonoBehaviour
{

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	public void Close() {
		GameObject.Destroy (gameObject);
	}
}
