/*
 * Moves the object toward a target object at speed units per second, once Initialize has supplied
 * the target, the speed and whether to self-destruct; with no target it stays put.
 */
using UnityEngine.SceneManagement;
using UnityEngine;

public class MoveTowards : MonoBehaviour
{
    GameObject whereToGo;
    float speed;
    bool killMeWhenIGetThere;
    
	// Update is called once per frame
	void Update () {
        if(whereToGo != null)
        {
            transform.position = Vector3.MoveTowards(transform.position, whereToGo.transform.position, speed * Time.deltaTime);
            // Arrival counts as within 0.5 units, so with the flag set the object is destroyed
            // before reaching the exact target position.
            if(Vector3.Distance(transform.position, whereToGo.transform.position) < 0.5f && killMeWhenIGetThere)
            {
                Destroy(gameObject);
            }
        }
    }

    public void Initialize(GameObject newObjective, float newSpeed, bool amIGoingToDie)
    {
        whereToGo = newObjective;
        speed = newSpeed;
        killMeWhenIGetThere = amIGoingToDie;
    }
}
