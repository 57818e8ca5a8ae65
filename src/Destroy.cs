/*
 * Component that destroys its own game object delay seconds after Start, one second by default.
 */
using UnityEngine;

public class Destroy : MonoBehaviour {

	public float delay = 1f;
	void Start () {
		Destroy (this.gameObject, delay);
	}
}
