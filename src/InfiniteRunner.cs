using UnityEngine;

public class InfiniteRunner : MonoBehaviour {

	/// <summary>
	/// Only data on this component.
	/// </summary>
	public int runDir;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
