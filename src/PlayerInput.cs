/*
 * Reads one player's controller input each frame through InputParser and turns it into
 * MovementController calls for walking, jumping, punches and taunts. Start binds to the
 * MovementController on the same object; when no NetworkManager instance exists it also uses that
 * controller's player number as the input slot. In networked play only the instance whose
 * photonView is its own acts, and its slot comes from SetLocalNum. On the first active frame
 * CheckChallenges reads scene objects that can cap jumps, force constant running or flip controls
 * on a timer through the shaken flag. Input is ignored while the time scale is near zero and for a
 * short delay after spawning.
 */
using UnityEngine;

public class PlayerInput : MonoBehaviour {
	private MovementController moveCont;

	/// <summary>
	/// Minimum seconds between accepted jump presses; jumpTimer is set to this on each press and
	/// counted down.
	/// </summary>
	public float jumpCooldown = 0.05f;

	public bool disableControl;

	/// <summary>
	/// In hold mode a charged Punch(4) fires when the button is released after being held longer
	/// than holdTime; otherwise it fires on a second press landing inside doubleTapWindow (x = min,
	/// y = max seconds) after punchTimer.
	/// </summary>
	public bool holdMode = true;
	public float holdTime = 0.5f;
	private float punchTimer = 0f;
	public Vector2 doubleTapWindow = new Vector2(0.1f, 0.5f);
	private Vector2 currAxis = Vector2.zero;
	/// <summary>
	/// Tap mode only: the double tap counts as a charge only if |horizontal| is above 0.2.
	/// </summary>
	public bool chargeNeedsHorizontal;
	public bool rotateInputWithUp;

	public int playerNum;
	/// <summary>
	/// Stays -1 until Start sets it offline or SetLocalNum sets it.
	/// </summary>
	private int localNum = -1;

	private float controlDelay = 0.5f;

	private float jumpTimer = 0f;

	private bool shaken = false;

	private bool challengesChecked = false;

	/// <summary>
	/// -1 allows unlimited jumps, 0 blocks them, a positive value is counted down per jump.
	/// </summary>
	private int jumpLimit = -1;
	/// <summary>
	/// 0 leaves running to the stick; -1 or 1 forces that horizontal direction.
	/// </summary>
	private int infiniteRunner = 0;
	private float shakenTimer = -1f;
	/// <summary>
	/// x is the normal phase length and y the inverted phase length; the zero vector turns the
	/// cycle off.
	/// </summary>
	private Vector2 shakenTimes = Vector2.zero;

	/// <summary>
	/// Shared by all instances and decremented in every instance's Update, so with several players
	/// it drains several steps per frame while it blocks taunts.
	/// </summary>
	public static int noTaunting = 0;

	// Use this for initialization
	private void Start () {
		moveCont = (MovementController)GetComponent(typeof(MovementController));
		playerNum = moveCont.playerNum;

		if (NetworkManager.instance == null) {
			localNum = playerNum;
		}
	}
	
	// Update is called once per frame
	private void Update () {
		if (noTaunting > 0) {
			noTaunting--;
		}
		if (Time.timeScale > 0.02f) {
			if (NetworkManager.instance == null || moveCont.photonView.isMine) {
				// Replaces playerNum with the local slot each frame so InputParser reads this
				// machine's controller.
				if (NetworkManager.instance != null && localNum != playerNum) {
					playerNum = localNum;
				}

				if (!challengesChecked) {
					CheckChallenges();
				}

				if (controlDelay > 0) {
					controlDelay -= Time.deltaTime;
				} else if (!disableControl) {
					//Walk
					if (!rotateInputWithUp) {
						currAxis.Set(InputParser.GetHorizontal(playerNum), InputParser.GetVertical(playerNum));
					} else {
						currAxis = moveCont.RelVel(InputParser.GetHorizontal(playerNum), InputParser.GetVertical(playerNum));
					}
					Vector3 dir = Vector3.zero;
					// Only the horizontal axis moves the player; a forced run direction replaces
					// it with a vector of length 1.
					if (infiniteRunner == 0) {
						dir = new Vector3(currAxis.x, 0, 0);
					} else {
						dir = Vector3.right * infiniteRunner;
					}

					dir *= (shaken)?-1:1;
					// Deadzone: a stick x of 0.2 counts as standing still, 0.3 moves.
					if (dir.magnitude > 0.25f) {
						moveCont.move(dir);
						moveCont.setMoving(dir.x);
					} else {
						moveCont.setMoving(0);
					}
			
					//Jump
					if (InputParser.GetJumpDown(playerNum) && jumpTimer <= 0f) {
						jumpTimer = jumpCooldown;
						if (jumpLimit != 0) {
							moveCont.jump();
							
							if (jumpLimit > 0)jumpLimit--;
						}
					}
					if (jumpTimer > 0f) {
						jumpTimer -= Time.deltaTime;
					}
					if (InputParser.GetJumpUp(playerNum) || disableControl) {
						moveCont.jump(false);
					}
			
					//Attack
					//Taps
					if (holdMode) {
						// Release decides the punch: held 0.6 s with holdTime 0.5 gives Punch(4);
						// a shorter hold with vertical above 0.4 gives 3 (up) or 2 (down);
						// otherwise the default punch.
						if (InputParser.GetPunchUp(playerNum)) {
							if (Time.timeSinceLevelLoad - punchTimer > holdTime) {
								moveCont.Punch(4);
							} else if (Mathf.Abs(currAxis.y) > 0.4f) {
								if (currAxis.y > 0) {
									moveCont.Punch(3);
								} else {
									moveCont.Punch(2);
								}
							} else {
								moveCont.Punch();
							}
						}
						// Checked after the release so a press always stamps the start time for
						// the next release.
						if (InputParser.GetPunchDown(playerNum)) {
							punchTimer = Time.timeSinceLevelLoad;
						}
					} else {
						if (InputParser.GetPunchDown(playerNum)) {
							// Example with window (0.1, 0.5): a plain punch stamped at 5.0 and a
							// second press at 5.3 gives a charge. punchTimer goes back to 0 so a
							// third press measures from level start and does not chain.
							if ((Time.timeSinceLevelLoad - punchTimer >= doubleTapWindow.x && Time.timeSinceLevelLoad - punchTimer <= doubleTapWindow.y)
							&& (!chargeNeedsHorizontal || Mathf.Abs(currAxis.x) > 0.2f)) {
								punchTimer = 0;
								moveCont.Punch(4);
							} else if (Mathf.Abs(currAxis.y) > 0.4f) {
								if (currAxis.y > 0) {
									moveCont.Punch(3);
								} else {
									moveCont.Punch(2);
								}
							} else {
								//Check whether the last punch is over
								if (moveCont.GetAttackTimer() <= 0f) {
									punchTimer = Time.timeSinceLevelLoad;
								}
								moveCont.Punch();
							}
						}
					}

					//Taunts
					if (InputParser.GetTauntDown(playerNum) && noTaunting == 0) {
						if (currAxis.y < -0.1f) {
							moveCont.Taunt(1);
						} else {
							moveCont.Taunt(1);
						}
					}
					
				} else if (disableControl) {
					moveCont.setMoving(0);
				}

				//Shakenness Challenge
				if (shakenTimes != Vector2.zero) {
					shakenTimer -= Time.deltaTime;
					if (shakenTimer <= 0f) {
						if (shaken) {
							shaken = false;
							shakenTimer = shakenTimes.x;
						} else {
							shaken = true;
							shakenTimer = shakenTimes.y;
						}
					}
				}
			}
		}
	}
	
	public void ShakeControls () {
		shaken = true;
	}
	
	public void NormalControls () {
		shaken = false;
	}
	
	public void DebugOn () {
		
	}
	
	public void DebugOff () {
		
	}

	public void SetLocalNum (int newLocal) {
		// Values outside 0 to 8 are ignored and the old slot is kept.
		if (newLocal >= 0 && newLocal <= 8) {
			localNum = newLocal;
		}
	}
	
	public int GetLocalNum () {
		return localNum;
	}

	/// <summary>
	/// Runs once; each challenge is found by object name and its component supplies the value, with
	/// runDir clamped to -1..1.
	/// </summary>
	private void CheckChallenges () {
		GameObject challenge = GameObject.Find("JumpLimit");
		if (challenge != null) {
			jumpLimit = challenge.GetComponent<JumpLimit>().jumpLimit;
			challenge = null;
		}
		challenge = GameObject.Find("InfiniteRunner");
		if (challenge != null) {
			infiniteRunner = Mathf.Clamp(challenge.GetComponent<InfiniteRunner>().runDir, -1, 1);
			challenge = null;
		}
		challenge = GameObject.Find("ForceShaken");
		if (challenge != null) {
			shakenTimes = challenge.GetComponent<ForceShaken>().shakenFrequency;
			shakenTimer = shakenTimes.x;
			challenge = null;
		}
		
		challengesChecked = true;
	}
}
