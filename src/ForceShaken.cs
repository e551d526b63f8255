using UnityEngine;

public class ForceShaken : MonoBehaviour
{
	/// <summary>
	/// Only data on this component.
	/// </summary>
	public Vector2 shakenFrequency;
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{	
	}
}
