/*
 * Pushes rigidbodies that stand inside this object's trigger colliders with a fixed force and
 * tracks how long the local player spends in the zone. Start and Update merge every attached
 * collider into one bounds box. OnTriggerStay accepts a body only if its X/Y position, moved onto
 * the zone's own z plane, lies inside that box. A player is then pushed and flagged in
 * playerCheck, which FixedUpdate clears, so each player number gets at most one push per physics
 * step. Bombs are pushed in aligning zones, and local players add to a stat counter.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(Collider))]
public class ForceZone : MonoBehaviour {
	public ForceMode forceMode = ForceMode.Acceleration;
	public Vector2 force = Vector2.zero;
	public bool alignPlayer;
	public bool overRideGravity;
	/// <summary>
	/// One flag per player number; it stops several colliders or repeated OnTriggerStay calls in
	/// the same physics step from stacking the force on that player.
	/// </summary>
	bool[] playerCheck = new bool[9];
	private bool isCircle;
	public float circleForce;
	
	private MovementController tempPlayer;
	List<Rigidbody> zoneContainer = new List<Rigidbody>();
	
	private Collider[] colliderList;
	private Bounds bounds;
	
	void Start(){
		isCircle = (gameObject.GetComponent<SphereCollider>() != null);
		colliderList = gameObject.GetComponents<Collider>();
		// The merged box starts from the first collider and grows to enclose the rest;
		// RequireComponent guarantees at least one Collider exists.
		bounds = colliderList[0].bounds;
		for(int i = 1; i < colliderList.Length; i++){
			bounds.Encapsulate(colliderList[i].bounds);
		}
		
		for(int i = 0; i < 9; i++){
			playerCheck[i] = false;
		}
		// Only materials using the Custom/ForceZone shader receive the object's world scale as
		// _ObjScale.
		if(GetComponent<Renderer>().material.shader.name == "Custom/ForceZone"){
			GetComponent<Renderer>().material.SetVector("_ObjScale", new Vector4(transform.lossyScale.x, transform.lossyScale.y, 0, 0));
		}
	}
	
	bool bombCheck;
	float timeTracker;
	
	void Update() {
		Debug.DrawRay(transform.position, force/20f);
		// The box is rebuilt every frame so it stays correct if the zone moves or scales.
		bounds = colliderList[0].bounds;
		for(int i = 1; i < colliderList.Length; i++){
			bounds.Encapsulate(colliderList[i].bounds);
		}
	}
	
	void OnTriggerStay(Collider other) {
		// The body's z is replaced by the zone's z, so only X/Y decide containment; for example a
		// body at (3,2,-5) in a zone at z 0 is tested as (3,2,0). Steps where Time.deltaTime is
		// 0.01 or less push nothing.
		if(Time.deltaTime > .01f && other.GetComponent<Rigidbody>() != null && bounds.Contains(Vector3.Scale(other.transform.position, (Vector3.right + Vector3.up)) + transform.position.z * Vector3.forward)){
			tempPlayer = other.gameObject.GetComponent<MovementController>();
			if(tempPlayer != null && tempPlayer.playerNum <= 9 && !playerCheck[tempPlayer.playerNum]){
				// With overRideGravity the negated Physics.gravity is added, which cancels gravity
				// when forceMode is Acceleration.
				other.GetComponent<Rigidbody>().AddForce((Vector3)force + (overRideGravity ? -Physics.gravity : Vector3.zero), forceMode);
				playerCheck[tempPlayer.playerNum] = true;
				if(alignPlayer){
					// Aligning zones turn the player's up direction against the force; other zones
					// call SetForce(.04f) instead.
					tempPlayer.SetUp(-force, 30);
				} else{
					tempPlayer.SetForce(.04f);
				}
				Debug.DrawRay(other.transform.position, Vector3.down);
				
				
				if(!tempPlayer.GetIsRemote()){
					UpdateStats();
				}
			}
			
			// Bombs are pushed only in aligning zones and have no per-step flag, so each
			// OnTriggerStay call pushes them again.
			if(alignPlayer && other.gameObject.GetComponent<Bomb>() != null){
				other.GetComponent<Rigidbody>().AddForce((Vector3)force + (overRideGravity ? -Physics.gravity : Vector3.zero), forceMode);
				bombCheck = true;
			}
		}
	}

	/// <summary>
	/// Clearing the flags each physics step lets every player be pushed once more on the next
	/// OnTriggerStay pass.
	/// </summary>
	void FixedUpdate() {
		for(int i = 0; i < 9; i++){
			playerCheck[i] = false;
		}
		bombCheck = false;
	}
	
	void UpdateStats(){
		// Time accrues only on steps that pushed a local player; once past 1 a whole second is
		// removed and one unit counted, so 1.3 becomes 0.3 and the remainder carries over.
		timeTracker += Time.deltaTime;
		if(timeTracker > 1){
			timeTracker--;
			//Player *is* on score zone
			if(alignPlayer){
				//If purple zone
				StatTracker.ModStat("purpleTime", 1);
			} else{
				//If yellow zone
				StatTracker.ModStat("yellowTime", 1);
			}
		}
	}
}
