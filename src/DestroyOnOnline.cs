/*
 * Destroys this object at start whenever a network manager instance exists.
 */
using UnityEngine;

public class DestroyOnOnline : MonoBehaviour 
{
	private void Start()
	{
		if (NetworkManager.instance)
		{
			Destroy(gameObject);
		}
	}
}
