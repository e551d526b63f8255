using UnityEngine;

public class JumpLimit : MonoBehaviour
{

	/// <summary>
	/// Only data on this component.
	/// </summary>
	public int jumpLimit;

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
