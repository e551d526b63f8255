/*
 * Applies a lightning strike once, when the object starts. A column of rays along +z finds
 * players, stuns each one at most once, hides their meshes, and attaches an electrified effect for
 * the powerup's duration. The effect prefab depends on the player's costume and is mirrored for
 * players facing right.
 */
using UnityEngine;

public class LightningHit : MonoBehaviour {
    public float height = 4.5f;
    /// <summary>
    /// Indexed by playerNum, so player numbers must be 0 to 8.
    /// </summary>
    bool[] playersHit = new bool[9];

    void Start()
    {
        PowerupsController powerupController = GameObject.Find("_LevelManager").GetComponent<PowerupsController>();
        SoundManager.Play("Powerup/LightningStrike");
        // Casts 101 rays from z = -1.1. Their y falls from position.y + 2*height to position.y -
        // 6*height in steps of 2*height/25; with a height of 4.5 that is +9 to -27 in 0.36 steps.
        // Each ray's x is jittered within [x-1, x).
        for (int i = 0; i <= 100; i++)
        {
            RaycastHit hit;
            if (Physics.Raycast(new Vector3(transform.position.x - 1 + Random.value, transform.position.y + height * (-i * 2f / 25f + 2f), -1.1f), Vector3.forward, out hit))
            {
                if (hit.collider.gameObject.tag == "Player")
                {
                    GameObject hitObject = hit.collider.gameObject;
                    int hitID = hitObject.GetComponent<MovementController>().playerNum;
                    // A player hit by several rays is affected only by the first.
                    if (!playersHit[hitID])
                    {
                        playersHit[hitID] = true;
                        hitObject.GetComponent<MovementController>().stun(powerupController.lightningSeconds, true);
                        foreach (MeshRenderer m in hitObject.transform.GetComponentsInChildren<MeshRenderer>())
                        {
                            m.enabled = false;
                        }
                        GameObject electrifiedPrefab = GameManager.instance.GetComponent<CostumesManager>().GetCostume(hitID).femaleSkeleton ? powerupController.electrifiedValObject : powerupController.electrifiedHueObject;

                        GameObject electrified = Instantiate(electrifiedPrefab, hitObject.transform.position + new Vector3(0.15f, 0.15f, -8.5f), Quaternion.identity);
                        electrified.transform.parent = hitObject.transform;
                        if (hitObject.GetComponent<MovementController>().IsLookingRight())
                        {
                            // Subtracting twice the x scale negates it, which mirrors the effect;
                            // the position shift then keeps it aligned.
                            electrified.transform.localScale += new Vector3(-electrified.transform.localScale.x * 2, 0, 0);
                            electrified.transform.position += new Vector3(-0.3f, 0, 0);
                        }
                        Suicide suicide = electrified.AddComponent<Suicide>();
                        // Uses the same duration as the stun.
                        suicide.seconds = powerupController.lightningSeconds;
                    }
                }
            }
        }
    }
}
