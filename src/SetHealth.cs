/*
 * Sets health on every player-tagged object with a MovementController to targetHealth, then
 * destroys itself on the next frame.
 */
using UnityEngine;

public class SetHealth : MonoBehaviour {

	public int targetHealth = 3;
	GameObject[] playerList;
	// Use this for initialization
	void Start () {
		playerList = new GameObject[0];
	}
	
	// Update is called once per frame
	void Update () {
		// If no players exist yet the list stays empty, so the search repeats every frame until
		// some appear.
		if(playerList.Length == 0)
		{
			playerList = GameObject.FindGameObjectsWithTag ("Player");
			foreach(GameObject player in playerList)
			{
				MovementController control = player.GetComponent<MovementController> ();
				if(control != null)
				{
					control.health = targetHealth;
				}
			}
			
		}
		else
		{
			Destroy(gameObject);
		}
	}
}
