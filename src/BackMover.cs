using UnityEngine;

public class BackMover : MonoBehaviour
{
    public Vector3 dir = new Vector3(0,0,0);
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // dir is in world units per second; the default zero vector leaves the object still.
        transform.position += dir * Time.deltaTime;
    }
}
