/*
 * Casts a laser from the object's position along its up axis every frame, bouncing off mirrors,
 * and draws the path with a LineRenderer. Start waits for the palette, picks the laser's colour,
 * and sets up the sparks and layer masks. Only after that does Update run the pulse timer and call
 * UpdateLaser. UpdateLaser resets the bounce counter, lets the recursive FireLaser fill bounceLog
 * with flattened hit points, passes that list to DrawLaser, and then clears it. FireLaser also
 * switches the spark particles and audio through the shared visible flag, and calls HitCheck to
 * stun, kill or break what the beam strikes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Laser : MonoBehaviour
{
    /// <summary>
    /// When false, Update skips the raycast and drawing; the pulse timer flips it.
    /// </summary>
    public bool enabled = true;
    /// <summary>
    /// Palette slot 0 to 3. A value of -2 keeps laserColor as set; any other value outside 0 to 3
    /// is replaced by a random slot in Start.
    /// </summary>
    public int laserInt = -1;
    public Color laserColor = Color.red;
    /// <summary>
    /// Keeps the beam on while pulsing and makes CheckBackplane never hide it.
    /// </summary>
    public bool alwaysOn;
    public float laserAlpha = 0.5f;
    /// <summary>
    /// Digits 0 to 3, used one per pulse by NextColor and rotated so the sequence loops.
    /// </summary>
    public string colorSequence;
    public int bounceLimit = 100;
    public bool killPlayer = false;
    public bool destroyBreakable = false;
    /// <summary>
    /// x is how long the beam stays on and y how long it stays off, in seconds; zero on both axes
    /// disables pulsing.
    /// </summary>
    public Vector2 pulseTime = Vector2.zero;
    public bool stunPlayer = true;
    public float stunTime = 1;
    public float stunForce;


    public GameObject sparks;
    private bool initialized = false;
    public float maxLength = 50;
    public float length;
    /// <summary>
    /// Hit points with z set to zero, in beam order; rebuilt every frame as the line's vertices
    /// after the origin.
    /// </summary>
    List<Vector3> bounceLog = new List<Vector3>();
    /// <summary>
    /// Tracks whether sparks and sound are currently on, so they are only switched when that state
    /// changes.
    /// </summary>
    private bool visible = true;
    
    private LineRenderer line;
    private int bounceCount;
    private float pulseTimer = 0f;

    private LayerMask mask;
    private LayerMask hitMask;

    private Vector3 lastPos = Vector3.zero;
    /// <summary>
    /// Starts at -1 so the first DrawLaser always sets the vertex count.
    /// </summary>
    private int lastBounceCount = -1;
    public bool reflectEnabled;

    private MovementController tempPlayer = null;

    private Transform mainCamera;

    IEnumerator Start()
    {
        GameManager gameManager = GameManager.instance;
        mainCamera = Camera.main.transform;
        // Polls once per frame until the palette is ready; Update does nothing until initialized
        // is set at the end.
        while (!gameManager.IsPaletteReady())
        {
            yield return new WaitForEndOfFrame();
        }
        // Stunning takes precedence when both are set.
        if (stunPlayer && killPlayer)
        {
            killPlayer = false;
        }

        
        // Replaces the prefab reference with a child copy, so later code moves and toggles that
        // instance.
        sparks = Instantiate(sparks);
        sparks.transform.parent = transform;
        visible = false;
        ParticleSystem[] particleSystems = sparks.GetComponentsInChildren<ParticleSystem>();
        foreach (var s in particleSystems)
        {
            s.GetComponent<ParticleSystem>().enableEmission = false;
        }
        line = GetComponent<LineRenderer>();
        // Example: a laserInt of 7 becomes a random slot 0 to 3. A value of -2 is left alone and
        // skips the palette lookup below, so the inspector colour is kept.
        if (laserInt < 0 || laserInt > 3)
        {
            if(laserInt != -2)
                laserInt = Random.Range(0, 4);
        }
        if (laserInt >= 0 && laserInt < 4)
        {
            laserColor = gameManager.getColor(laserInt, ColourPalette.shuffle);
        }


        if (line != null)
        {
            line.SetColors(new Color(laserColor.r, laserColor.g, laserColor.b, laserAlpha), new Color(laserColor.r, laserColor.g, laserColor.b, laserAlpha));
        }
        mask = 1 << LayerMask.NameToLayer("BackPlane");
        // The backplane mask limits CheckBackplane's second ray to the BackPlane layer; the hit
        // mask lets the beam pass through the PlayerOnly layer.
        hitMask = ~(1 << LayerMask.NameToLayer("PlayerOnly"));
        initialized = true;
    }

    void Update()
    {
        if (initialized)
        {
            if (pulseTime != Vector2.zero)
            {
                // When the timer runs out, an enabled beam is switched off for pulseTime.y, and
                // otherwise switched on for pulseTime.x. With alwaysOn set, the else branch runs
                // every time, so it only restarts the on timer and advances the colour.
                if (pulseTimer <= 0)
                {
                    if (enabled && !alwaysOn)
                    {
                        pulseTimer = pulseTime.y;
                        enabled = false;
                        line.enabled = false;
                        // Cleared so that the FireLaser call that brings the beam back restarts
                        // the sparks and plays the audio.
                        visible = false;
                        ParticleSystem[] particleSystems = sparks.GetComponentsInChildren<ParticleSystem>();
                        foreach (var s in particleSystems)
                        {
                            s.GetComponent<ParticleSystem>().enableEmission = false;
                        }
                        AudioSource[] audioSources = gameObject.GetComponentsInChildren<AudioSource>();
                        foreach (var a in audioSources)
                        {
                            a.enabled = false;
                        }
                    }
                    else
                    {
                        pulseTimer = pulseTime.x;
                        if (colorSequence != "")
                        {
                            NextColor();
                        }
                        enabled = true;
                        line.enabled = true;
                        AudioSource[] audioSources = gameObject.GetComponentsInChildren<AudioSource>();
                        foreach (var a in audioSources)
                        {
                            a.enabled = true;
                        }
                    }
                }
                // Counts down after the check, so a new phase starts on the frame the timer
                // reaches zero or below.
                pulseTimer -= Time.deltaTime;
            }
            if (enabled)
            {
                UpdateLaser();
            }
        }
    }

    private void UpdateLaser()
    {
        Vector3 pos = transform.position;
        Vector3 dir = transform.up;
        // Reset before each shot, because FireLaser counts its own recursive calls against
        // bounceLimit.
        bounceCount = 0;
        FireLaser(pos, dir);
        DrawLaser();
        bounceLog.Clear();
    }


    /// <summary>
    /// Each call casts one segment and, on a mirror, calls itself from the hit point with the
    /// reflected direction. Every call that passes the limit check appends one point to bounceLog.
    /// The return value says whether an on-screen hit was found; UpdateLaser ignores it.
    /// </summary>
    private bool FireLaser(Vector3 start, Vector3 dir)
    {
        bounceCount++;
        // With bounceLimit 100, the 101st call in one frame stops without adding a point.
        if (bounceCount > bounceLimit) return false;
        RaycastHit hit = new RaycastHit();
        if (Physics.Raycast(start, dir, out hit, maxLength, hitMask))
        {
            // Only hits within 27 units of the camera in the XY plane count; farther hits end the
            // beam and turn effects off.
            if (QuickDist(hit.point, mainCamera.position) < 27)
            {
                // Scaling by (1,1,0) drops z, so points lie on the z = 0 plane until DrawLaser
                // pulls them forward.
                bounceLog.Add(Vector3.Scale(hit.point, Vector3.up + Vector3.right));
                if (reflectEnabled && hit.collider.gameObject.name.Contains("Mirror"))
                {
                    Vector3 newPos = hit.point;
                    // Reflects the incoming segment about the surface normal. For example, a ray
                    // travelling (1,-1,0) that hits a floor with normal (0,1,0) continues along
                    // (1,1,0).
                    Vector3 reflect = Vector3.Reflect(hit.point - start, hit.normal);

                    FireLaser(newPos, reflect);
                }
                else if (CheckBackplane(hit.point))
                {
                    // Reached when CheckBackplane finds no backplane of the laser's own colour
                    // behind the hit, so the beam counts as visible here.
                    Debug.DrawLine(start, hit.point, Color.green);
                    // Only an already-visible beam applies damage and moves the sparks. The frame
                    // that makes it visible just starts the sparks and audio, so HitCheck first
                    // runs on the next frame.
                    if (visible)
                    {
                        HitCheck(hit);
                        // Pulls the sparks 1.1 units toward -z so they sit in front of the
                        // surface.
                        sparks.transform.position = hit.point - Vector3.forward * 1.1f;
                    }
                    else
                    {
                        ParticleSystem[] particleSystems = sparks.GetComponentsInChildren<ParticleSystem>();
                        foreach (var s in particleSystems)
                        {
                            if (!s.GetComponent<ParticleSystem>().enableEmission)
                            {
                                s.GetComponent<ParticleSystem>().enableEmission = true;
                                s.GetComponent<ParticleSystem>().startColor = laserColor;
                            }
                        }
                        AudioSource[] audioSources = gameObject.GetComponentsInChildren<AudioSource>();
                        foreach (var a in audioSources)
                        {
                            a.Play();
                        }
                        visible = true;
                    }
                }
                else
                {
                    // Hidden case: the hit lies over a backplane whose backNumber equals laserInt,
                    // so effects stop and HitCheck is not called.
                    Debug.DrawLine(start, hit.point, Color.red);
                    if (visible)
                    {
                        ParticleSystem[] particleSystems = sparks.GetComponentsInChildren<ParticleSystem>();
                        foreach (var s in particleSystems)
                        {
                            if (s.GetComponent<ParticleSystem>().enableEmission)
                            {
                                s.GetComponent<ParticleSystem>().enableEmission = false;
                            }
                        }
                        AudioSource[] audioSources = gameObject.GetComponentsInChildren<AudioSource>();
                        foreach (var a in audioSources)
                        {
                            a.Stop();
                        }
                        visible = false;
                    }
                }
                return true;
            }
            else
            {
                // Off-screen hit: the point is still logged so the line reaches it, but there are
                // no sparks or damage.
                Debug.DrawLine(start, hit.point, Color.cyan);
                bounceLog.Add(Vector3.Scale(hit.point, Vector3.up + Vector3.right));
                if (visible)
                {
                    ParticleSystem[] particleSystems = sparks.GetComponentsInChildren<ParticleSystem>();
                    foreach (var s in particleSystems)
                    {
                        s.GetComponent<ParticleSystem>().enableEmission = false;
                    }
                    AudioSource[] audioSources = gameObject.GetComponentsInChildren<AudioSource>();
                    foreach (var a in audioSources)
                    {
                        a.Stop();
                    }
                    visible = false;
                }
                return false;
            }
            
        }
        else
        {
            // Nothing was hit within maxLength, so the line is drawn to a point 1000 units along
            // dir.
            bounceLog.Add(Vector3.Scale(start + dir * 1000, Vector3.up + Vector3.right));
            Debug.DrawRay(start, dir * 1000, laserColor);
            if (visible)
            {
                ParticleSystem[] particleSystems = sparks.GetComponentsInChildren<ParticleSystem>();
                foreach (var s in particleSystems)
                {
                    s.GetComponent<ParticleSystem>().enableEmission = false;
                }
                AudioSource[] audioSources = gameObject.GetComponentsInChildren<AudioSource>();
                foreach (var a in audioSources)
                {
                    a.Stop();
                }
                visible = false;
            }
            return false;
        }


    }

    /// <summary>
    /// Stun and kill apply only to objects tagged Player that have a MovementController. Damage to
    /// breakables is checked separately, so one hit can do both.
    /// </summary>
    private void HitCheck(RaycastHit hit)
    {
        if (stunPlayer || killPlayer)
        {
            if (hit.collider.gameObject.tag == "Player")
            {
                tempPlayer = hit.collider.gameObject.GetComponent<MovementController>();
                if (tempPlayer != null)
                {
                    if (stunPlayer)
                    {
                        // The push points from the hit point toward the centre of the player's
                        // collider, with a length of stunForce.
                        tempPlayer.Hit(stunTime, Vector3.Normalize(hit.collider.bounds.center - hit.point) * stunForce);
                    }
                    else
                    {
                        tempPlayer.Kill(tempPlayer.transform.position);
                        // The achievement and stat are recorded only for a player this machine
                        // controls.
                        if (NetworkManager.playersIControl[tempPlayer.playerNum])
                        {
                            AchievementTracker.CompleteAchievement("gnvt");
                            EOSAchievementManager.SendStat("numDeathLaser", 1);
                        };
                    }
                }
            }
        }
        if (destroyBreakable && hit.collider.tag == "Breakable")
        {
            // Breakables with a Ball component take damage; others are destroyed outright.
            Ball ball = hit.collider.gameObject.GetComponent<Ball>();
            if (ball != null)
            {
                ball.damage();
            }
            else
            {
                Destroy(hit.collider.gameObject);
            }
        }
    }


    /// <summary>
    /// Returns false only when alwaysOn is off and the ray behind the hit finds a BackPlane whose
    /// backNumber equals laserInt. Every other case, including finding no backplane, returns true.
    /// </summary>
    private bool CheckBackplane(Vector3 hitPos)
    {
        if (!alwaysOn)
        {
            RaycastHit hit;
            // Starts 4 units along +z from the hit and looks a further 30 units along +z, on the
            // BackPlane layer only.
            if (Physics.Raycast(hitPos + Vector3.forward * 4, Vector3.forward, out hit, 30, mask))
            {
                Debug.DrawLine(hitPos + Vector3.forward * 4, hit.point, laserColor);
                BackPlane backPlane = hit.collider.gameObject.GetComponent<BackPlane>();
                if (backPlane != null)
                {
                    if (laserInt == backPlane.backNumber)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
            }
        }
        return true;
    }
    /// <summary>
    /// The vertex count and start point are only reset when they change; the other points are
    /// rewritten every frame, as a mirror further along the bounce chain may move.
    /// </summary>
    private void DrawLaser()
    {
        if (line != null)
        {
            if (lastBounceCount != bounceLog.Count)
            {
                line.SetVertexCount(bounceLog.Count + 1);
                lastBounceCount = bounceLog.Count;
            }
            if (lastPos != transform.position)
            {
                // Vertices are drawn one unit toward -z from their logged points.
                line.SetPosition(0, transform.position - Vector3.forward);
                lastPos = transform.position;
            }
            // length is the XY distance from the origin to the first hit only, not the length of
            // the whole bounced path.
            length = QuickDist(transform.position, bounceLog[0]);
            for (int i = 0; i < bounceLog.Count; i++)
            {
                // Vertex i+1 holds bounceLog[i]. For example, two logged points give three
                // vertices: the origin, the first hit and the second hit.
                line.SetPosition(i + 1, bounceLog[i] - Vector3.forward);

            }
        }
    }

    private void NextColor()
    {
        // Example: "0132" sets laserInt to 0 and becomes "1320", so the next pulse uses slot 1.
        int colorDigit = (int)char.GetNumericValue(colorSequence[0]);
        // A non-digit character gives -1 from GetNumericValue; that, and digits above 3, fall
        // through to a random slot.
        if (colorDigit < 0 || colorDigit > 3)
        {
            laserInt = Random.Range(0, 4);
        }
        else
        {
            laserInt = colorDigit;
        }
        laserColor = GameManager.instance.getColor(laserInt, ColourPalette.shuffle);
        line.SetColors(new Color(laserColor.r, laserColor.g, laserColor.b, laserAlpha), new Color(laserColor.r, laserColor.g, laserColor.b, laserAlpha));
        colorSequence = colorSequence.Substring(1) + colorSequence[0];
        ParticleSystem[] particleSystems = sparks.GetComponentsInChildren<ParticleSystem>();
        foreach (var s in particleSystems)
        {
            s.GetComponent<ParticleSystem>().startColor = laserColor;
        }
    }

    /// <summary>
    /// Distance in the XY plane only; for example, (0,0,5) and (3,4,-2) are 5 apart.
    /// </summary>
    private float QuickDist(Vector3 a, Vector3 b)
    {
        return Mathf.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));
    }
}
