/*
 * Launches players and objects tagged Breakable by replacing their rigidbody velocity while they
 * touch this spring, through either a collision or a trigger. A launch needs isInstant set and the
 * other object's position within maxIncomingAngle of the spring's up axis. The direction comes
 * from the first enabled option among contact normals, collider centres and the spring's up axis;
 * otherwise appliedForce is used as set. Update clears the animator's bounce flag after launches
 * stop and counts down the delay that playSound uses to limit the bounce sound.
 */
using UnityEngine;

public class SpringJump : MonoBehaviour {

	public Vector3 appliedForce;
	public float maxIncomingAngle = 90;
	public bool isInstant;
	public float stasisLength;
	public string bounceSound = "Environment/Springboard";
	public bool bouncePlayer = true;
	public bool useNormal;
	public bool useOrigin;
	public bool useUp;
	
	Animator springAnimator;
	bool wasBouncing = false;
	float soundDelay = 0;
	Collider myCollider;

	// Use this for initialization
	void Start () {
		if (GetComponent<Animator>()) {
			springAnimator = GetComponent<Animator>();
		}
		myCollider = GetComponent<Collider> ();
	}
	
	// Update is called once per frame
	void Update () {
		if (springAnimator != null) {
			// A launch sets wasBouncing and the next Update consumes it, so the bounce flag is
			// cleared only on an Update with no launch since the one before.
			if (wasBouncing) {
				wasBouncing = false;
			} else {
				springAnimator.SetBool("bounce", false);
			}
		}
		if (soundDelay > 0) {
			soundDelay -= Time.deltaTime;
		}
	}

	void OnCollisionEnter (Collision collision)
	{
	}

	void OnCollisionStay(Collision collision)
	{
		if (isInstant && Vector3.Angle (transform.up, collision.gameObject.transform.position - transform.position) < maxIncomingAngle) {
			if (useNormal) {
				Vector3 normalVector = Vector3.zero;
				foreach (ContactPoint contact in collision.contacts) {
					// The negated contact normals are summed and normalised. Only appliedForce's
					// magnitude is kept, and the field is overwritten, so the chosen direction
					// stays in place for later launches.
					normalVector -= contact.normal;
				}
				appliedForce = normalVector.normalized * appliedForce.magnitude;
			} else if (useOrigin) {
				appliedForce = Vector3.Normalize (collision.collider.bounds.center - myCollider.bounds.center) * appliedForce.magnitude;
			} else if (useUp) {
				appliedForce = transform.up * appliedForce.magnitude;
			}
			if (collision.gameObject.tag == "Player") {
				// Velocity is replaced rather than added to, so the launch speed does not depend
				// on how the object arrived.
				collision.rigidbody.velocity = appliedForce;
				MovementController player = (MovementController)collision.gameObject.GetComponent (typeof(MovementController));
				if(bouncePlayer)
					player.Bounce ();
				if(stasisLength > 0)
					player.LaunchPad(stasisLength);
				playSound ();
				if (springAnimator) {
					springAnimator.SetBool("bounce", true);
				}
				wasBouncing = true;
			}
			if (collision.gameObject.tag == "Breakable") {
				collision.rigidbody.velocity = appliedForce;
				playSound ();
				if (springAnimator) {
					springAnimator.SetBool("bounce", true);
				}
				wasBouncing = true;
			}
		}
	}

	void OnTriggerStay(Collider collision)
	{
		if (isInstant && Vector3.Angle (transform.up, collision.gameObject.transform.position - transform.position) < maxIncomingAngle) {
			if (useNormal) {
				Vector3 normalVector = Vector3.zero;
				// A trigger gives no contact points, so the direction runs from the centre of this
				// object's root collider to the other collider's centre.
				normalVector = collision.bounds.center - transform.root.GetComponent<Collider>().bounds.center;
				appliedForce = normalVector.normalized * appliedForce.magnitude;
			} else if (useOrigin) {
				appliedForce = Vector3.Normalize (collision.GetComponent<Collider>().bounds.center - myCollider.bounds.center) * appliedForce.magnitude;
			} else if (useUp) {
				appliedForce = transform.up * appliedForce.magnitude;
			}
			if (collision.gameObject.tag == "Player") {
				collision.GetComponent<Rigidbody>().velocity = appliedForce;
				MovementController player = (MovementController)collision.gameObject.GetComponent (typeof(MovementController));
				if(bouncePlayer)
					player.Bounce ();
				if(stasisLength > 0)
					player.LaunchPad(stasisLength);
				playSound ();
				if (springAnimator) {
					springAnimator.SetBool("bounce", true);
				}
				wasBouncing = true;
			}
			if (collision.gameObject.tag == "Breakable") {
				collision.GetComponent<Rigidbody>().velocity = appliedForce;
				playSound ();
				if (springAnimator) {
					springAnimator.SetBool("bounce", true);
				}
				wasBouncing = true;
			}
		}
	}

	void playSound() {
		// An empty bounceSound turns the sound off. Otherwise it plays at most once per 0.5
		// seconds, with the delay counted down in Update.
		if (bounceSound != "" && soundDelay <= 0f) {
			SoundManager.Play (bounceSound);
			soundDelay = 0.5f;
		}
	}
}
