/*
 * Component whose Run method hides its own game object by deactivating it.
 */
using UnityEngine;

public class DeActive : MonoBehaviour {
	public void Run(){
		this.gameObject.SetActive (false);
	}
}
