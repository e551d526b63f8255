/*
 * Moves a character along platform surfaces with raycasts and direct position changes rather than
 * rigidbody forces. FixedUpdate reads the box collider's center, tests grounding with three
 * downward rays, tilts and snaps to the slope below, turns around at walls, steep slopes or
 * ledges, and adds walking and falling into one position change. Update counts down the jump
 * interval, jumps once it expires while grounded, and eases fallVel from the negative jump speed
 * toward maxFall. Facing is the sign of localScale.x, which a turnaround negates; nothing moves
 * while an attached Breakable has no health.
 */
using UnityEngine;

public class Walker : MonoBehaviour {
	//Logic for walking along surfaces, including slopes, resetting gravity, 
	//ledge jumping(whether you want to jump just at ledges),
	//hasAirControl(whether the character can control their movement in the air)
	public bool wallCheck = true;
	public bool ledgeCheck = true;
	public float speed = 2;
	public float maxFall = 10;
	public float jumpStrength;
	public float gravity = 1;
	public float maxSlope = 30;
	public float jumpInterval;
	public bool ledgeJump;
	public bool hasAirControl;
	public SkeletonAnimation animation;
	
	private bool isGrounded = true;
	private float jumpTimer = -1;
	private bool jumping;
	private float fallVel;
	/// <summary>
	/// Direction treated as up: falling, ground rays and slope angles are measured against it;
	/// SetUp changes it.
	/// </summary>
	public Vector3 upDir = Vector3.up;
	private LayerMask mask;

	private BoxCollider boxCollider;
	private Vector3 center;
	private Vector3 size;
	
	private float upDirReset;
	
	private Breakable breakable;
		
	// Use this for initialization
	void Start () {
		// Bit mask of the Platform and PlatformNoPlayer layers; every raycast here hits only
		// these.
		mask = (1 << LayerMask.NameToLayer("Platform")) + (1 << LayerMask.NameToLayer("PlatformNoPlayer"));
		boxCollider = (BoxCollider)GetComponent<Collider>();
		center = boxCollider.bounds.center;
		// Half extents in world units; a box size.x of 1 with scale x -2 gives -1, made positive
		// below because a negative scale only means facing left.
		size = Vector3.Scale(boxCollider.size, transform.localScale) / 2;
		size = new Vector3(Mathf.Abs(size.x), Mathf.Abs(size.y), Mathf.Abs(size.z));
		// Turning back at ledges and jumping off them exclude each other, so ledgeCheck disables
		// ledgeJump.
		if (ledgeCheck) {
			ledgeJump = false;
		}
		jumpTimer = jumpInterval;
		// Starting at maxFall means a walker placed in the air falls at full speed at once.
		fallVel = maxFall;
		
		breakable = gameObject.GetComponent<Breakable>();
		if(breakable != null){
			breakable.upDir = upDir;
		}
	}
	
	// Put anything that depends on user input here since it runs more frequently than FixedUpdate
	// Things that depend on physics (things that move in the world) should be in FixedUpdate
	void Update () {
		// With jumpInterval 0 the timer stays at 0, neither branch runs and no timed jump happens.
		if (jumpTimer > 0) {
			jumpTimer -= Time.deltaTime;
		}
		else if (jumpTimer < 0 && isGrounded) {
			Jump ();
		}
		
		if (fallVel < maxFall) {
			if (!isGrounded) {
				// fallVel rises from -jumpStrength at jumpStrength*gravity per second; with
				// jumpStrength 5 and gravity 1 it reaches 0, the top of the jump, after 1 second.
				fallVel = Mathf.Min(fallVel + jumpStrength * gravity * Time.deltaTime, maxFall);
			}
			else {
				fallVel = maxFall;
			}
		}
		
		// The jump ends at its top, when fallVel turns positive, letting ground checks run again.
		if (jumping && fallVel > 0) {
			jumping = false;
		}
		SetAnimation ();
	}
	
	// Fixed update will always run before the physics update
	// Don't put things that depend on input here, because it won't be responsive like Update
	// Only things that interact with the world and physics should be here
	void FixedUpdate () {
		if(breakable == null || breakable.health > 0){
			Vector3 movement = Vector3.zero;
			
			center = boxCollider.bounds.center;
			// While rising, grounding is not tested so the ground rays cannot cancel the jump
			// immediately.
			if (!jumping) {
				isGrounded = CheckGrounded ();
			}
			if (isGrounded) {
				movement += CheckSlope ();
			}
			// Turns around by negating localScale.x when a wall ahead is steeper than maxSlope,
			// the low forward ray hits too steep a slope, or on the ground with ledgeCheck there
			// is no walkable ground ahead; a turning step does no walking.
			if (((wallCheck && !CheckWall(transform.right * transform.localScale.x)) || !CheckMaxSlope()) || (isGrounded && ledgeCheck && !CheckLedge(1))) {
				transform.localScale = Vector3.Scale(transform.localScale, new Vector3(-1, 1, 1));
			} else if (isGrounded || hasAirControl) {
				movement += Move ();
			}		
			if (!isGrounded) {
				// Falling acts along -upDir; a negative fallVel during a jump moves the walker up.
				movement += -upDir * fallVel * Time.deltaTime;
			} else if (ledgeJump && !CheckLedge(1)) {
				Jump ();
			}
			transform.position += movement;
		}
	}
	
	void Jump () {
		isGrounded = false;
		jumpTimer = jumpInterval;
		fallVel = -jumpStrength;
		transform.rotation = Quaternion.identity;
		jumping = true;
	}
	
	Vector3 Move () {		
		return transform.right * transform.localScale.x * speed * Time.deltaTime;
	}
	
	bool CheckGrounded () {
		// Grounded when walkable ground lies within 0.1 below the bottom at the center or at
		// either edge.
		return CheckLedge (0, 0.1f) || CheckLedge(-1, .1f) || CheckLedge(1, .1f);
	}
	
	bool CheckWall (Vector3 dir) {
		RaycastHit hit = new RaycastHit ();
		// Blocked only when the ray, long enough for half the width plus one step, hits a surface
		// outside this object whose normal is more than maxSlope from upDir.
		if (Physics.Raycast (center, dir.normalized, out hit, size.x + speed * Time.deltaTime, mask) && (!hit.transform.IsChildOf (transform)) && QuickAngle(hit.normal, upDir) > maxSlope) {
			return false;
		}
		return true;
	}
	
	//Checks if there is ground in the direction you are moving
	bool CheckLedge (int edge, float checkDist = 0) {
		if (checkDist == 0) {
			checkDist = Mathf.Abs (size.x) * 2;
		}
		// Multiplying by the facing sign makes edge 1 always the front edge.
		edge *= Mathf.FloorToInt (Mathf.Sign (transform.localScale.x));
		RaycastHit hit = new RaycastHit ();
		Debug.DrawRay (center + edge * size.x * transform.right, -transform.up * (checkDist + size.y));
		if (Physics.Raycast (center + edge * size.x * transform.right, -upDir, out hit, checkDist + size.y, mask) && !hit.transform.IsChildOf (transform)) {
			Vector3 ledgeDir = hit.normal;
			float angle = QuickAngle(upDir, ledgeDir);
			// Normals facing away from upDir are folded back, so 150 degrees counts as 30.
			if (angle > 90) {
				ledgeDir *= -1;
				angle = 180 - angle;
			}
			return angle < maxSlope;
		}
		return false;
	}
	
	Vector3 CheckSlope () {		
		RaycastHit rightLedge = new RaycastHit();
        RaycastHit leftLedge = new RaycastHit();
		bool right = Physics.Raycast (center + (size.x * transform.right) * Mathf.Sign (transform.localScale.x), -transform.up, out rightLedge, .1f + size.y, mask);
		bool left = Physics.Raycast (center - (size.x * transform.right) * Mathf.Sign (transform.localScale.x), -transform.up, out leftLedge, .1f + size.y, mask);
		
		Vector3 newGroundAngle = upDir;
		
		if (right) {
			if (left) {
				// The line between the two ground hits, turned 90 degrees, estimates the surface
				// normal; hits (-1,0) and (1,1) give (2,1), then (1,-2), flipped to (-1,2).
				Vector3 newSlopeTilt = rightLedge.point - leftLedge.point;

				Vector3 slopeTilt = new Vector3(newSlopeTilt.y, -newSlopeTilt.x, 0);
				float horizontalAngle = QuickAngle(upDir, slopeTilt);
				if(horizontalAngle > 90) {
					slopeTilt *= -1;
					horizontalAngle = 180 - horizontalAngle;
				}
				
				if(QuickAngle(leftLedge.normal, newSlopeTilt) > 90){
					Physics.Raycast(center, -transform.up, out leftLedge, 1 + size.y, mask);
					newGroundAngle = leftLedge.normal;

				}
				
				newGroundAngle = slopeTilt;
			} else {
				newGroundAngle = rightLedge.normal;
			}
		} else if (left) {
			Physics.Raycast (center, -transform.up, out leftLedge, 1 + size.y, mask);
			newGroundAngle = leftLedge.normal;
		} else {
			newGroundAngle = upDir;
		}
		
		// Aligns transform.up with the chosen ground normal while keeping forward on the z axis.
		transform.rotation = Quaternion.LookRotation(Vector3.forward, newGroundAngle);

		// Casts from the top of the box down two box heights and returns the offset that puts the
		// center size.y above the hit along the normal, snapping the walker onto the ground.
		if (Physics.Raycast (center + size.y * transform.up, -transform.up, out leftLedge, 4 * size.y, mask)) {
			return (leftLedge.point + newGroundAngle.normalized * size.y) - center;
		}
		return Vector3.zero;
	}
	
	bool CheckMaxSlope () {
		RaycastHit hit = new RaycastHit();
		Debug.DrawRay (center - transform.up * (size.y - .1f), transform.right * transform.localScale.x  * (size.x + speed * Time.deltaTime), Color.magenta);
		// Ray from just above the bottom, forward by half the width plus one step; a hit steeper
		// than maxSlope makes this false and the walker turns.
		if (Physics.Raycast (center - transform.up * (size.y - .1f), transform.right * transform.localScale.x, out hit, size.x + speed * Time.deltaTime, mask)) {
			Vector3 ledgeDir = hit.normal;
			float angle = QuickAngle(upDir, ledgeDir);
			if (angle > 90) {
				ledgeDir *= -1;
				angle = 180 - angle;
			}
			return angle < maxSlope;
		}
		return true;
	}
	
	void SetAnimation () {
		if(animation != null){
			if(breakable == null || breakable.health > 0){
				if(jumping){
		            animation.AnimationName = "Jump";
					animation.timeScale = 1;
				}
				else if (!isGrounded) {
					animation.AnimationName = "Fall";
					animation.timeScale = 1;
				}
				else{
		            animation.AnimationName = "Walk";
					// Walk playback scales with speed, so a speed of 3 plays at normal rate.
					animation.timeScale = speed / 3f;
				}
			} else{
				if(animation != null){
					animation.timeScale = 1;
				}
			}
		}
	}
	
	private static int BoolToInt(bool tempBool){
		return (tempBool) ? 1 : 0;
	}
	
	// Calculates the angle between two vectors in degrees
	float QuickAngle(Vector3 a, Vector3 b){
		// Dot product divided by both lengths, then Acos in degrees; (0,1,0) and (1,1,0) give 45.
		return Mathf.Acos((a.x*b.x+a.y*b.y+a.z*b.z)/(Mathf.Sqrt(a.x*a.x+a.y*a.y+a.z*a.z) * Mathf.Sqrt(b.x*b.x+b.y*b.y+b.z*b.z))) * 180/Mathf.PI;
	}
	
	public void SetUp(Vector3 dir, float lerpS = 15){
		upDir = dir.normalized;
		if(dir != Vector3.up){
			upDirReset = .1f;
		}
	}
	
	Vector2 RelVel(Vector3 vel){
		// Expresses a velocity in the frame of upDir: x along the surface, y along upDir; with
		// upDir up it returns (vel.x, vel.y).
		return new Vector2( vel.x * upDir.y + vel.y * -upDir.x, vel.x * upDir.x + vel.y * upDir.y);
	}
	
	Vector2 RelVel(){
		return RelVel(GetComponent<Rigidbody>().velocity);
	}
	
	Vector3 RelVel(float x, float y){
		return RelVel(new Vector3(x, y, 0));
	}
	
	/// <summary>
	/// Rotates rel by the signed angle from world up to upDir; upDir (-1,0) gives 90 degrees, so
	/// (1,0) maps to (0,1).
	/// </summary>
	Vector3 RelToWorld(Vector2 rel){
		//Angle between upDir and normal up
		float theta = Mathf.Acos(upDir.y / Mathf.Sqrt(upDir.x * upDir.x + upDir.y * upDir.y)) * Mathf.Sign(-upDir.x);
		
		return new Vector3(rel.x * Mathf.Cos(theta) - rel.y * Mathf.Sin(theta), rel.x * Mathf.Sin(theta) + rel.y * Mathf.Cos(theta), 0);
	}
	
	Vector3 RelToWorld(Vector3 rel){
		return RelToWorld(new Vector2(rel.x, rel.y));
	}
	
	Vector3 RelToWorld(float x, float y){
		return RelToWorld(new Vector2(x, y));
	}
}
