/*
 * Moves an object's children through a timed sequence of steps, each lasting its time and using
 * linear, circular, sine or cosine motion plus an optional rotation. TimeMovement holds one step's
 * settings, and the other serializable classes hold each function's parameters. Start adds a
 * TimeMoveHelper to each direct child, and each helper registers itself back through
 * AddTimeMoveHelper. Update advances the shared counter and current step and moves helpers without
 * a rigidbody; FixedUpdate moves helpers with one. Nothing moves until LevelTransition.instance is
 * null.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class TimeMovement
{
	public float time;
	public float rotation;
	public MovementFunction function;
	public LinearMovement linearMovement;
	public CircularMovement circularMovement;
	public SinCosMovement sinCosMovement;
}
[System.Serializable]
public class LinearMovement
{
	public Vector3 direction;
}

[System.Serializable]
public class CircularMovement
{
	public float speed;
	public Vector3 centrePoint;
}
	
[System.Serializable]
public class SinCosMovement
{
	public float speed;
	public float amplitude;
	public float period;
}
public class TimeMove : MonoBehaviour {

	public float easeTime;
	public TimeMovement[] movements;
	public bool makeChild = true;
	public bool loop = true;
	public TimeMove otherTimeMover;

	/// <summary>
	/// Helpers for this mover's children and riders, added in TimeMoveHelper.Start and removed in
	/// its OnDestroy.
	/// </summary>
	List<TimeMoveHelper> timeMoveHelpers = new List<TimeMoveHelper>();
	/// <summary>
	/// Progress through an ease between two linear steps. It resets to 0 when the ease ends, and
	/// Lerp clamps it to 0..1.
	/// </summary>
	float t=0;
	int current;
	/// <summary>
	/// Start sets this to movements.Length, an index past the end, and it stays there until the
	/// first step change.
	/// </summary>
	int previous;
	/// <summary>
	/// Length of the running step, or easeTime while easing.
	/// </summary>
	float currentTime;
	Vector3 currentDirection;
	float currentRotation;
	float counter;
	bool easing = false;
	Vector3 recordedPos;
	/// <summary>
	/// Only ever set to zero, so getMovedSoFar always returns zero.
	/// </summary>
	Vector3 movedSoFar;

	/// <summary>
	/// Start angle of circular motion in radians, measured from straight down to centrePoint and
	/// negated when centrePoint.x is positive.
	/// </summary>
	float angle = 0;

	bool loadingDone = false;

	float moveTime;

	TimeMoveHelper timeMoveHelper;
	Transform child;

	Vector3 previousPos;
	
	// Use this for initialization
	void Start () {
		// Destroy takes effect at the end of the frame, so the rest of Start still runs.
		if (movements.Length == 0) {
			Destroy (this);
		}
		movedSoFar = Vector3.zero;
		
		if (movements != null) {
			foreach (TimeMovement t in movements) {
				// A first step with time 0 becomes infinite, so that step runs forever.
				if (movements [0].time == 0) {
					movements [0].time = float.PositiveInfinity;
				}
			}
			if (movements.Length != 0) {
				currentTime = movements [0].time;
				previous = movements.Length;
				// Example: a centrePoint of (1,0,0) is 90 degrees from down and has a positive x,
				// so angle is -π/2. At counter 0 the circle term is (-1,0,0), which cancels
				// centrePoint and starts the child at its own place.
				angle = Mathf.Deg2Rad * Vector3.Angle (Vector3.down, movements [0].circularMovement.centrePoint);
				if (movements [0].circularMovement.centrePoint.x > 0) 
					angle = -angle;
			}
		}
		// Only direct children get helpers here; each helper registers with this mover in its own
		// Start.
		foreach (Transform child in transform) {
			if(child.GetComponent<TimeMoveHelper>() == null)
				child.gameObject.AddComponent<TimeMoveHelper>();
		}

	
	}
	
	// Update is called once per frame
	void Update () {
		if (loadingDone) {
			// Clips the step so counter lands exactly on currentTime: with currentTime 2, counter
			// 1.99 and deltaTime 0.02, moveTime is 0.01.
			moveTime = counter + Time.deltaTime > currentTime ? currentTime - counter : Time.deltaTime;
			if (movements != null && movements.Length != 0) {
				if (!easing) {
					// At a step change the overflow carries into the next step. current wraps to 0
					// after the last entry, and a non-looping mover disables itself on that wrap.
					if (counter >= currentTime) {
						counter -= currentTime;
						previous = current;
						if (current == movements.Length - 1) {
							current = 0;
							if (!loop)
								this.enabled = false;
						} else {
							current++;
						}
						
						if (movements [current].function == MovementFunction.circular) {
							angle = Mathf.Deg2Rad * Vector3.Angle (Vector3.down, movements [current].circularMovement.centrePoint);
							if (movements [current].circularMovement.centrePoint.x > 0) 
								angle = -angle;
						}
						
						// Easing only blends two linear steps, and only when easeTime is positive.
						if (easeTime > 0 && movements [previous].function == MovementFunction.linear && movements [current].function == MovementFunction.linear) {
							easing = true;
						}
						// Each helper re-bases movedSoFar on its present offset, so the next
						// step's formulas start where this step ended.
						for (int i = 0; i < timeMoveHelpers.Count; i++) {
							timeMoveHelpers [i].StartingMovement ();
						}
					}
				} else if (counter >= easeTime) {
					// The ease ends once counter reaches easeTime, and the leftover time carries
					// into the new step.
					counter -= easeTime;
					easing = false;
					t = 0;
				}
				
				if (easing) {
					// Example: with easeTime 0.5, a 0.1 s frame adds 0.2 to t, blending direction
					// and rotation a fifth of the way.
					t += moveTime / easeTime;
					currentTime = easeTime;
					currentDirection = Vector3.Lerp (movements [previous].linearMovement.direction, movements [current].linearMovement.direction, t);
					currentRotation = Mathf.Lerp (movements [previous].rotation, movements [current].rotation, t);
				} else {
					currentTime = movements [current].time;
					currentDirection = movements [current].linearMovement.direction;
					currentRotation = movements [current].rotation;
				}
				
				counter += moveTime;
				// The clamp leaves counter exactly equal to currentTime at a step's end, which the
				// rotation rounding below tests for.
				if (counter > currentTime) {
					counter = currentTime;
				}
				
				if (otherTimeMover != null) {
					// A linked mover replaces counter with its own, so both follow one clock.
					counter = otherTimeMover.getTime();
				}
				for (int i = 0; i < timeMoveHelpers.Count; i++) {
					timeMoveHelper = timeMoveHelpers [i];
					child = timeMoveHelper.transform;
					// Children with a rigidbody are moved in FixedUpdate instead.
					if (!timeMoveHelper.hasRigidbody) {
						if (currentDirection.magnitude > 0) {
							child.position += currentDirection * moveTime;
						}
						previousPos = child.position;
						if (currentRotation != 0) {
							child.RotateAround (child.position, Vector3.forward, currentRotation * moveTime);
						}
						if (counter == currentTime) {
							// At the exact end of a step, rotation is rounded to tenths of a
							// degree, which removes small errors left by the per-frame rotations.
							child.rotation = Quaternion.Euler (Mathf.Round (child.eulerAngles.x * 10f) / 10f, Mathf.Round (child.eulerAngles.y * 10f) / 10f, Mathf.Round (child.eulerAngles.z * 10f) / 10f);
						}
						// The circular and periodic functions set the position outright from the
						// mover's position, movedSoFar and counter, overwriting the linear move
						// above.
						if (movements [current].function == MovementFunction.circular) {
							child.position = transform.position + timeMoveHelper.getMovedSoFar () + movements [current].circularMovement.centrePoint + new Vector3 (movements [current].circularMovement.centrePoint.magnitude * Mathf.Sin (angle + counter * movements [current].circularMovement.speed / 10), movements [current].circularMovement.centrePoint.magnitude * Mathf.Cos (angle + counter * movements [current].circularMovement.speed / 10), 0);
						} else if (movements [current].function == MovementFunction.sin) {
							// Sine example: period 2 and counter 1.5 give an x offset of 3, and
							// amplitude 4 gives a y of 2·sin(counter·speed/10).
							child.position = transform.position + timeMoveHelper.getMovedSoFar () + new Vector3 (counter * movements [current].sinCosMovement.period, movements [current].sinCosMovement.amplitude * Mathf.Sin (counter * movements [current].sinCosMovement.speed / 10) / 2, 0);
						} else if (movements [current].function == MovementFunction.cos) {
							child.position = transform.position + timeMoveHelper.getMovedSoFar () + new Vector3 (counter * movements [current].sinCosMovement.period, movements [current].sinCosMovement.amplitude * Mathf.Cos (counter * movements [current].sinCosMovement.speed / 10) / 2, 0);
						}
						// Stored so riders standing on this child can copy the same displacement; the
						// linear part is left out, as riders get it in FixedUpdate like rigidbody children.
						timeMoveHelper.lastMovement = child.position - previousPos;
					}
				}
			}
		} else {
			// Movement waits until LevelTransition.instance is null.
			loadingDone = LevelTransition.instance == null;
		}
	}

	void FixedUpdate() {
		if (loadingDone) {
			// Same clipping with fixedDeltaTime. counter and current advance only in Update, so
			// they are read here as Update left them.
			moveTime = counter + Time.fixedDeltaTime > currentTime ? currentTime - counter : Time.fixedDeltaTime;
			if (movements != null && movements.Length != 0) {
				for (int i = 0; i < timeMoveHelpers.Count; i++) {
					timeMoveHelper = timeMoveHelpers [i];
					child = timeMoveHelper.transform;
					if (timeMoveHelper.hasRigidbody) {
						if (currentDirection.magnitude > 0) {
							child.position = child.position + (currentDirection * moveTime);
						}
						// Player rigidbodies get only the linear move; rotation and the periodic
						// functions are skipped for them.
						if (!timeMoveHelper.isPlayer) {
							if (currentRotation != 0) {
								child.RotateAround (child.position, Vector3.forward, currentRotation * moveTime);
							}
							if (counter == currentTime) {
								child.rotation = Quaternion.Euler (Mathf.Round (child.eulerAngles.x * 10f) / 10f, Mathf.Round (child.eulerAngles.y * 10f) / 10f, Mathf.Round (child.eulerAngles.z * 10f) / 10f);
							}
							previousPos = child.position;
							if (movements [current].function == MovementFunction.circular) {
								child.position = transform.position + timeMoveHelper.getMovedSoFar () + movements [current].circularMovement.centrePoint + new Vector3 (movements [current].circularMovement.centrePoint.magnitude * Mathf.Sin (angle + counter * movements [current].circularMovement.speed / 10), movements [current].circularMovement.centrePoint.magnitude * Mathf.Cos (angle + counter * movements [current].circularMovement.speed / 10), 0);
							} else if (movements [current].function == MovementFunction.sin) {
								child.position = transform.position + timeMoveHelper.getMovedSoFar () + new Vector3 (counter * movements [current].sinCosMovement.period, movements [current].sinCosMovement.amplitude * Mathf.Sin (counter * movements [current].sinCosMovement.speed / 10) / 2, 0);
							} else if (movements [current].function == MovementFunction.cos) {
								child.position = transform.position + timeMoveHelper.getMovedSoFar () + new Vector3 (counter * movements [current].sinCosMovement.period, movements [current].sinCosMovement.amplitude * Mathf.Cos (counter * movements [current].sinCosMovement.speed / 10) / 2, 0);
							}
							timeMoveHelper.lastMovement = child.position - previousPos;
						}
					}
				}

				// A second pass, so rigidbody platforms have stored this step's lastMovement
				// before the players copy it.
				for (int i = 0; i < timeMoveHelpers.Count; i++) {
					timeMoveHelper = timeMoveHelpers [i];
					child = timeMoveHelper.transform;
					if (timeMoveHelper.isPlayer) {
						if (timeMoveHelper.playerLookAt) {
							child.position += timeMoveHelper.playerLookAt.lastMovement;
						}
					}
				}
			}
		} else {
			loadingDone = LevelTransition.instance == null;
		}
	}

	/// <summary>
	/// TimeMoveHelper adds its own offset to this value.
	/// </summary>
	public Vector3 getMovedSoFar() {
		return movedSoFar; 
	}
	public Vector3 getOriginalPosition() {
		return transform.position; 
	}
	public float getTime() {
		return counter;
	}

	/// <summary>
	/// Duplicates are not checked, so a helper added twice is moved twice per frame.
	/// </summary>
	public void AddTimeMoveHelper(TimeMoveHelper newTimeMoveHelper) {
		timeMoveHelpers.Add (newTimeMoveHelper);
	}

	public void RemoveTimeMoveHelper(TimeMoveHelper oldTimeMoveHelper) {
		timeMoveHelpers.Remove (oldTimeMoveHelper);
	}
}
