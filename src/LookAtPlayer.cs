/*
 * Draws an indicator for a player that stays inside a box around the main camera, sitting on the
 * side where the player is and turned by its offset from the player. A copy of the player's face
 * skeleton follows just below it. Initialize must be called first: it spawns the face from the
 * costume's skeleton choice and hides every mesh. Update shows the meshes only after a placement
 * pass. The indicator destroys itself when the player is gone, and OnDestroy removes the face with
 * it.
 */
using UnityEngine.SceneManagement;
using UnityEngine;

public class LookAtPlayer : MonoBehaviour
{
    bool initialized = false;
    public GameObject hueFace;
    public GameObject valFace;
    bool placed = false;
    GameObject player;
    GameObject followerObject;
    /// <summary>
    /// The limits are offsets from the camera position in world units: ±20.5 horizontally and ±9
    /// vertically.
    /// </summary>
    private float upLimit = 9f;
    private float downLimit = -9f;
    private float leftLimit = -20.5f;
    private float rightLimit = 20.5f;
    bool female;
    
    // Use this for initialization
    public void Initialize(GameObject myPlayer)
    {
        player = myPlayer;
        transform.localRotation = player.transform.localRotation;
        transform.localScale = new Vector3(6.25f, 6.25f, 1f);
        female = GameManager.instance.GetComponent<CostumesManager>().GetCostume(myPlayer.GetComponent<MovementController>().playerNum).femaleSkeleton;
        GameObject newSkeleton;
        
        if (female)
        {
            newSkeleton = valFace;
        }
        else
        {
            newSkeleton = hueFace;
        }
        // The z offset shrinks as playerNum grows; for example, player 2 gets 1 - 2/50 = 0.96, so
        // faces of different players sit at slightly different depths.
        followerObject = Instantiate(newSkeleton, transform.position - new Vector3(0f, 1.9f, 1f - player.GetComponent<MovementController>().playerNum / 50f), transform.rotation);
        followerObject.GetComponent<MeshRenderer>().enabled = false;
        // Meshes are hidden both before and after InitializeFromOutside, so they stay off until
        // Update turns them on.
        foreach (MeshRenderer meshie in GetComponentsInChildren<MeshRenderer>())
        {
            meshie.enabled = false;
        }
        followerObject.GetComponent<AnimationSetter>().InitializeFromOutside(player.GetComponent<MovementController>().playerNum, followerObject.GetComponent<SkeletonAnimation>());
        followerObject.GetComponent<MeshRenderer>().enabled = false;
        // This offset for the female skeleton matches the one Update applies on each placement.
        if (female)
        {
            followerObject.transform.position += new Vector3(.17F, -.16F, 0f);
        }
        foreach (MeshRenderer meshie in GetComponentsInChildren<MeshRenderer>())
        {
            meshie.enabled = false;
        }
        initialized = true;
    }

    // Update is called once per frame
    void Update()
    {
        // Destroy takes effect at the end of the frame, so the rest of Update still runs; the
        // placement block below is skipped by its own player test.
        if(player == null)
        {
            Destroy(gameObject);
        }
        if(initialized && placed)
        {
            // Objects whose name contains OOSArrow also wait for the face's initialized2 before
            // showing; all others show as soon as placed is set.
            if (!gameObject.name.Contains("OOSArrow") || followerObject.GetComponent<AnimationSetter>().initialized2){
                foreach (MeshRenderer meshie in GetComponentsInChildren<MeshRenderer>())
                {
                    meshie.enabled = true;
                }
                followerObject.GetComponent<MeshRenderer>().enabled = true;
            }
        }
        // placed is set after the showing block, so meshes turn on one frame after the first
        // placement.
        if(initialized && player)
        {
            // placed is set after the showing block has already run this frame, so the meshes turn
            // on one frame after the first placement.
            placed = true;
            // Only one branch runs, with the horizontal edges checked first. A player past the
            // left or right limit pins x to that edge and y to the player's y + 1; otherwise a
            // player above or below pins y to that edge and keeps the player's x. A player inside
            // the box leaves the position unchanged.
            if (player.transform.position.x < Camera.main.transform.position.x + leftLimit)
            {
                transform.position = new Vector3(Camera.main.transform.position.x + leftLimit, player.transform.position.y + 1f, transform.position.z);
            }
            else if (player.transform.position.x > Camera.main.transform.position.x + rightLimit)
            {
                transform.position = new Vector3(Camera.main.transform.position.x + rightLimit, player.transform.position.y + 1f, transform.position.z);
            }
            else if (player.transform.position.y < Camera.main.transform.position.y + downLimit)
            {
                transform.position = new Vector3(player.transform.position.x, Camera.main.transform.position.y + downLimit, transform.position.z);
            }
            else if (player.transform.position.y > Camera.main.transform.position.y + upLimit)
            {
                transform.position = new Vector3(player.transform.position.x, Camera.main.transform.position.y + upLimit, transform.position.z);
            }
            // These clamps keep the result inside the box; for example, with the camera at (0,0)
            // and the player at (-30,-15), the branch gives (-20.5,-14) and the clamp moves y to
            // -9.
            if(transform.position.x < Camera.main.transform.position.x + leftLimit)
            {
                transform.position = new Vector3(Camera.main.transform.position.x + leftLimit, transform.position.y, transform.position.z);
            }
            if (transform.position.x > Camera.main.transform.position.x + rightLimit)
            {
                transform.position = new Vector3(Camera.main.transform.position.x + rightLimit, transform.position.y, transform.position.z);
            }
            if (transform.position.y > Camera.main.transform.position.y + upLimit)
            {
                transform.position = new Vector3(transform.position.x, Camera.main.transform.position.y + upLimit, transform.position.z);
            }
            if (transform.position.y < Camera.main.transform.position.y + downLimit)
            {
                transform.position = new Vector3(transform.position.x, Camera.main.transform.position.y + downLimit, transform.position.z);
            }
            // The face tracks 1.9 below the indicator and keeps its own z.
            followerObject.transform.position = new Vector3(transform.position.x, transform.position.y - 1.9f, followerObject.transform.position.z);
            if (female)
            {
                followerObject.transform.position += new Vector3(.17F, -.16f, 0f);
            }
            // delta runs from a point 1 unit above the player to the indicator; LookRotation with
            // forward along z turns the local up axis along it, so the down side faces the player.
            Vector3 delta = transform.position - player.transform.position - new Vector3(0, 1, 0);
            transform.localRotation = Quaternion.LookRotation(Vector3.forward, delta);
        }
    }

    private void OnDestroy()
    {
        if(followerObject != null)
        {
            Destroy(followerObject);
        }
    }
}
