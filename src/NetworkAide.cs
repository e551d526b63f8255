/*
 * Mirrors breakable hits and trigger switches across a Photon room. Start gives each non-null
 * entry its array index and this aide. Local events are sent by that index to the other players,
 * and each receiving copy applies them to the entry at the same index.
 */
using UnityEngine;

public class NetworkAide : Photon.MonoBehaviour 
{
	public Breakable[] breakables;
	public TriggerScript[] triggers;

	private void Start()
	{
		for (int i = 0; i < breakables.Length; i ++)
		{
			if (breakables[i] != null)
			{
				breakables[i].PrepareNetwork(i, this);
			}
		}
		for (int i = 0; i < triggers.Length; i ++)
		{
			if (triggers[i] != null)
			{
				triggers[i].PrepareNetwork(i, this);
			}
		}
	}

	public void SendBreakRPC(int num, int damage, int type, int player)
	{
		// OthersBuffered also replays the call to players who join later, and an index of -1 sends
		// nothing.
		if (num != -1)
			photonView.RPC("Break", PhotonTargets.OthersBuffered, num, damage, type, player);
	}

	[PunRPC]
	public void Break(int num, int damage, int type, int player)
	{
		if (num >= 0 && num < breakables.Length && breakables[num] != null)
		{
			breakables[num].Hit(damage, type, player, true);
		}
	}

	public void SendTriggerRPC(int num, bool on)
	{
		if (num != -1)
			photonView.RPC("Trigger", PhotonTargets.OthersBuffered, num, on);
	}

	[PunRPC]
	public void Trigger(int num, bool on)
	{
		if (num >= 0 && num < triggers.Length && triggers[num] != null)
		{
			if (on)
			{
				triggers[num].Activate(true);
			}
			else
			{
				triggers[num].Disactivate(true);
			}
		}
	}
}
