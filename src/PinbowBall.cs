/*
 * Keeps a coloured ball with a trail: key 4 cycles its palette colour, and key 5 replaces it with
 * a splash of that colour. Every frame it sets the trail colour, stops colliding with enabled
 * colliders on "Color Platform" objects, and shifts a history of recent positions.
 */
using UnityEngine;

public class PinbowBall : MonoBehaviour
{
    public GameObject splashObject;
    private int color = -1;
    /// <summary>
    /// Must not exceed 100, the size of prevPositions.
    /// </summary>
    public int savedPosNum = 100;
    private Vector3[] prevPositions = new Vector3[100];
    private GameManager gameManager;

    // Use this for initialization
    void Start()
    {
        // Fills the history with the start position so every slot holds a real position from the
        // first frame.
        for (int i = 0; i < savedPosNum; i++)
        {
            prevPositions[i] = transform.position;
        }
        color = Random.Range(0, 4);
        gameManager = (GameManager)GameManager.instance.GetComponent(typeof(GameManager));
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Alpha5))
        {
            GameObject splash = Instantiate(splashObject, transform.position + new Vector3(0, 0, .9f), Quaternion.identity);
            splash.GetComponent<BackPlane>().SetColor(color);
            // Destruction takes effect at the end of the frame, so the rest of this Update still
            // runs.
            Destroy(gameObject);
        }
        if (Input.GetKeyDown(KeyCode.Alpha4))
        {
            // Wraps from 3 back to 0.
            color++;
            if (color > 3)
            {
                color = 0;
            }
        }

        if (color >= 0 && color < 4)
        {
            GetComponent<TrailRenderer>().material.color = gameManager.getColor(color, ColourPalette.shuffle);
        }


        foreach (GameObject colorPlatform in GameObject.FindGameObjectsWithTag("Color Platform"))
        {
            foreach (Collider platformCollider in colorPlatform.GetComponents<Collider>())
            {
                if (platformCollider.enabled)
                {
                    Physics.IgnoreCollision(GetComponent<Collider>(), platformCollider);
                }
            }
        }

        // Shifts each slot one place older, dropping the oldest; slot 0 then gets the current
        // position.
        for (int i = savedPosNum - 1; i > 0; i--)
        {
            prevPositions[i] = prevPositions[i-1];
        }
        prevPositions[0] = transform.position;
    }
}
