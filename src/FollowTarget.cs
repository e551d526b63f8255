using UnityEngine;

public class FollowTarget : MonoBehaviour
{
    public Transform target;

    public Vector3 offset = Vector3.zero;


    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Only X and Y track the target; this object keeps its own Z, then the offset is added to
        // all three axes.
        transform.position = new Vector3(target.position.x, target.position.y,transform.position.z) + offset;
    }
}
