/*
 * While the cooldown has run out, pressing 3 spawns launchedObject two units along this object's
 * up axis and adds strength along up to its rigidbody velocity.
 */
using UnityEngine;

public class Cannon : MonoBehaviour
{
	public GameObject launchedObject;
	public float strength;
	public float cooldownSeconds;
	float timer = 0;

	// Update is called once per frame
	void Update ()
	{
		if (timer > 0)
		{
			timer -= Time.deltaTime;
		}

		if (Input.GetKeyDown (KeyCode.Alpha3) && timer <= 0)
		{
			Rigidbody newObject = Instantiate (launchedObject, transform.position + transform.up * 2, transform.rotation).GetComponent<Rigidbody> ();
			newObject.velocity += transform.up * strength;
			timer = cooldownSeconds;
		}


	}
}
