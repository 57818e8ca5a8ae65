/*
 * A MonoBehaviour with no state, whose Start and Update do nothing.
 */
using UnityEngine;
public class Item :MonoBehaviour{
    public Item()
    {
    }

    
	void Start () {
	}
	
	void Update () {
	}
}
