/*
 * Destroys its object once seconds have passed, first spawning spawnObjectOnDeath at its position.
 * Start marks the object saved when Random.value falls below chanceOfDying, and a saved object is
 * never destroyed here. The timer only runs while LevelTransition.instance is null. Children with
 * a MovementController are unparented first, so they are not destroyed along with it.
 */
using UnityEngine;

public class Suicide : MonoBehaviour {

	public float seconds;
	public float chanceOfDying;
	public GameObject spawnObjectOnDeath;
	bool saved = false;
	bool started = false;

	float counter=0;
	// Use this for initialization
	void Start () {
		if (Random.value < chanceOfDying) {
			saved = true;
		}
		started = true;
	}
	
	// Update is called once per frame
	void Update () {
		if (LevelTransition.instance == null && started && !saved) {
			counter += Time.deltaTime;
			if (counter > seconds) {
				if (spawnObjectOnDeath) {
					Instantiate (spawnObjectOnDeath, transform.position, Quaternion.identity);
				}
				foreach (MovementController m in GetComponentsInChildren<MovementController>()) {
					m.transform.parent = null;
				}
				Destroy(gameObject);
			}
		}
	}
}
