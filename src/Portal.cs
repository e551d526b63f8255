/*
 * A portal teleports objects tagged Player or Enemy from its trigger to exit's position whenever
 * the backplane color behind it differs from the number of the Platform on the same object.
 * Trigger callbacks keep the list of occupants. Update reads the background by raycasting along
 * +z, moves every occupant, plays a sound, spawns particle effects and counts the portal use for
 * local players. Particle emission on the portal and exit is on while the colors differ and off
 * while they match. In RunTeam mode the Platform components are removed, both sprites turn white
 * and the background is never sampled.
 */
using UnityEngine;
using System.Collections.Generic;

public class Portal : MonoBehaviour {

    public GameObject exit;
    public GameObject particle;

    private List<GameObject> objectsIn = new List<GameObject>();

    /// <summary>
    /// Defaults to 0 and stays 0 in RunTeam mode, where no ray is cast.
    /// </summary>
    private int currentColour;

    private List<ParticleSystem> particleEffects = new List<ParticleSystem>();
    /// <summary>
    /// Starts true so that the first frame with matching colors switches emission off.
    /// </summary>
    private bool particlesActive = true;
    private Color spriteColor = Color.white;

    private Platform myPlatform;

    private LayerMask mask;

    private GameObject entryParticle;
    private GameObject exitParticle;

    // Use this for initialization
    void Start () {
        mask = 1 << LayerMask.NameToLayer("BackPlane");
        myPlatform = GetComponent<Platform>();
        if (GameManager.instance.gameMode == (int)gameModes.RunTeam)
        {
            Destroy(myPlatform);
            Destroy(exit.GetComponent<Platform>());
            gameObject.GetComponent<SpriteRenderer>().color = Color.white;
            exit.GetComponent<SpriteRenderer>().color = Color.white;
        }
    }
	
	// Update is called once per frame
	void Update () {
		// White acts as "not yet captured", so the tint is taken once the sprite has another
		// color. While the sprite stays white, as after Start in RunTeam mode, this block runs
		// every frame.
		if(spriteColor == Color.white)
        {
            spriteColor = gameObject.GetComponent<SpriteRenderer>().color;
            particleEffects.Clear();
            Vector3 colVec = Vector3.zero;
            foreach(ParticleSystem part in gameObject.GetComponentsInChildren<ParticleSystem>())
            {
                colVec.x = spriteColor.r;
                colVec.y = spriteColor.g;
                colVec.z = spriteColor.b;
                // The RGB vector is scaled to length 0.75. Example: red (1,0,0) becomes
                // (0.75,0,0), and white becomes about 0.433 per channel. Alpha is kept from each
                // system.
                colVec = colVec.normalized * 0.75f;
                part.GetComponent<ParticleSystem>().startColor = new Color(colVec.x, colVec.y, colVec.z, part.GetComponent<ParticleSystem>().startColor.a);
                particleEffects.Add(part);
            }
            foreach (ParticleSystem part in exit.GetComponentsInChildren<ParticleSystem>())
            {
                // The exit's particles take the sprite color unscaled.
                part.GetComponent<ParticleSystem>().startColor = new Color(spriteColor.r, spriteColor.g, spriteColor.b, part.GetComponent<ParticleSystem>().startColor.a);
                particleEffects.Add(part);
            }
        }
        RaycastHit hit;
        if(GameManager.instance.gameMode != (int)gameModes.RunTeam)
        {
            if (Physics.Raycast(transform.position, Vector3.forward, out hit, 30, mask))
            {
                BackPlane backplane = hit.collider.gameObject.GetComponent<BackPlane>();
                if (backplane)
                {
                    currentColour = backplane.backNumber;
                }
            }
        }
        
        // Colors differ: every occupant is moved at once. The sound and effect play once per
        // batch, and the stat counts only occupants whose MovementController is not remote.
        if (currentColour != myPlatform.GetColorNum())
        {
            if (exit != null && objectsIn.Count > 0)
            {
                if(particle != null)
                {
                    SpawnParticle();
                }
                SoundManager.Play("Environment/PortalSound");
                MovementController movControl;
                foreach (GameObject occupant in objectsIn)
                {
                    if (occupant != null)
                    {
                        occupant.transform.position = exit.gameObject.transform.position;
                        movControl = occupant.GetComponent<MovementController>();
                        if(movControl != null && !movControl.GetIsRemote())
                        {
                            StatTracker.ModStat("numPortal", 1);
                        }
                    }
                }
                // A fresh list, so an object has to enter the trigger again before it can be
                // teleported again.
                objectsIn = new List<GameObject>();
            }
            if (!particlesActive)
            {
                for (int i = 0; i < particleEffects.Count; i++)
                {
                    particleEffects[i].enableEmission = true;
                }
                particlesActive = true;
            }
        }
        else if(currentColour == myPlatform.GetColorNum())
        {
            // Matching colors only change emission; occupants stay where they are.
            if (particlesActive)
            {
                for (int i = 0; i < particleEffects.Count; i++)
                {
                    particleEffects[i].enableEmission = false;
                }
                particlesActive = false;
            }
        }
    }

    /// <summary>
    /// The Contains check keeps each object listed once, however often it enters.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        if (AllowPassage(other.gameObject.tag))
        {
            if (!objectsIn.Contains(other.gameObject))
            {
                objectsIn.Add(other.gameObject);
            }
        }
    }

    
    void OnTriggerExit(Collider other)
    {
        if (AllowPassage(other.gameObject.tag))
        {
            if (objectsIn.Contains(other.gameObject))
            {
                objectsIn.Remove(other.gameObject);
            }
        }
    }
    
    void SpawnParticle()
    {
        // Two new instances per call, tinted with the unscaled sprite color; nothing here destroys
        // them.
        entryParticle = Instantiate(particle);
        entryParticle.transform.position = transform.position;
        foreach (ParticleSystem part in entryParticle.GetComponentsInChildren<ParticleSystem>())
        {
            part.GetComponent<ParticleSystem>().startColor = spriteColor;
        }
        exitParticle = Instantiate(particle);
        exitParticle.transform.position = exit.transform.position;
        foreach (ParticleSystem part in exitParticle.GetComponentsInChildren<ParticleSystem>())
        {
            part.GetComponent<ParticleSystem>().startColor = spriteColor;
        }
    }

    bool AllowPassage(string objectTag)
    {
        return (objectTag == "Player" || objectTag == "Enemy");
    }
}
