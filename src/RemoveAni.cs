/*
 * Turns off this object's UIPlayAnimation component once, delay seconds after Start.
 */
using UnityEngine;

public class RemoveAni : MonoBehaviour
{
	public float delay=2.0f;
	// Use this for initialization
	void Start ()
	{
		Invoke("remove",delay);
	}
	
	public void remove()
	{
		gameObject.GetComponent<UIPlayAnimation>().enabled=false;
	}
}
