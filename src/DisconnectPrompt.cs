/*
 * Waits for a menu confirm or back press. Confirm asks the network manager to disconnect and back
 * asks it not to. Either press then destroys the prompt, whether or not a manager exists.
 */
using UnityEngine;

public class DisconnectPrompt : MonoBehaviour 
{
	private void Start () 
	{
	}
	
	private void Update () 
	{
		if (InputParser.GetMenuNextDown())
		{
			if (NetworkManager.instance)
			{
				NetworkManager.instance.Disconnect();
			}
			Destroy(gameObject);
		}
		else if (InputParser.GetMenuBackDown())
		{
			if (NetworkManager.instance)
			{
				NetworkManager.instance.DontDisconnect();
			}
			Destroy(gameObject);
		}
	}

	private void OnDestroy()
	{
	}
}
