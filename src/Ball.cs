using UnityEngine;

// A breakable ball (tagged "Breakable"): punches and lasers damage it, and it breaks when its
// health runs out.
public class Ball : MonoBehaviour
{
	public int health = 1; //number of hits the ball takes before it breaks

	public void damage()
	{
		health--;
		if (health <= 0)
		{
			Destroy(gameObject);
		}
	}
}
