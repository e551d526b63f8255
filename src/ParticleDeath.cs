/*
 * Fades a trail attached to a player. The coroutine Start waits until the object has a parent and
 * Initialize has been called, then turns it sideways to match the parent's facing. After that,
 * Update shrinks the trail length to zero over deathTime seconds and flips it whenever the facing
 * changes.
 */
using UnityEngine;
using System.Collections;

public class ParticleDeath : MonoBehaviour {

    bool lookingRight;
    bool started;
    bool initialized;
    bool longerEffect;

    float originalTime;
    float deathTime;
    float t;

    // Use this for initialization
    IEnumerator Start () {
        originalTime = GetComponent<TrailRenderer>().time;
        while (transform.parent == null) {
            yield return new WaitForSeconds(0.01f);
        }

        lookingRight = transform.parent.GetComponent<MovementController>().IsLookingRight();
        if (lookingRight) {
            transform.Rotate(Vector3.up, -90f);
        }
        else {
            transform.Rotate(Vector3.up, 90f);
        }

        while (!initialized) {
            yield return new WaitForSeconds(0.01f);
        }

        started = true;
    }

    void Update () {
        if (started) {
            bool prevLookingRight = lookingRight;
            if (transform.parent != null) {
                lookingRight = transform.parent.GetComponent<MovementController>().IsLookingRight();
            }

            if (prevLookingRight != lookingRight) {
                transform.Rotate(Vector3.up, -180f);
            }

            // t reaches 1 after deathTime seconds, and Lerp clamps beyond that, leaving the trail
            // time at 0.
            t += Time.deltaTime / deathTime;
            if (longerEffect) {
                GetComponent<TrailRenderer>().time = Mathf.Lerp(originalTime * 1000f, 0f, t);
            }
            else {
                GetComponent<TrailRenderer>().time = Mathf.Lerp(originalTime, 0f, t);
            }
        }
    }

    public void Initialize (float time, bool shortTime) {
        deathTime = time;
        if (shortTime) {
            // E.g. Initialize(0.5, true) gives a 1 s fade that starts from 1000 times the trail's
            // own time.
            deathTime *= 2f;
        }
        initialized = true;
        longerEffect = shortTime;
    }
}
