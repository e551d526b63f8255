/*
 * Destroys its own object when a player-tagged collider enters.
 */
using UnityEngine;

public class DestroyOnTouch : MonoBehaviour
{

	void Update ()
	{
	
	}

	void OnTriggerEnter (Collider other)
	{
		if (other.tag == "Player")
		{
			Destroy (gameObject);
		}
	}

}
