using UnityEngine;

public class FPSDisplay : MonoBehaviour
{
	/// <summary>
	/// Seconds between counter refreshes.
	/// </summary>
	public float updateRate = 0.5f;
	/// <summary>
	/// Static, so every instance shares one value.
	/// </summary>
	public static int counter;

	private float count;
	private int frames;
	private float updateTime;
	private bool fpsEnabled = true;

	void Start ()
	{
	}


	// Update is called once per frame
	void Update () {
	}
}
