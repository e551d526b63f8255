/*
 * Keys 1 and 2 turn the object about its own position around the z axis by rotationSpeed degrees
 * per frame. currentRotation tracks the turn, so it stays within about 0 to maxAngle, starting
 * from the middle.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class RotateManually : MonoBehaviour {

    public float maxAngle = 180;
    public float rotationSpeed = 1;

    // Use this for initialization
    void Start () {
        // Starting halfway, e.g. maxAngle 180 leaves 90 degrees of room in each direction.
        currentRotation = maxAngle/2;
    }
	
	// Update is called once per frame
	void Update () {
        if(Input.GetKeyDown(KeyCode.Alpha1))
        {
            goingLeft = true;
            goingRight = false;
        }
        if(Input.GetKeyDown(KeyCode.Alpha2))
        {
            goingLeft = false;
            goingRight = true;
        }
        if(Input.GetKeyUp(KeyCode.Alpha1))
        {
            goingLeft = false;
        }
        if(Input.GetKeyUp(KeyCode.Alpha2))
        {
            goingRight = false;
        }
        // The limit is checked before stepping, so the last step can pass it by up to one
        // rotationSpeed.
        if (goingLeft && currentRotation > 0)
        {
            gameObject.transform.RotateAround(gameObject.transform.position, Vector3.forward, rotationSpeed);
            currentRotation -= rotationSpeed;
        }
        else if(goingRight && currentRotation < maxAngle)
        {
            gameObject.transform.RotateAround(gameObject.transform.position, Vector3.back, rotationSpeed);
            currentRotation += rotationSpeed;
        }
    }
    
    bool goingLeft;
    bool goingRight;
    float currentRotation;
}
