using UnityEngine;
using System.Collections;

/// <summary>
/// Health-based hittable object. A hit is accepted only when active, not invulnerable and of an
/// allowed type; health at or below zero starts the kill path.
/// </summary>
public class Breakable : MonoBehaviour
{
	//Public control variables
	public bool active = true; //indicates whether the object can take damage
	public int health = 1; //number of hits the object can take before being destroyed
	public float invulnTime = 0.5f; //time after being hit the object will be protected from additional damage
	public float startInvuln = 0f; //time the object will be invulnerable for after being created
	public float flickerSpeed = 0.1f; //speed at which the object flickers between active and unactive while invulnerable
	public float waitOnHit = 0f; //time a chaser will wait after being hit
	public Vector3 forceOverride = Vector3.zero; //velocity given to this object when hit (zero means it is left unchanged)
	/// <summary>
	/// Each digit 0-5 in the string is matched as a character, so "13" accepts types 1 and 3.
	/// </summary>
	public string onlyAffectedBy = ""; //type identifer of hit that can damage the object ("" or values below 0 means the object can interact with all hits, this is also true of values over 5)
	public GameObject[] destroyAlso = new GameObject[0]; //list of objects that are destroyed when this object is destroyed
	public GameObject[] spawnOnDeath = new GameObject[0]; //list of objects that are spawned when this object is destroyed
	public GameObject hitEffect; //object thats spawned when this gameObject is hit
	public Color forceColor = Color.clear; //colour to set the breakable to (clear to ignore)
	public Chaser chaser; //chaser script to inform when this breakable is hit
	public bool triggerHit = true; //indicates whether the hit ability is used
	public bool useBossDeath = true; //indicates if this breakable should use boss death
	public SkeletonAnimation animation; //animation object to play death animation on, delays destruction if this is set
	public Renderer targetRenderer; //renderer that handles blinking
	public Boss boss; //boss object
	public string bounceSound = ""; //sound that plays when an object bounces off the top of this object
	public string killSound = ""; //sound that plays when the object is destroyed
	public string hitSound = ""; //sound that plays when this object is hit
	public bool hitFromAbove = false; //true if the object can only be hit from above
	public float aboveAngle = 45f; //angle from directly above that the player can stand on
	public Vector3 upDir = Vector3.up; //direction of this object for hit from above
	public bool justBounce = false; //true if hit just bounces the object (for use with nobreak objects to make the platform elastic)
	public float bounceForce = 8; //speed a player is propelled after hitting the top of this object
	public bool isCounted = false; //true if the object is worth counts
	Counter counter = null; //counter object
	//private control variables
	float invulnTimer = 0f; //current timer to becoming vulnerable again
	float flickerTimer = 0f; //current flicker timer
	HitPlayer hitPlayer; //HitPlayer component
	int networkNum = -1; //id of this object in the network manager
	NetworkAide networkAide;
	Rigidbody myRigidbody;
	Collider myCollider;

	// Use this for initialization
	void Start ()
	{
		// Zero or negative startInvuln leaves the object vulnerable from the first frame.
		if (startInvuln > 0)
		{ //set the invulnTime value to startInvuln so the object starts invulnerable
			invulnTimer = startInvuln;
		}
		hitPlayer = gameObject.GetComponent<HitPlayer> ();
		// Without a Counter in the scene counting is switched off, so Kill never calls a null
		// counter.
		if (isCounted)
		{
			counter = FindObjectOfType<Counter> ();
			if (counter == null)
			{
				isCounted = false;
			}
		}
		if (targetRenderer == null)
		{
			targetRenderer = GetComponent<Renderer> ();
		}
		if (forceColor != Color.clear)
		{
			SetColor ();
		}
		// waitOnHit is cleared when no Chaser is found, so Hit never writes to a missing chaser.
		if (waitOnHit > 0)
		{ //if the object should make a chaser wait
			if (chaser == null)
			{ //and the chaser isnt already assigned, assign it
				chaser = gameObject.GetComponent<Chaser> ();
				if (chaser == null)
				{ //if the chaser script is still not found, clear waitonhit
					waitOnHit = 0f;
				}
			}
		}

		if (boss == null)
		{
			boss = gameObject.GetComponent<Boss> ();
		}
		myRigidbody = GetComponent<Rigidbody> ();
		myCollider = GetComponent<Collider> ();
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Flicker stops once health reaches zero, so a dying object keeps its last visibility
		// state.
		if (invulnTimer > 0 && health > 0)
		{ //if the object is currently invulnerable
			invulnTimer -= Time.deltaTime;
			flickerTimer -= Time.deltaTime;
			if (flickerTimer <= 0 && flickerSpeed > 0)
			{ //if it is time to flicker
				flickerTimer = flickerSpeed;
				if (targetRenderer != null)
				{ //if a renderer has been specified, toggle its drawing
					targetRenderer.enabled = !targetRenderer.enabled;
				}
			}
			// Forces the renderer back on, since the toggling may have left it hidden when the
			// timer ran out.
			if (invulnTimer <= 0 && targetRenderer != null)
			{ //the invulnerability has just ended
				targetRenderer.enabled = true;
			}
		}
	}

	/// <summary>
	/// The RPC is sent before the local checks, so remote copies apply their own rules.
	/// commandFromAide stops a received command from being re-sent.
	/// </summary>
	public bool Hit (int damage = 1, int type = -1, int player = 0, bool commandFromAide = false)
	{ //called when the object is hit by a hit, returns true if it hurt
		if (NetworkManager.instance && !commandFromAide && networkAide != null)
		{
			networkAide.SendBreakRPC (networkNum,damage,type,player);
		}
		// Type -1 always passes CheckType, so default hits can damage any breakable.
		if (active && invulnTimer <= 0 && CheckType (type))
		{
			health -= damage; //reduce the object's health
			if (hitSound != "")
			{
				SoundManager.Play(hitSound);
			}
			if (boss != null)
			{
				boss.NextSet (true,triggerHit);
			}
			if (myRigidbody != null && forceOverride != Vector3.zero)
			{
				myRigidbody.velocity = forceOverride;
			}

			// invulnTimer is set before the kill check, so a destroyed object ignores further hits
			// until removed.
			invulnTimer = invulnTime; //set the invulnerability timer

			if (hitEffect != null)
			{
				Instantiate (hitEffect, myCollider.bounds.center, Quaternion.identity);
			}
			// Health may go negative when damage exceeds it; any value at or below zero kills.
			if (health <= 0)
			{ //if the object is destroyed
				// With a boss and useBossDeath, the boss handles death and killSound and Kill are
				// skipped.
				if (boss != null && useBossDeath)
				{
					StartCoroutine (boss.Kill ());
				}
				else
				{
					if (killSound != "")
					{
						SoundManager.Play(killSound);
					}
					StartCoroutine (Kill (player));
				}
			}
			if (hitPlayer != null)
			{
				hitPlayer.ForceCooldown (invulnTime);
			}

			if (waitOnHit > 0 && chaser != null)
			{
				chaser.waitTimer = waitOnHit;
			}




			return true;
		}
		else
		{
			return false;
		}
	}

	//main kill function
	public IEnumerator Kill (int player = 0)
	{
		// Stops TimeMove on the root so the object is not moved during the death delay.
		TimeMove tm = transform.root.gameObject.GetComponent<TimeMove> ();

		if (tm != null)
		{
			tm.enabled = false;
		}

		for (int i = 0; i < destroyAlso.Length; i++)
		{ //iterate through all objects in destroyAlso
			if (destroyAlso [i] != null)
			{ //and destroy them
				Destroy (destroyAlso [i]);
			}
		}
		for (int i = 0; i < spawnOnDeath.Length; i++)
		{ //iterate through all objects in spawnOnDeath
			if (spawnOnDeath [i] != null)
			{ //and spawn them
				Instantiate (spawnOnDeath [i], myCollider.bounds.center, Quaternion.identity);
			}
		};
		if (isCounted)
		{
			counter.ModCount (1, player);
		}
		// With an animation, the collider is disabled and destruction waits one second so the
		// death animation can play.
		if (animation != null)
		{ //if an animation component is given
			StatTracker.ModStat ("numKills", 1);
			animation.AnimationName = "Death"; //play the death animation
			myCollider.enabled = false;
			yield return new WaitForSeconds (1);
		}
		else if (NetworkManager.playersIControl [player])
		{
			StatTracker.ModStat ("numBreakables", 1);
		}

		Destroy (gameObject);
	}

	//returns false if the incoming gameobject comes from within a protective shield's angle
	private bool CheckShield (GameObject target)
	{
		// Returns false at the first active shield whose direction from this object is within
		// shieldAngle of the direction to the target.
		HitPlayer[] thingsThatCanProtect = GetComponentsInChildren<HitPlayer> (); //get an array of all HitPlayer script components
		for (int i = 0; i < thingsThatCanProtect.Length; i++)
		{ //iterate through them
			if (thingsThatCanProtect [i].isShield && thingsThatCanProtect [i].shieldActive)
			{ //if they are a shield
				if (Vector3.Angle (thingsThatCanProtect [i].GetComponent<Collider> ().bounds.center - myCollider.bounds.center, target.GetComponent<Collider> ().bounds.center - myCollider.bounds.center) < thingsThatCanProtect [i].shieldAngle)
				{
					return false;
				}
			}

		}
		return true;
	}

	bool CheckType (int type)
	{

		// Empty string or a type outside 0-5 skips filtering. For example, type 7 always passes.
		if (onlyAffectedBy == "" || type < 0 || type > 5)
		{
			return true;
		}

		return onlyAffectedBy.Contains ("" + type);
	}

	//set the colour of the skeleton animation
	void SetColor ()
	{
		// Requires a SkeletonAnimation on the target renderer's object; Start calls this only when
		// forceColor is not clear.
		SkeletonAnimation targetAnimation = targetRenderer.GetComponent<SkeletonAnimation> ();
		targetAnimation.skeleton.R = forceColor.r;
		targetAnimation.skeleton.G = forceColor.g;
		targetAnimation.skeleton.B = forceColor.b;
		targetAnimation.skeleton.A = forceColor.a;
	}

	//detect hitfromabove
	void OnTriggerEnter(Collider other)
	{
		if (active)
		{
			if (other.tag == "Player" && hitFromAbove)
			{ // if It is a player trying to access the object from the acceptable angle
				// Compares the angle between upDir and the offset to the player's position, so
				// with aboveAngle 45 the player must be within a 90 degree cone above.
				if (Vector3.Angle (upDir, other.transform.position - transform.position) <= aboveAngle && invulnTimer <= 0)
				{
					MovementController targetMovement = other.gameObject.GetComponent<MovementController> ();
					// Stunned, boosting or frozen players, or players covered by a shield, neither
					// hit nor bounce.
					if (CheckShield (other.gameObject) && !targetMovement.getStunned () && !targetMovement.GetBoosting () && !targetMovement.GetFrozen ())
					{ //and the object doesnt have a protective shield and hitting doesn't risk breaking something

						if (!justBounce)
						{ //and the object will hurt / move
							Hit (1, -1, targetMovement.playerNum); //do a hit
						}
						else if (hitPlayer != null)
						{ //if the object only bounces, give the player cooldown
							hitPlayer.ForceCooldown (hitPlayer.hitCooldown);
						}

						// Keeps the player's relative horizontal speed and replaces vertical speed
						// with bounceForce.
						other.GetComponent<Rigidbody> ().velocity = targetMovement.RelToWorld (targetMovement.RelVel ().x, bounceForce); //set the player's velocity

						if (bounceSound != "")
						{ //play bounce sound
							SoundManager.Play(bounceSound);
						}

						// Landing on the top restores the player's jumps, as if they had touched
						// ground.
						targetMovement.ResetJumps ();
					}
				}
			}
		}
	}

	/// <summary>
	/// Must be called before hits are mirrored; until then networkAide is null and no RPC is sent.
	/// </summary>
	public void PrepareNetwork (int newNum, NetworkAide newAide)
	{
		networkNum = newNum;
		networkAide = newAide;
	}



}
