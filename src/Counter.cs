/*
 * Counts progress toward targetCount and shows it as "current/target" on an optional TextMesh that
 * follows the main camera. Reaching the target plays the win sound and requests a transition for
 * the scoring player.
 */
using UnityEngine;

public class Counter : MonoBehaviour
{

	public int targetCount = 10;//target count
	public int currentCount = 0; //the current count
	public GameObject transition;
	public GameObject particle;
	private TextMesh textMesh;

	void Start ()
	{
		textMesh = GetComponent<TextMesh> ();
		if (textMesh != null)
		{
			transform.parent = Camera.main.transform;
			textMesh.text = currentCount + "/" + targetCount;
		}
	}

	public void ModCount (int i = 1, int player = 0)
	{
		// Once the target is met, later calls do nothing, so the transition fires once; adding 3
		// at 8/10 gives 11/10, which is displayed as is.
		if (currentCount < targetCount)
		{
			if (particle)
			{
				GameObject newParticle = Instantiate (particle, transform.position + Vector3.back, Quaternion.identity);
				newParticle.transform.parent = Camera.main.transform;
			}
			currentCount += i;
			if (currentCount >= targetCount)
			{
				SoundManager.Play ("GUI/Win", false, 1, true);
				CreateTransition (player);
			}
			if (textMesh != null)
			{
				textMesh.text = currentCount + "/" + targetCount;
			}
		}
	}

	private void CreateTransition (int player = 0)
	{
		GameManager.instance.CreateTransition (player);
	}
}
