using UnityEngine;

public class CameraWaypoint : MonoBehaviour
{
	public bool activateAutoScroll = false;
	public float scrollSpeedOverride = 0f;
	public bool overrideScrollOffset;
	public float newScrollOffset;
	public Vector3 scrollDirOverride = Vector3.zero;
	public Vector3 scrollLineOverride = Vector3.zero;
		
	// Use this for initialization
	void Start ()
	{
		// This mode forces autoscroll at speed 3 no matter what is set in the inspector.
		if (GameManager.instance.IsItCMaster ())
		{
			activateAutoScroll = true;
			scrollSpeedOverride = 3;
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
}
