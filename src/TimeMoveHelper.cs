/*
 * Marks an object moved by a TimeMove and records its offset from that mover, which the circular
 * and periodic formulas add to the mover's position. Start finds the owning TimeMove by walking up
 * through parent helpers and registers with it, or removes itself when the object has no parent.
 * For a player it sets isPlayer. Update then removes the helper after more than five frames
 * without a moving parent, or re-registers it when the parent changes.
 */
using UnityEngine;

public class TimeMoveHelper : MonoBehaviour
{
	public Vector3 lastMovement;
	public TimeMoveHelper playerLookAt;

	GameObject parent;

	public bool hasRigidbody;
	public bool isPlayer;

	Vector3 movedSoFar;

	int counter;

	TimeMove originalTimeMove;

	// Use this for initialization
	void Start ()
	{
		hasRigidbody = gameObject.GetComponent<Rigidbody> () != null;
		if (transform.parent) {
			parent = transform.parent.gameObject;
		}
		if (parent != null) {
			// Z is dropped. For a player less than half its height above the parent's pivot, y is
			// lifted to that height: scale.y 1 and a y difference of 0.2 become 0.5.
			Vector3 posDifference = new Vector3 (transform.position.x - transform.parent.position.x, transform.position.y - transform.parent.position.y, 0);

			if (gameObject.tag == "Player") {
				isPlayer = true;
				if (posDifference.y < transform.localScale.y / 2) {
					posDifference += new Vector3(0f, (transform.localScale.y / 2) - posDifference.y, 0f);
				}
			}

			if (parent.GetComponent<TimeMove> () != null) {
				movedSoFar = parent.GetComponent<TimeMove> ().getMovedSoFar () + posDifference;
			} else if (parent.GetComponent <TimeMoveHelper> () != null) {
				// Under another helper, the full 3D offset is added to that helper's movedSoFar.
				movedSoFar = parent.GetComponent<TimeMoveHelper> ().getMovedSoFar () + transform.position - transform.parent.position;
			}
			originalTimeMove = OriginalTimeMove ();
			if (originalTimeMove) {
				originalTimeMove.AddTimeMoveHelper (this);
			}
		} else {
			Destroy(this);
		}
	}

	void Update() {
		if (isPlayer) {
			if (transform.parent == null || 
			    (transform.parent.gameObject.GetComponent<TimeMove>() == null && transform.parent.gameObject.GetComponent<TimeMoveHelper> () == null)) {
				counter += 1;
				if (counter > 5) {
					Destroy(this);
				}
			} else {
				counter = 0;
				// A rider that has stepped onto another mover's platform moves over to that mover.
				if (transform.parent.gameObject != parent) {
					// OnDestroy unregisters, and Start then recomputes the parent, the offset and
					// the owning mover.
					OnDestroy ();
					Start ();
				}
			}
		}
	}

	void OnDestroy() {
		if (originalTimeMove) {
			originalTimeMove.RemoveTimeMoveHelper (this);
		}
	}

	public void StartingMovement() {
		// Called by TimeMove at each step change.
		movedSoFar = transform.position - getOriginalPosition ();
	}

	public Vector3 getMovedSoFar() {
		return movedSoFar;
	}

	public Vector3 getOriginalPosition () {
		// Follows parent helpers up to the nearest TimeMove.
		if (parent.GetComponent<TimeMove> ()) {
			return parent.GetComponent<TimeMove> ().getOriginalPosition ();
		}
		return parent.GetComponent<TimeMoveHelper> ().getOriginalPosition ();
	}

	public TimeMove OriginalTimeMove () {
		if (parent) {
			if (parent.GetComponent<TimeMove> ()) {
				return parent.GetComponent<TimeMove> ();
			}

			return parent.GetComponent<TimeMoveHelper> ().OriginalTimeMove ();
		}
		return null;
	}
}
