using UnityEngine;

// A breakable ball (tagged "Breakable"): punches and lasers damage it, and it breaks when its
// health runs out.
public class Ball : MonoBehaviour
{
	public int health = 1; //number of hits the ball takes before it breaks
	public float invulnTime = 0.5f; //time after a hit during which further hits do nothing
	public GameObject hitEffect; //spawned where the ball is hit
	public string hitSound = "";

	private float invulnTimer = 0f;

	void Update()
	{
		if (invulnTimer > 0)
		{
			invulnTimer -= Time.deltaTime;
		}
	}

	public void damage()
	{
		if (invulnTimer > 0)
		{
			return;
		}
		health--;
		invulnTimer = invulnTime;
		if (hitSound != "")
		{
			SoundManager.Play(hitSound);
		}
		if (hitEffect != null)
		{
			Instantiate(hitEffect, transform.position, Quaternion.identity);
		}
		if (health <= 0)
		{
			Destroy(gameObject);
		}
	}
}
