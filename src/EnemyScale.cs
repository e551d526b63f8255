/*
 * Sets the sign of the x scale from how the x position changed since last frame, so the sprite
 * faces its direction of travel. With lockX, LateUpdate negates the local x scale whenever the
 * world x scale has come out negative, for example under a flipped parent.
 */
using UnityEngine;

public class EnemyScale : MonoBehaviour {

    public bool lockX = false;

    public bool flipXWithMove = false;

    private float lastX;

    // Use this for initialization
    void Start () {
        lastX = transform.position.x;
    }
	
	// Update is called once per frame
	void Update () {
        if (flipXWithMove) {
            if (transform.position.x < lastX && transform.localScale.x > 0f)
            {
                transform.localScale = new Vector3(Mathf.Abs(transform.localScale.x) * -1, transform.localScale.y, transform.localScale.z);
            }
            else if (transform.position.x > lastX && transform.localScale.x < 0f)
            {
                transform.localScale = new Vector3(Mathf.Abs(transform.localScale.x), transform.localScale.y, transform.localScale.z);
            }
            lastX = transform.position.x;
        }
    }

    void LateUpdate()
    {
        if (lockX && transform.lossyScale.x < 0f)
        {
            transform.localScale = Vector3.Scale(transform.localScale, -Vector3.right + Vector3.up + Vector3.forward);
        }
    }

}
