/*
 * Points a flying projectile along its velocity and, on contact, lets it pass through, kill, or
 * stick. Update sets the rotation and the moving flag that OnCollisionEnter needs before it can
 * kill a player. A non-lethal hit removes the Rigidbody, after which Update does nothing.
 */
using UnityEngine;

public class Arrow : MonoBehaviour {
    bool moving;
    bool hitPlayer;

    Vector3 savedPos = Vector3.zero;
    Vector3 savedAngle = Vector3.zero;

    Rigidbody myRigidbody;

    void Start () {
        myRigidbody = GetComponent<Rigidbody>();
    }
	
	// Update is called once per frame
	void Update () {
        if (myRigidbody != null) {
            savedPos = transform.position;
            savedAngle = transform.eulerAngles;
            // Vector3.Angle is unsigned, so each horizontal direction uses its own reference axis;
            // e.g. velocity (1,0,0) is 90 from up, giving z -90. A purely vertical velocity
            // changes nothing.
            if (myRigidbody.velocity.x > 0) {
                transform.eulerAngles = new Vector3(0f, 0f, -Vector3.Angle(Vector3.up, myRigidbody.velocity));
                moving = true;
            }
            else if (myRigidbody.velocity.x < 0) {
                transform.eulerAngles = new Vector3(0f, 0f, -Vector3.Angle(Vector3.down, myRigidbody.velocity));
                moving = true;
            }

            // After a kill, the re-aim just applied is undone, back to the pose saved above.
            if (hitPlayer) {
                transform.position = savedPos;
                transform.eulerAngles = savedAngle;

                hitPlayer = false;
            }
        }
    }

    void OnCollisionEnter (Collision collision) {
        if (collision.gameObject.tag == "Finish" || collision.gameObject.tag == "Powerup" || collision.gameObject.tag == "Color Platform") {
            Physics.IgnoreCollision(GetComponent<Collider>(), collision.collider);
        }
        else if ((collision.gameObject.tag == "Player" && moving && collision.gameObject.GetComponent<MovementController>().playerNum != GetComponent<Destroyer>().dontKillNumber) || collision.gameObject.tag == "Breakable") {
            Physics.IgnoreCollision(GetComponent<Collider>(), collision.collider);
            GetComponent<Destroyer>().DestroyThis(collision);
            hitPlayer = true;
        }
        else {
            if (moving) {
                // Dropping the Rigidbody freezes the arrow where it hit, and collisions with all
                // players are turned back on.
                moving = false;
                Destroy(GetComponent<Rigidbody>());
                GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
                foreach (GameObject player in players) {
                    Physics.IgnoreCollision(GetComponent<Collider>(), player.GetComponent<Collider>(), false);
                }
            }
        }
    }
}
