/*
 * Moves the object by a share of each frame's camera motion, giving a parallax layer. While
 * bowhemothTrigger is set and not ready, the object stays put.
 */
using UnityEngine;

public class Parallax : MonoBehaviour {

  public float depth = 2;
  private Vector3 prevCamPos = new Vector3(0,0,0);
  public bool lockX;
  public bool lockY;
  public BowhemothTrigger bowhemothTrigger;
  private float x;
  private float y;
    
  void Awake () {
    prevCamPos = Camera.main.transform.position;
  }

  void Start () {
    prevCamPos = Camera.main.transform.position;
  }

  void LateUpdate () {
    if(!bowhemothTrigger || bowhemothTrigger.ParallaxIsReady())
    {
        //Position
        x = transform.position.x;
        y = transform.position.y;
        if(depth == 0) depth = 1; //prevent division by 0
        // Moves by the camera delta divided by depth. If the camera moves 4 units right with a
        // depth of 2, the object moves 2; a depth of 1 keeps pace with the camera.
        if(!lockX) x += (Camera.main.transform.position.x - prevCamPos.x) / depth; 
        if(!lockY) y += (Camera.main.transform.position.y - prevCamPos.y) / depth; 
        transform.position = new Vector3(x, y, transform.position.z);
    }
    // Updated even while the trigger is not ready, so camera movement during that time is never
    // applied.
    prevCamPos = Camera.main.transform.position;
  }
}
