/*
 * Passes this trigger's auto-scroll flag, speed override and direction override to the level
 * manager whenever a player-tagged collider enters, then removes itself if triggerOnce is set.
 */
using UnityEngine;

public class CameraTrigger : MonoBehaviour
{
	public bool activateAutoScroll = true;
	public float scrollSpeedOverride = 0f;
	public Vector3 scrollDirOverride = Vector3.zero;
	public bool triggerOnce = true;
	LevelManager levelManager;

	// Use this for initialization
	void Start ()
	{
		levelManager = GameObject.Find ("_LevelManager").GetComponent<LevelManager> ();
		if (GameManager.instance.IsItCMaster ())
		{
			activateAutoScroll = true;
			// Only a nonzero override is replaced with 3, so an override of zero stays zero.
			if (scrollSpeedOverride != 0)
			{
				scrollSpeedOverride = 3f;
			}
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	void OnTriggerEnter (Collider other)
	{

		if (other.tag == "Player")
		{
			levelManager.TriggerAutoScroll (activateAutoScroll, scrollSpeedOverride, scrollDirOverride);
			if (triggerOnce)
			{
				Destroy (gameObject);
			}
		}

	}
}
