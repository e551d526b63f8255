/*
 * Holds a slipperiness setting and has trigger handlers that test for the Player tag.
 */
using UnityEngine;

public class SlipperyArea : MonoBehaviour {

	public float slipperiness = 70f;

	void OnTriggerEnter (Collider other)
	{
		if (other.gameObject.tag == "Player") {
		}
	}

	void OnTriggerExit (Collider other)
	{
		if (other.gameObject.tag == "Player") {
		}
	}
}
