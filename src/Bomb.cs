/*
 * Runs a placed bomb from a see-through, non-colliding, floating countdown to a falling body that
 * explodes on its first collision. Update counts detonationTime down at 2.5 times real time and
 * redraws a floating number each time its ceiling changes. Once the time drops below zero, Update
 * turns on gravity, full opacity and the colliders. OnCollisionEnter then starts Explosion, which
 * kills in three widening rings before removing the bomb.
 */
using UnityEngine;
using System.Collections;

public class Bomb : MonoBehaviour {

    public GameObject explosion;
    public GameObject countdownPrefab;
    public float detonationTime = 1f;

    bool exploding = false;
    GameObject countdownObject;
    int prevNumber;

    // Use this for initialization
    void Start () {
        prevNumber = 0;
        GetComponent<Rigidbody>().useGravity = false;
        GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0.5f);

        Collider[] colliders = GetComponents<Collider>();
        foreach (Collider c in colliders) {
            c.enabled = false;
        }
    }
	
	// Update is called once per frame
	void Update () {
        detonationTime -= Time.deltaTime * 2.5f;
        if (detonationTime < 0f) {
            GetComponent<Rigidbody>().useGravity = true;
            GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f);

            Collider[] colliders = GetComponents<Collider>();
            foreach (Collider c in colliders) {
                c.enabled = true;
            }
        }

        // prevNumber starts at 0, so the first frame shows the starting count. With the default of
        // 1 the label reads 1; about 0.4 s later the ceiling reaches 0, the label is removed and
        // none replaces it.
        if (Mathf.CeilToInt(detonationTime) != prevNumber) {
            prevNumber = Mathf.CeilToInt(detonationTime);

            if (countdownObject != null) {
                Destroy(countdownObject);
            }
            if (detonationTime > 0f) {
                // Snaps the timer up to the whole number shown, so a start of 2.5 becomes 3.
                detonationTime = prevNumber;
                countdownObject = Instantiate(countdownPrefab, transform.position + new Vector3(0f, 2.75f, -6f), transform.rotation);
                countdownObject.GetComponent<TextMesh>().text = Mathf.Ceil(detonationTime).ToString();
            }
        }
    }

    void OnCollisionEnter (Collision collision) {
        if (!exploding) {
            StartCoroutine("Explosion");
        }
    }

    IEnumerator Explosion () {
        exploding = true;
        GetComponentInChildren<SpriteRenderer>().enabled = false;
        Instantiate(explosion, transform.position, transform.rotation);
        SoundManager.Play("Colourmaster/BombExplode", false, 1f, false);
        KillInRadius(1.7f);
        yield return new WaitForSeconds(0.15f);
        KillInRadius(4f);
        yield return new WaitForSeconds(0.1f);
        KillInRadius(5.7f);

        yield return new WaitForSeconds(0.6f);
        Destroy(gameObject);
    }

    void KillInRadius (float radius) {
        // The sphere starts 20 units behind the bomb and travels along +z with no distance limit,
        // catching colliders near the bomb's x and y at any depth ahead.
        RaycastHit[] hits = Physics.SphereCastAll(new Ray(transform.position + (Vector3.back * 20f), Vector3.forward), radius);
        foreach (RaycastHit hit in hits) {
            MovementController killTarget = hit.collider.gameObject.GetComponent<MovementController>();
            if (killTarget) {
                // Signed direction in radians: the cross-product term reduces to the target's x
                // offset, so a target straight right gives +π/2 and straight left -π/2. A target
                // with several colliders, or one caught again by a wider ring, is passed to Kill
                // again.
                float killAngle = Vector3.Angle(Vector3.up, killTarget.transform.position - transform.position) * Mathf.Sign(Vector3.Dot(Vector3.back, Vector3.Cross(Vector3.up, killTarget.transform.position - transform.position))) * Mathf.PI / 180;
                killTarget.Kill(killTarget.transform.position, killAngle, false, false, false, false, false);
            }
        }
    }
}
