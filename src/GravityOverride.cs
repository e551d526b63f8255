using UnityEngine;

/// <summary>
/// Scales gravity every frame.
/// </summary>
public class GravityOverride : MonoBehaviour {
	
	public float gravityMultiplier= 1f;
	public Vector3 baseGravity ;

	// The first override awake records the unscaled gravity; the ones that come while it is
	// scaled take the same base, so the multipliers never compound.
	static int overrides;
	static Vector3 unscaledGravity;

	void Awake () {
		if (overrides++ == 0) {
			unscaledGravity = Physics.gravity;
		}
	}
	
	// Use this for initialization
	void Start () {
		// The multiplier always scales the unscaled base, never an already scaled value.
		baseGravity = unscaledGravity;
		
	}
	
	// Update is called once per frame
	void Update () {
		
		Physics.gravity = baseGravity * gravityMultiplier;
		
		
	}

	// The base gravity is put back when the override goes with its scene, so the next one starts
	// from it.
	void OnDestroy () {
		overrides--;
		Physics.gravity = unscaledGravity;
	}
}
