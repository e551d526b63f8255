/*
 * Lowers a target object while any player stands in this trigger and raises it back to its
 * starting height once none remain. Players are counted on enter and exit and also recorded in
 * slots by their MovementController playerNum, which must lie in 0..8. Update checks those slots,
 * so a player destroyed while inside, which sends no exit, still lowers the count.
 */
using UnityEngine;

public class SinkOnWeight : MonoBehaviour {
	
	public float downSpeed;
	public float upSpeed;
	public GameObject target;
	
	int playersIn = 0;
	bool weight = false;
	Vector3 originalPosition;

	GameObject[] playerObjects = new GameObject[9];
	bool[] playerShouldBeThere = new bool[9];
	
	// Use this for initialization
	void Start () {
		originalPosition = target.transform.position;
	}
	
	// Update is called once per frame
	void Update () {
		if (weight) {
			// The step is per frame and not scaled by deltaTime, so a downSpeed of 5 moves the
			// target 0.05 units each frame.
			target.transform.position += new Vector3(0f,-downSpeed/100,0f);
		} else {
			if(target.transform.position.y < originalPosition.y) {
				target.transform.position += new Vector3(0f,upSpeed/100,0f);
				// Clamps any overshoot so the rise stops exactly at the original height.
				if (target.transform.position.y > originalPosition.y) {
					target.transform.position = originalPosition;
				}
			}
		}

		for (int i = 0; i < 9; i++) {
			if (playerShouldBeThere [i] && playerObjects [i] == null) {
				playerShouldBeThere [i] = false;
				playersIn -= 1;
				if (playersIn == 0) 
					weight = false;
			}
		}
	}
	
	void OnTriggerEnter(Collider other) {
		if (other.gameObject.tag == "Player") {
			if(playersIn == 0)
				weight = true;
			playersIn += 1;
			int playerIndex = other.GetComponent<MovementController>().playerNum;
			playerObjects [playerIndex] = other.gameObject;
			playerShouldBeThere [playerIndex] = true;
		}
	}
	
	void OnTriggerExit(Collider other) {
		if (other.gameObject.tag == "Player") {
			playersIn -= 1;
			if(playersIn == 0)
				weight = false;
			int playerIndex = other.GetComponent<MovementController>().playerNum;
			playerObjects [playerIndex] = null;
			playerShouldBeThere [playerIndex] = false;
		}
	}
}
