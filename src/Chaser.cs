/*
 * Moves an object toward the nearest player in range, or toward a set target object, or directly
 * away from it when evade is set. It never aims further than maxMoveDistance from its starting
 * point. Update refreshes the player list and picks the target in FindTarget every frame. Once
 * waitTimer has run out, Move goes there either by Rigidbody velocity or by moving the transform.
 */
using UnityEngine;

public class Chaser : MonoBehaviour {

    public float speed = 10f;

    public bool resetWhenNotChasing = false;

    public float maxChaseDistance = -1f;

    public float maxMoveDistance = -1f;

    public bool useVelocity = false;

    public float accelRate = -1f;

    public bool faceMoveDir = true;

    public bool evade = false;

    public GameObject targetOverride;

    /// <summary>
    /// Seconds of paused movement, set by HitPlayer after a hit; the target is still picked while
    /// waiting.
    /// </summary>
    public float waitTimer = 0f;



    private float playerListRefresh = 0.5f;

    private GameObject[] playerList;

    private Vector3 origin;

    private Vector3 currTar;

    // Use this for initialization
    void Start () {
        // The list starts empty and is first filled after half a second, so no player is chased
        // before then.
        playerList = new GameObject[0];
        origin = transform.position;
        if (useVelocity && GetComponent<Rigidbody>() == null)
        {
            useVelocity = false;
        }
        if (!useVelocity && GetComponent<Rigidbody>() != null)
        {
            // Without velocity the position is set directly, so the body is frozen to keep physics
            // from moving it as well.
            GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
        }
	}
	
	// Update is called once per frame
	void Update () {
        if (targetOverride == null)
        {
            UpdatePlayerList();
        }
        if (waitTimer > 0)
        {
            waitTimer -= Time.deltaTime;
        }
        FindTarget();
        if (waitTimer <= 0)
        {
            Move();
        }
    }

    private void UpdatePlayerList()
    {
        playerListRefresh -= Time.deltaTime;
        if (playerListRefresh <= 0f)
        {
            playerList = GameObject.FindGameObjectsWithTag("Player");
            playerListRefresh = 0.5f;
        }
    }

    private void FindTarget()
    {

        Vector3 target;
        if (resetWhenNotChasing)
        {
            // Target used when no player is in range: back to the start point, or stay where it
            // is.
            target = origin;
        }
        else
        {
            target = transform.position;
        }

        bool foundTarget = false;
        if (targetOverride == null)
        {
            for (int i = 0; i < playerList.Length; i++)
            {
                if (playerList[i] != null)
                {
                    // A negative maxChaseDistance means no range limit; among players in range,
                    // the closest wins.
                    if (Vector3.Distance(transform.position, playerList[i].transform.position) < maxChaseDistance || maxChaseDistance < 0)
                    {
                        if (!foundTarget)
                        {
                            target = playerList[i].transform.position;
                            foundTarget = true;
                        }
                        else if (Vector3.Distance(transform.position, playerList[i].transform.position) < Vector3.Distance(transform.position, target)) {
                            target = playerList[i].transform.position;
                        }
                    }
                }
            }
        }
        else {

            if (Vector3.Distance(transform.position, targetOverride.transform.position) < maxChaseDistance || maxChaseDistance < 0)
            {

                foundTarget = true;
                target = targetOverride.transform.position;

            }

        }
        if (foundTarget && evade) {

            // Mirrors the target through this object: at (0,0) with a player at (3,1), the target
            // becomes (-3,-1).
            target = transform.position - (target - transform.position);

        }
        if (maxMoveDistance >= 0 && Vector3.Distance(target, origin) > maxMoveDistance)
        {
            Debug.DrawLine(origin, transform.position, Color.red);
            // Pulls the target back onto the circle around origin: with maxMoveDistance 5 and
            // origin (0,0), a target at (10,0) becomes (5,0).
            target = origin + (target - origin).normalized * maxMoveDistance;
        }
        Debug.DrawLine(transform.position, target);
        currTar = target;
    }

    private void Move()
    {

        Vector3 target = currTar;
        if (useVelocity)
        {
            Vector3 targetVel = (target - transform.position).normalized * speed;
            // A negative accelRate sets the velocity at once; otherwise the velocity changes by at
            // most accelRate per second.
            if (accelRate < 0f)
            {
                GetComponent<Rigidbody>().velocity = targetVel;
            }
            else
            {
                GetComponent<Rigidbody>().velocity = Vector3.MoveTowards(GetComponent<Rigidbody>().velocity, targetVel, accelRate * Time.deltaTime);
            }
        }
        else
        {
            transform.position = Vector3.MoveTowards(transform.position, target, speed * Time.deltaTime);
        }
        // transform.right times the x scale is the facing direction; past 100 degrees from the
        // target, the x scale is negated. After a flip the angle becomes 180 minus the old one, so
        // a target near 90 degrees does not flip it back every frame.
        if (faceMoveDir && Vector3.Angle(transform.right * transform.localScale.x, target - transform.position) > 100)
        {
            transform.localScale = Vector3.Scale(transform.localScale, new Vector3(-1f, 1f, 1f));
        }
    }

}
