/*
 * Removes objects that touch it through collision, trigger or a direct DestroyThis call. With no
 * player-only flag and no single target, anything touching is destroyed unless listed in
 * dontKillAnyOfThesePlox. Otherwise only justKillThisObject, optionally breakables and players are
 * affected, and players are killed through their MovementController rather than destroyed.
 */
using UnityEngine;

public class Destroyer : MonoBehaviour
{
	public int dontKillNumber=-1;
	public GameObject justKillThisObject;
	public GameObject[] dontKillAnyOfThesePlox;
	public bool justKillPlayers = false;
	public bool alsoKillBreakable=false;
	public bool justInMovement = false;
	public float angle = 0;
	
	void OnCollisionStay (Collision collision)
	{
		// Neither restriction is set, so every touching object goes to TryToDestroyThis.
		if (!justKillPlayers && justKillThisObject == null)
		{
			TryToDestroyThis (collision.gameObject);
		}
		else
		{
			if (justKillThisObject != null && collision.gameObject == justKillThisObject)
			{
				TryToDestroyThis (justKillThisObject);
			}
			else
			{
				// The breakable and player checks run on every contact that is not
				// justKillThisObject, so setting justKillThisObject alone still lets players be
				// killed.
				if (alsoKillBreakable)
				{
					if (collision.gameObject.tag == "Breakable")
					{
						// With justInMovement set, this object needs a rigidbody moving faster
						// than 0.1; without a rigidbody nothing is destroyed.
						if (!justInMovement ||(GetComponent<Rigidbody>()!=null && Vector3.Magnitude(GetComponent<Rigidbody>().velocity)>.1f))
						{
							TryToDestroyThis (collision.gameObject);
						}
					}
				}
				if (collision.gameObject.tag == "Player")
				{
					
					// The player whose number equals dontKillNumber is spared; the kill uses the
					// player's position and this object's angle.
					if (collision.gameObject.GetComponent<MovementController> ().playerNum != dontKillNumber)
					{
						if (!justInMovement ||(GetComponent<Rigidbody>()!=null && Vector3.Magnitude(GetComponent<Rigidbody>().velocity)>.1f))
						{
						collision.gameObject.GetComponent <MovementController>().Kill (collision.transform.position, angle);
					}
				}
				}
			}
		}
		
		
	}
	
	/// <summary>
	/// Applies the same rules as the collision handler to trigger contacts.
	/// </summary>
	void OnTriggerStay (Collider collision)
	{
		if (!justKillPlayers && justKillThisObject == null)
		{
			TryToDestroyThis (collision.gameObject);
		}
		else
		{
			if (justKillThisObject != null && collision.gameObject == justKillThisObject)
			{
				TryToDestroyThis (justKillThisObject);
			}
			else
			{
				if (alsoKillBreakable)
				{
					if (collision.gameObject.tag == "Breakable")
					{
						if (!justInMovement ||(GetComponent<Rigidbody>()!=null && Vector3.Magnitude(GetComponent<Rigidbody>().velocity)>.1f))
						{
							TryToDestroyThis (collision.gameObject);
						}
					}
				}
				if (collision.gameObject.tag == "Player")
				{
					
					if (collision.gameObject.GetComponent<MovementController> ().playerNum != dontKillNumber)
					{
						if (!justInMovement ||(GetComponent<Rigidbody>()!=null && Vector3.Magnitude(GetComponent<Rigidbody>().velocity)>.1f))
						{
						collision.gameObject.GetComponent <MovementController>().Kill (collision.transform.position, angle);
					}
				}
				}
			}
		}
		
		
	}
	
	/// <summary>
	/// Unlike the contact handlers, this ignores justKillThisObject and chooses only between
	/// destroying anything and the breakable and player rules.
	/// </summary>
	public void DestroyThis (Collision collision)
	{
		
		
		if (!justKillPlayers)
		{
			TryToDestroyThis (collision.gameObject);
		}
		else
		{
			
			if (alsoKillBreakable)
			{
				if (collision.gameObject.tag == "Breakable")
				{
					if (!justInMovement ||(GetComponent<Rigidbody>()!=null && Vector3.Magnitude(GetComponent<Rigidbody>().velocity)>.1f))
					{
						TryToDestroyThis (collision.gameObject);
					}
				}
			}
			if (collision.gameObject.tag == "Player")
			{
				
				if (collision.gameObject.GetComponent<MovementController> ().playerNum != dontKillNumber)
				{
					if (!justInMovement ||(GetComponent<Rigidbody>()!=null && Vector3.Magnitude(GetComponent<Rigidbody>().velocity)>.1f))
					{
					collision.gameObject.GetComponent <MovementController>().Kill (collision.transform.position, angle);
				}
			}
			}
		}
		
	}
	
	public void TryToDestroyThis (GameObject desutroya)
	{
		
		//main body
		bool noKill = false;
		// The whole exclusion list is scanned; a match anywhere skips the Destroy.
		foreach (GameObject noKillPlz in dontKillAnyOfThesePlox)
		{
			if (noKillPlz == desutroya)
				noKill = true;
		}
		if (!noKill)
		{
			Destroy (desutroya);
		}
	}
}
