/*
 * A hitbox spawned as a child of a player that runs one attack from the attackType table, chosen
 * by atkNum. Start finds the parent MovementController and the level's PowerupsController, copies
 * the chosen Attack's timing, force and placement into fields through InitAttack, and records
 * punch stats. Update moves punchTimer through a windup, with the collider off and some attacks
 * freezing the player, then an active phase with the collider on, the visual shown and the player
 * boosted, and destroys the object after windup plus active time. A ground pound turns into a
 * landed variant with priority 5 once the player is grounded. OnTriggerStay resolves contacts by
 * comparing priorities, then plays sounds and updates stats on a hit.
 */
using UnityEngine;


public class Punch : MonoBehaviour {
	/// <summary>
	/// Tuning for one attack: windup and active are seconds; changeTime switches to changeOrigin
	/// and changeScale, and -1 turns that off; moveDir is a boost for the player; cooldown and
	/// waitForGrounded go to SetAttackTimer.
	/// </summary>
	[System.Serializable] public class Attack {
		public float windup = 0f;
		public float active = 0.05f;
		public float stunTime = 1f;
		public float force = 10f;
		public bool directional = true;
		public Vector2 forceDir = new Vector2(1, 0);
		public Vector2 origin = new Vector2(0, 0);
		public Vector2 scale = new Vector2(0, 0);
		public GameObject visual;
		
		public float changeTime = -1;
		public Vector2 changeOrigin = new Vector2(0, 0);
		public Vector2 changeScale = new Vector2(0, 0);
		
		public Vector2 moveDir = new Vector2(0, 0);
		public float cooldown = 0;
		public bool waitForGrounded = false;
		public Vector2 visualOrigin = new Vector2(0, 0);
		public Vector2 visualScale = new Vector2(1f, 1f);
	}
	public Attack[] attackType;	

	public float stunTime = 1f;
	public bool hasKnockback = true;
	public float force = 1f;
	public Vector3 forceDir = new Vector3(0, 0, 0);
	public float superPunchStunTime = 2f;
	public float superPunchForce = 2f;
	public Vector3 superPunchForceDir = new Vector3(0, 0, 0);
	public float backwardsPunchForce = 2f;
	public Vector3 backwardsPunchForceDir = new Vector3(0, 0, 0);
	private Vector3 tarLocalPos = Vector3.zero;
	private Vector3 playerPos;
	private float punchTimer = 0;
	private float activeTime = 0.05f;
	/// <summary>
	/// Index into attackType; priority starts equal to it, becomes 5 for a landed ground pound, and
	/// the higher value wins clashes.
	/// </summary>
	public int atkNum = 0;
	public int priority = 0;
	private float windupTime;
	private int playerNum;
	

	public bool showRenderer;
	public GameObject groundPoundVOverride;
	public float groundPoundForceOverride = 1f;
	public Vector2 groundPoundForceDirOverride = new Vector2(0, 0);
	public Vector2 groundPoundVOriginOverride = new Vector2(0, 0);
	public Vector2 groundPoundVScaleOverride = Vector2.one;
	public GameObject particle;
	public GameObject ghost;
	private bool frozen;
	private PowerupsController powerupController;
	/// <summary>
	/// Seconds both players are frozen after a successful hit; 0 turns this off.
	/// </summary>
	public float impactFreeze = 0f;

	//Graphics
	private GameObject currVisual;
	private MovementController playerController = null;
	private MovementController tauntedPlayer; //the player this hit caught taunting, counted by UpdatePunchStats

	//Physics
	private new Collider collider;
	private new Rigidbody rigidbody;

	// Use this for initialization
	private void Start () {
		GameObject levelManager = GameObject.Find("_LevelManager");
		collider = GetComponent<Collider>();
		rigidbody = GetComponent<Rigidbody>();
		if (levelManager) {
			powerupController = levelManager.GetComponent<PowerupsController>();
		}
		playerPos = transform.parent.position;
		playerController = ((MovementController)transform.parent.GetComponent(typeof(MovementController)));
		// Must run before the placement below, because it fills tarLocalPos and the timing fields.
		InitAttack();

		//Start-up Particles & Ghosting
		if (atkNum == 2) {
			SoundManager.PlayCombat(6);
			if (NetworkManager.playersIControl[playerNum])StatTracker.ModStat("numButtpoundsDone", 1);
		}
		

		// With a windup the collider starts off and Update turns it on later; with none the boost
		// is applied here for activeTime.
		if (windupTime > 0) {
			collider.enabled = false;
		} else {
			if (attackType[atkNum].moveDir != Vector2.zero && playerController) {
				playerController.ForceBoost(attackType[atkNum].moveDir, activeTime);
			}
		}
		
		// tarLocalPos keeps its y and z and has its x multiplied by GetLookingRight(); for example
		// origin (1, 0.5, 0) with -1 becomes (-1, 0.5, 0).
		transform.localPosition = Vector3.Scale(tarLocalPos, Vector3.right * playerController.GetLookingRight() + Vector3.up + Vector3.forward);
		GameManager gameManager = GameManager.instance;
		if (NetworkManager.playersIControl[playerNum])StatTracker.ModStat("numPunch", 1);
		gameManager.playerStats[playerNum].numPunch++;
	}
	
	// Update is called once per frame
	private void Update () {
		if (!frozen) {
			transform.localPosition = Vector3.Scale(tarLocalPos, Vector3.right * playerController.GetLookingRight() + Vector3.up + Vector3.forward);
			
			// An airborne ground pound, still at priority 2 with its collider on, does not age, so
			// it lasts until it lands and becomes priority 5.
			if (!(atkNum == 2 && priority == 2 && collider.enabled))punchTimer += Time.deltaTime;
			
			//Transform to other type of attack
			if (punchTimer >= windupTime) {
				// The switch happens once changeTime has passed, when one is set, or when a ground
				// pound's player is grounded.
				if ((punchTimer >= attackType[atkNum].changeTime && attackType[atkNum].changeTime != -1) ||
				(atkNum == 2 && playerController && playerController.GetGrounded())) {
					// The visual is moved to the player during the rescale so this object's new
					// localScale does not stretch it, then reattached at 350.
					if (transform.parent && currVisual) {
						currVisual.transform.parent = transform.parent;
					}
					tarLocalPos = attackType[atkNum].changeOrigin;
					transform.localPosition = Vector3.Scale(tarLocalPos, Vector3.right * playerController.GetLookingRight() + Vector3.up + Vector3.forward);
					transform.localScale = Vector3.Scale(attackType[atkNum].changeScale, Vector2.right * playerController.GetLookingRight() + Vector2.up) + Vector3.forward;
					//Groundpound On Ground Check
					if (atkNum == 2 && priority != 5) {
						priority = 5;
						SetVisual();
						// Landing during the windup skips the rest of it.
						if (punchTimer < windupTime) {
							punchTimer = windupTime;
						}
						//Override force stuffs
						force = groundPoundForceOverride;
						forceDir = groundPoundForceDirOverride;
						//Move the visual regardless
					}
					if (currVisual != null) {
						currVisual.transform.parent = transform;
						currVisual.transform.localRotation = Quaternion.identity;
					}
				}
			}
			
			//Wind-up
			if (punchTimer < windupTime) {
				// Ground pound, uppercut and charge hold the player in place for the whole windup.
				if ((atkNum == 2 || atkNum == 3 || atkNum == 4) && playerController) {
					playerController.Freeze(windupTime);
				}
			}
			//Start
			else if (punchTimer >= windupTime && !collider.enabled) {
				collider.enabled = true;
				// A ground pound grounded as its windup ends already got its landed visual above.
				if (priority != 5)SetVisual();
				if (attackType[atkNum].moveDir != Vector2.zero && playerController) {
					// Boost length: activeTime, minus 0.1 for a charge, plus 6 for a ground pound;
					// with activeTime 0.3 that is 0.2 and 6.3.
					playerController.ForceBoost(attackType[atkNum].moveDir, activeTime - (atkNum == 4 ? 1 : 0) * 0.1f + (atkNum == 2 ? 1:0) * 6);
				}
				if (atkNum == 2 || atkNum == 3 || atkNum == 4) {
					if (playerController) {
						playerController.Unfreeze();
					}
				}
			}
			//End
			if (punchTimer >= windupTime + activeTime) {
				Destroy(gameObject);
			}
		}
	}

	public void FixedUpdate () {
		//To combat sleeping when not on the last frame of the windup
		rigidbody.WakeUp();
	}
	
	/// <summary>
	/// Despite the name this sets the owner's player number, used for stats, hits and telling own
	/// from enemy colliders; Start reads it, so it is 0 there unless set first.
	/// </summary>
	public void setColor(int newPlayerNum) {
		playerNum = newPlayerNum;
	}

	/// <summary>
	/// Stops the timers in Update and pauses the visual's animator; Unfreeze resumes both.
	/// </summary>
	public void Freeze () {
		frozen = true;
		if (currVisual && currVisual.GetComponent<Animator>()) {
			currVisual.GetComponent<Animator>().speed = 0f;
		}
	}
	
	public void Unfreeze () {
		frozen = false;
		if (currVisual && currVisual.GetComponent<Animator>()) {
			currVisual.GetComponent<Animator>().speed = 1f;
		}
	}
	
	public GameObject GetVisual () {
		return currVisual;
	}

	/// <summary>
	/// An atkNum outside the table falls back to 0. The scale's x is mirrored by facing, and adding
	/// forward sets z to 1 because scale only has x and y.
	/// </summary>
	private void InitAttack () {
		if (atkNum < attackType.Length && atkNum >= 0) {
			windupTime = attackType[atkNum].windup;
			activeTime = attackType[atkNum].active;
			stunTime = attackType[atkNum].stunTime;
			force = attackType[atkNum].force;
			forceDir = attackType[atkNum].forceDir;
			tarLocalPos = attackType[atkNum].origin;
			transform.localScale = Vector3.Scale(attackType[atkNum].scale, Vector2.right * playerController.GetLookingRight() + Vector2.up) + Vector3.forward;
			if (playerController) {
				playerController.SetAttackTimer(attackType[atkNum].cooldown, attackType[atkNum].waitForGrounded);
			}
			priority = atkNum;
		} else {
			atkNum = 0;
			InitAttack();
		}
		
		if (atkNum == 0) {
			GetComponent<Renderer>().material.color = Color.red;
		} else if (atkNum == 1) {
			GetComponent<Renderer>().material.color = Color.yellow;
		} else if (atkNum == 2) {
			GetComponent<Renderer>().material.color = Color.green;
		} else if (atkNum == 3) {
			GetComponent<Renderer>().material.color = Color.blue;
		} else if (atkNum == 4) {
			GetComponent<Renderer>().material.color = Color.magenta;
		}
	}

	/// <summary>
	/// Runs every physics step for each overlapping collider; success and tauntedPlayer are reset
	/// on each call.
	/// </summary>
	private void OnTriggerStay (Collider other) {
		bool success = false;
		tauntedPlayer = null;
		
		//Punches
		if (other.name.Contains("Punch") && other.transform.parent != null) {
			MovementController tempPlayer = ((MovementController)other.transform.parent.GetComponent(typeof(MovementController)));
			if (tempPlayer && tempPlayer.playerNum != playerNum) {
				Punch otherPunch = other.GetComponent<Punch>();
				if (otherPunch && priority >= otherPunch.priority) {
					success = HitPlayer(tempPlayer);
				} else {
					Destroy(gameObject);
				}
			}
		}
		
		//Omnidirectional players
		else if (other.tag == "Player") {
			MovementController tempPlayer = other.GetComponent<MovementController>();
			if (tempPlayer && tempPlayer.playerNum != playerNum) {
				// -1 means the target has no attack out, so it is always hit.
				if (tempPlayer.GetCurrPunch() == -1) {
					success = HitPlayer(tempPlayer);
				} else if (priority >= tempPlayer.GetCurrPunch()) {
					success = HitPlayer(tempPlayer);
				} else {
					Destroy(gameObject);
				}
			}
		}
		
		//Destructibles
		if (other.tag == "Breakable") {
			Ball ballController = (Ball)other.GetComponent(typeof(Ball));
			if (ballController != null) {
				ballController.damage();
				success = true;
				ShowParticles(other, Color.black);
			}
		}
		
		if (other.tag == "Powerup") {
			if (other.GetComponent<PowerupBox>().punchable) {
				success = true;
				if (other != null) {
					other.GetComponent<PowerupBox>().TakeAPowerup(playerNum);
				}
				ShowParticles(other, Color.black);
			}
		}

		//Checkpoints
		if (other.GetComponent<Breakable>() != null && CheckShield(other.gameObject)) {
			success = other.GetComponent<Breakable>().Hit(1, priority, playerNum);
			if (success)ShowParticles(other, Color.black);
		}

		//TriggerScripts
		if (other.GetComponent<TriggerScript>() != null) {
			other.GetComponent<TriggerScript>().Hit();
		}

		//Physics
		if (other.tag == "Physics" && other.tag != "Player") {
			success = true;
			if (attackType[atkNum].directional) {
				other.GetComponent<Rigidbody>().velocity = Vector2.Scale(forceDir.normalized * force, new Vector2(Mathf.Sign(transform.parent.localScale.x), 1));				
			} else {
				other.GetComponent<Rigidbody>().velocity = Vector2.Scale(forceDir.normalized * force, new Vector2(Mathf.Sign(other.transform.position.x - transform.position.x), 1));
			}
		}
		
		// A landed ground pound plays no hit sound here; its sound played from SetVisual.
		if (success) {
			//Play sound
			if (powerupController && powerupController.extraPunch[playerNum]) {
				SoundManager.Play("Powerup/SuperPunch", true, -0.1f);
			} else if (priority != 5) {
				SoundManager.Play("Player/Combat/PunchHit", true, -0.1f);
			}
			UpdatePunchStats(other.tag, tauntedPlayer);
		}
	}

	private bool HitPlayer (MovementController tempPlayer) {
		// Offline, or only on the instance that owns the attacker, so a hit is applied once.
		if (tempPlayer && (NetworkManager.instance == null || playerController.photonView.isMine)) {
			bool success;
			tauntedPlayer = tempPlayer.GetTaunting() ? tempPlayer : null; //read before Hit ends the taunt
			//Hit
			//Priorities: 0-punch 1-superPunch 2-groundpound 3-upwardsPunch 4-charge 5-aerialGroundPound
			if (attackType[atkNum].directional) {
				// The third argument packs attacker and attack as playerNum * 6 + priority, six
				// values per player; player 2 landing an uppercut (priority 3) sends 15. The last
				// flag is true only for atkNum 3.
				success = tempPlayer.Hit(stunTime, Vector2.Scale(forceDir.normalized * force, new Vector2(playerController.GetLookingRight(), 1)), playerNum * 6 + priority, atkNum == 3);
			} else {
				// Non-directional attacks push the target horizontally away from the punch,
				// measured in the target's own frame through RelVel.
				success = tempPlayer.Hit(stunTime, Vector2.Scale(forceDir.normalized * force, new Vector2(Mathf.Sign(tempPlayer.RelVel(tempPlayer.transform.position - transform.position).x), 1)), playerNum * 6 + priority, atkNum == 3);
			}
			
			//Freeze
			if (impactFreeze > 0 && success) {
				tempPlayer.Freeze(impactFreeze, true);
				if (playerController) {
					playerController.Freeze(impactFreeze, true);
				}
			}
			
			//Other Misc stuff
			if (success) {
				PowerupHandler(tempPlayer);

				//Hitsparks
				ShowParticles(tempPlayer.collider, tempPlayer.playerColor);
			}
			return success;
		}
		return false;
	}

	/// <summary>
	/// An invulnerable attacker always gets through. Otherwise any active shield child blocks when
	/// the angle between the direction from the target's center to the shield and the direction to
	/// this punch's root is under shieldAngle degrees.
	/// </summary>
	private bool CheckShield (GameObject target) {
		if (playerController.IsInvuln()) {
			return true;
		}
		HitPlayer[] hitPlayers = target.GetComponentsInChildren<HitPlayer>();
		for (int i = 0; i < hitPlayers.Length; i++) {
			HitPlayer checkpointShield = hitPlayers[i];
			if (checkpointShield.isShield && checkpointShield.shieldActive) {
				if (Vector3.Angle(checkpointShield.GetComponent<Collider>().bounds.center - target.GetComponent<Collider>().bounds.center, transform.root.position - target.GetComponent<Collider>().bounds.center) < checkpointShield.shieldAngle) {
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// With the owner's super punch powerup, a hit also triggers SuperPunch from the position
	/// recorded in Start and counts super stats.
	/// </summary>
	private void PowerupHandler (MovementController tempPlayer) {
		//Super Punch
		if (powerupController && powerupController.extraPunch[playerNum] && tempPlayer) {
			tempPlayer.SuperPunch(playerPos, false);
			UpdatePunchStats("Player", tempPlayer, true);
		}
	}

	private void ShowParticles (Collider other, Color color) {
		// Spawned halfway between the two objects, 5.5 units toward negative z and jittered up to
		// 0.5 in x and y.
		Instantiate(particle, ((other.transform.position + transform.position)/2) - Vector3.forward * 5.5f + Vector3.right * Random.Range(-0.5f, 0.5f) + Vector3.up * Random.Range(-0.5f, 0.5f), Quaternion.identity);
	}

	/// <summary>
	/// Super hits count for the attacker and the victim. Normal hits always add numPunchLanded;
	/// StatTracker is updated only for locally controlled players, per attack type for players or
	/// enemies, and with the taunt count when other is set.
	/// </summary>
	private void UpdatePunchStats (string hitTag = "", MovementController other = null, bool super = false) {
		GameManager gameManager = (GameManager)GameManager.instance.GetComponent(typeof(GameManager));
		if (super) {
			if (NetworkManager.playersIControl[playerNum]){StatTracker.ModStat("numSuperPunch", 1); Debug.Log("SUPERPUNCH");}
			gameManager.playerStats[playerNum].numSuperPunch++;
			if (other != null) {
				gameManager.playerStats[other.playerNum].numSuperPunchHit++;
			}
		} else {
			gameManager.playerStats[playerNum].numPunchLanded++;
			if (NetworkManager.playersIControl[playerNum]) {
				if (hitTag == "Player" || hitTag == "Enemy") {
					if (atkNum == 1)StatTracker.ModStat("numPunchLanded", 1);
					if (atkNum == 2)StatTracker.ModStat("numButtpounds", 1);
					if (atkNum == 3)StatTracker.ModStat("numUppercuts", 1);
					if (atkNum == 4)StatTracker.ModStat("numCharges", 1);
				}
				if (other != null){ if(NetworkManager.playersIControl[playerNum])StatTracker.ModStat("numPunchLandedTaunt", 1); gameManager.playerStats[playerNum].numPunchLandedTaunt++;}
			}

		}
	}

	/// <summary>
	/// Replaces any previous visual with the attack's sprite, coloured with the owner's colour at
	/// full alpha.
	/// </summary>
	private void SetVisual () {
		if (currVisual) {
			Destroy(currVisual);
		}
		if (attackType[atkNum].visual) {
			if (priority != 5) {
				//Offset box
				GameObject visualHolder = new GameObject("visualHolder");
				visualHolder.transform.parent = transform;
				// The holder's scale is the inverse of this object's scale, mirrored by facing,
				// times visualScale, so the sprite is not stretched by the hitbox. Hitbox (2, 1,
				// 1) facing 1 with visualScale (1, 1) gives (0.5, 1, 1).
				visualHolder.transform.localScale = Vector3.Scale(new Vector3(1/transform.localScale.x * playerController.GetLookingRight(), 1/transform.localScale.y, 1/transform.localScale.z), new Vector3(attackType[atkNum].visualScale.x, attackType[atkNum].visualScale.y, 1));
				visualHolder.transform.localPosition = Vector3.zero;
				visualHolder.transform.localRotation = Quaternion.identity;
				
				currVisual = Instantiate(attackType[atkNum].visual, Vector3.zero, Quaternion.identity);
				currVisual.transform.parent = visualHolder.transform;
				// visualOrigin is divided by the holder's scale; origin (1, 0) under (0.5, 1, 1)
				// becomes local (2, 0, 0).
				currVisual.transform.localPosition = Vector3.Scale(attackType[atkNum].visualOrigin, new Vector3(1/visualHolder.transform.localScale.x, 1/visualHolder.transform.localScale.y, 1/visualHolder.transform.localScale.z));
				currVisual.transform.localRotation = Quaternion.identity;
				currVisual.transform.localScale = Vector3.one;
				if (atkNum == 2) {
					currVisual.transform.localRotation = Quaternion.LookRotation (Vector3.forward, Vector3.right);
				} else if (atkNum == 3) {
					// The uppercut sprite's up axis is moveDir turned 90 degrees counterclockwise.
					currVisual.transform.localRotation = Quaternion.LookRotation (Vector3.forward, new Vector3(-attackType[atkNum].moveDir.y, attackType[atkNum].moveDir.x, 0));
				}
				
				
			} else {
				// The landed ground pound visual is left unparented in world space, turned to the
				// player's up direction and offset through RelToWorld.
				currVisual = Instantiate(groundPoundVOverride, Vector3.zero, Quaternion.identity);
				currVisual.transform.rotation = Quaternion.LookRotation (Vector3.forward, playerController.GetUpDir());
				currVisual.transform.localPosition = playerController.RelToWorld(groundPoundVOriginOverride) + transform.position;
				currVisual.transform.localScale = new Vector3(groundPoundVScaleOverride.x, groundPoundVScaleOverride.y, 1);
			}
			SoundManager.PlayCombat(priority);
			SpriteRenderer currSprite = currVisual.GetComponent<SpriteRenderer>();
			if (playerController) {
				currSprite.color = playerController.playerColor;
			}
			currSprite.color = new Color(currSprite.color.r, currSprite.color.g, currSprite.color.b, 1);
			if (priority != 5) {
				currVisual.transform.localPosition -= Vector3.forward * 2.6f;
			} else {
				currVisual.transform.localPosition -= Vector3.forward * 5.2f;
				// Dropping the reference leaves this visual in place after the hitbox is destroyed
				// and keeps later SetVisual, Freeze and Update calls from touching it.
				currVisual = null;
			}
		}
	}

	private int BoolToInt (bool tempBool) {
		if (tempBool)return 1;
		return 0;
	}
}
