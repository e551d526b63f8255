using UnityEngine;

public class Collectable : MonoBehaviour
{
	public float respawnTime = 0;
	/// <summary>
	/// Keeps pickup from repeating within a frame even before the collider is turned off.
	/// </summary>
	bool enabled = true;
	Counter counter;
	public GameObject particle; //reward particle effect for pickup
	float respawnTimer = 0; //current time until respaan
	// Use this for initialization
	void Start ()
	{
		counter = FindObjectOfType<Counter> ();
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (respawnTimer > 0)
		{
			respawnTimer -= Time.deltaTime;
			if (respawnTimer <= 0)
			{ //when respawned, set active again
				ToggleEnabled (true);
			}
		}
	}

	/// <summary>
	/// With respawnTime above zero the pickup is hidden and restored later; otherwise it is
	/// destroyed.
	/// </summary>
	void OnTriggerStay (Collider other)
	{
		if (enabled)
		{ //if this collectable is active
			if (other.tag == "Player")
			{
				if (respawnTime > 0)
				{
					respawnTimer = respawnTime;
					ToggleEnabled (false);
				}
				else
				{
					enabled = false;
					Destroy (gameObject);
				}
				// The sound, particle and count happen only when a Counter exists.
				if (counter != null)
				{
					SoundManager.Play ("GUI/Coin1");
					if (particle != null)
					{
						Instantiate (particle, transform.position, Quaternion.identity);
					}
					// The touching Player must have a MovementController for its playerNum.
					counter.ModCount (1, other.gameObject.GetComponent<MovementController> ().playerNum);
				}
			}
		}
	}

	void ToggleEnabled (bool newEnabled)
	{
		enabled = newEnabled;
		if (GetComponent<Collider> () != null)
		{
			GetComponent<Collider> ().enabled = newEnabled;
		}
		if (GetComponent<Renderer> () != null)
		{
			GetComponent<Renderer> ().enabled = newEnabled;
		}
	}
}
