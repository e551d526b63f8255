/*
 * Turns an object about the z axis toward the nearest player in range, or a set target object, at
 * up to maxSpeed degrees per second. GetTarget gives the direction from the origin point to the
 * target, and Rotate bends it by the useRight, maxFromVert and keepAway options before turning.
 * With originOffset, the object is also placed that far from the origin along its own up axis, so
 * it circles the origin as it turns. With parentIsOrigin, an inserted empty parent becomes the
 * pivot.
 */
using UnityEngine;

public class FacePlayer : MonoBehaviour {

    public float maxSpeed = 10f;

    public float maxFromVert = 180f;

    public float originOffset = 0f;

    public bool parentIsOrigin = false;

    public bool keepUpright = false;

    public bool keepAway = false;

    public float maxTrackDist = -1f;

    public GameObject targetOverride;

    public bool useRight = false;

    private float playerListRefresh = 0.5f;

    private GameObject[] playerList;

    private Vector3 origin;

    private Vector3 currTarget = Vector3.up;

    /// <summary>
    /// Last direction found; kept while no player is in range, so the object holds its aim.
    /// </summary>
    private Vector3 lastTarget = Vector3.up;

    private GameObject emptyParent;
	// Use this for initialization
	void Start () {
        playerList = new GameObject[0];
        origin = transform.localPosition;
        if (parentIsOrigin)
        {
            if (transform.parent == null)
            {
                parentIsOrigin = false;
            }
            else
            {
                // Inserts an empty parent at this object's position, so rotation and the offset
                // pivot about it; origin becomes its local zero.
                emptyParent = new GameObject("emptyParent");
                emptyParent.transform.parent = transform.parent;
                emptyParent.transform.localPosition = transform.localPosition;
                transform.parent = emptyParent.transform;
                origin = Vector3.zero;
            }
        }
        if (originOffset > 0)
        {
            transform.localPosition = origin + transform.up * originOffset;
        }
    }
	
	// Update is called once per frame
	void Update () {
        if (targetOverride == null)
        {
            UpdatePlayerList();
        }
        if (emptyParent != null)
        {
            // Cancels the parent's local scale: a parent at (-1, 2, 1) gives the empty object (-1,
            // 0.5, 1), so their product is 1 on each axis.
            emptyParent.transform.localScale = new Vector3(1f / emptyParent.transform.parent.localScale.x, 1f / emptyParent.transform.parent.localScale.y, 1f / emptyParent.transform.parent.localScale.z);
        }

        Rotate();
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

    private void Rotate()
    {
        currTarget = GetTarget();
        if (useRight) {
            // Turns the direction a quarter turn clockwise, (x, y) to (y, -x); the angle limit
            // below is then measured from the right axis instead of up.
            currTarget.Set(currTarget.y, -currTarget.x, currTarget.z);
        }
        if (Vector3.Angle(useRight ? Vector3.right : Vector3.up, currTarget) > maxFromVert)
        {
            // Replaces an out-of-range direction with the unit vector maxFromVert degrees from up,
            // on the side of its x sign. With 45 degrees, a direction of (-1, -1), which is 135
            // degrees from up, becomes about (-0.71, 0.71).
            currTarget = new Vector3(Mathf.Sin(maxFromVert * Mathf.Deg2Rad) * Mathf.Sign(currTarget.x), Mathf.Cos(maxFromVert * Mathf.Deg2Rad), 0f);
            if (useRight) {
                currTarget.Set(currTarget.y, -currTarget.x, currTarget.z);
            }
        }
        if (keepAway)
        {
            currTarget *= -1f;
        }
        Debug.DrawRay(transform.position, currTarget);

        // Turns by at most maxSpeed degrees per second toward a rotation whose up axis lies along
        // the direction.
        transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(Vector3.forward, currTarget), Time.deltaTime * maxSpeed);
        // When the aim would swing the right axis more than 90 degrees from the reference, the y
        // scale is negated so the sprite is not shown upside down; the flip turns the aim back.
        if (Vector3.Angle(useRight ? Vector3.right : Vector3.up, Quaternion.LookRotation(Vector3.forward, currTarget) * Vector3.right) > 90f && keepUpright)
        {
            transform.localScale = Vector3.Scale(transform.localScale, Vector3.right - Vector3.up + Vector3.forward);
        }
        if (originOffset > 0)
        {
            // Origin is local to the parent, so the parent's world position is added before
            // stepping out along up.
            Vector3 fixedPosition = origin;
            if (transform.parent != null)
            {
                fixedPosition += transform.parent.position;
            }
            transform.position = fixedPosition + transform.up * originOffset;
        }
    }

    /// <summary>
    /// Returns the vector to the closest target in range, measured from origin plus the parent's
    /// world position when there is a parent; a negative maxTrackDist means no limit. The result is
    /// multiplied by the sign of the y scale, and the Vector2 return drops its z part.
    /// </summary>
    private Vector2 GetTarget()
    {
        Vector3 target = Vector3.zero;
        bool foundTarget = false;
        if (targetOverride == null)
        {
            for (int i = 0; i < playerList.Length; i++)
            {
                if (playerList[i] != null)
                {
                    if (Vector3.Distance(transform.position, playerList[i].transform.position) < maxTrackDist || maxTrackDist < 0)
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
        else
        {
            if (Vector3.Distance(transform.position, targetOverride.transform.position) < maxTrackDist || maxTrackDist < 0)
            {
                foundTarget = true;
                target = targetOverride.transform.position;
            }
        }
        if (foundTarget)
        {
            if (transform.parent == null)
            {
                return (lastTarget = target - origin) * Mathf.Sign(transform.localScale.y);
            }
            else
            {
                return (lastTarget = target - (origin + transform.parent.position)) * Mathf.Sign(transform.localScale.y);
            }
        }
        else {
            return lastTarget * Mathf.Sign(transform.localScale.y);
        }
    }

}
