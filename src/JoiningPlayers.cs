/*
 * Shows the faces of players as they join. Join fills the next face slot with an animated skeleton
 * picked from the player's costume. Update reveals each skeleton's mesh a few frames after it
 * reports initialized2. Start attaches the object to the main camera and hides it, the joined text
 * and the first eight faces until the first Join.
 */
using UnityEngine.SceneManagement;
using UnityEngine;

public class JoiningPlayers : MonoBehaviour
{
    public GameObject[] faces;
    public GameObject hueFace;
    public GameObject valFace;

    /// <summary>
    /// Holds, by slot, the skeletons not yet revealed; a slot is cleared once its mesh is shown.
    /// </summary>
    private AnimationSetter[] followerObjects = new AnimationSetter[8];
    public Renderer joinedText;

    /// <summary>
    /// One counter shared by all slots: 0 is idle, 1 and 2 count frames and 3 reveals. At 3, only
    /// the first ready slot in the loop is shown and the counter resets, so two skeletons ready at
    /// once are revealed in separate cycles.
    /// </summary>
    int waitOneFrame = 0;

    private int nextFace = 0;
    // Use this for initialization
    void Start () {
        transform.parent = Camera.main.transform;
        GetComponent<Renderer>().enabled = false;
        if(joinedText != null)
        {
            joinedText.enabled = false;
        }
        for (int i = 0; i < 8; i++)
        {
            faces[i].GetComponent<Renderer>().enabled = false;
        }
    }
	
	// Update is called once per frame
	void Update () {
        for (int i = 0; i < 8; i++)
        {
            if ((followerObjects[i] != null) && followerObjects[i].initialized2)
            {
                if(waitOneFrame == 3)
                {
                    waitOneFrame = 0;
                    followerObjects[i].GetComponent<MeshRenderer>().enabled = true;
                    followerObjects[i] = null;
                }
                else if (waitOneFrame == 0)
                {
                    waitOneFrame = 1;
                }
            }
        }

        if(waitOneFrame == 1)
        {
            waitOneFrame = 2;
        }
        else if(waitOneFrame == 2)
        {
            waitOneFrame = 3;
        }
    }

    public void Join(int playerNumber)
    {
        // The panel and the joined text become visible only on the first Join.
        if(nextFace == 0)
        {
            GetComponent<Renderer>().enabled = true;
            joinedText.enabled = true;
        }
        if (faces[nextFace] != null)
        {
            GameObject newSkeleton;
            if (GameObject.Find("_GameManager").GetComponent<CostumesManager>().GetCostume(playerNumber).femaleSkeleton)
            {
                // The offset is added to the valFace object itself, not to the copy, so each such
                // join shifts it again before instantiating.
                valFace.transform.position += new Vector3(.295f, -0.27f, 0);
                newSkeleton = Instantiate(valFace, faces[nextFace].transform.position - new Vector3(-.2F, 2f, 1f), Quaternion.identity);
            }
            else
            {
                newSkeleton = Instantiate(hueFace, faces[nextFace].transform.position - new Vector3(0f, 1.9F, 1f), Quaternion.identity);
            }
            // Parenting to the face slot makes the skeleton follow it; registering it in
            // followerObjects lets Update reveal its mesh later.
            newSkeleton.transform.parent = faces[nextFace].transform;
            newSkeleton.GetComponent<AnimationSetter>().InitializeFromOutside(playerNumber, newSkeleton.GetComponent<SkeletonAnimation>());
            faces[nextFace].GetComponent<SpriteRenderer>().enabled = true;
            followerObjects[nextFace] = newSkeleton.GetComponent<AnimationSetter>();
            nextFace++;
        }
    }
}
