using UnityEngine;

/// <summary>
/// Scales gravity every frame.
/// </summary>
public class GravityOverride : MonoBehaviour {
	
	public float gravityMultiplier= 1f;
	public Vector3 baseGravity ;
	
	// Use this for initialization
	void Start () {
		// The gravity at start is saved, so the multiplier always scales that base, never an
		// already scaled value.
		baseGravity = Physics.gravity;
		
	}
	
	// Update is called once per frame
	void Update () {
		
		Physics.gravity = baseGravity * gravityMultiplier;
		
		
	}

	// The base gravity is put back when the override goes with its scene, so the next one starts
	// from it.
	void OnDestroy () {
		Physics.gravity = baseGravity;
	}
}
