/*
 * A colored platform switches its colliders off while the backplane behind it has the same color
 * number, and lets players pass up through it from below. Start is a coroutine: it waits for
 * GameManager's palette, settles a color number (fixed, random, or taken from anotherPlatform),
 * paints the sprite or renderer, and caches the colliders and an enlarged bounding box. Update
 * runs on alternate frames per platform and only near the camera. It raycasts along +z into the
 * BackPlane layer to toggle colliders. It then checks each player in the shared static playerData
 * table, filled through SetPlayerData, and calls Physics.IgnoreCollision from TestBounds and
 * TestJumpable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Platform : MonoBehaviour
{
    /// <summary>
    /// When false, Start paints the platform black, clears isJumpable and disables the component.
    /// </summary>
    public bool isColored = false;
    public bool isJumpable = true;
    /// <summary>
    /// -1 lets Start draw a number or copy anotherPlatform's; any other value is used as the color
    /// number directly, and anotherPlatform is then ignored.
    /// </summary>
    public int specificColor = -1;
    /// <summary>
    /// When set, ToggleCollider moves the whole GameObject between the "Platform" and
    /// "PlatformNoPlayer" layers instead of enabling or disabling the collider.
    /// </summary>
    public bool playersOnly;
    /// <summary>
    /// Read only when specificColor is -1: Start waits until that platform IsItReady, copies its
    /// number and, with differentFromIt, picks one that differs.
    /// </summary>
    public GameObject anotherPlatform;
    public bool differentFromIt;
    public float slipperiness;
    public bool useRightForNormal;//if 2d depth perception doesn't work, the x-axis is used instead of the y for jump calculation
    public bool showJumpableRay = false;
    /// <summary>
    /// Start also forces this true when the object has no colliders, and Update then skips all
    /// collider work.
    /// </summary>
    public bool colorOnly = false;
    public ColourPalette palette = ColourPalette.shuffle;

    /// <summary>
    /// Position at which platBounds and colliderPos were last rebuilt; a mismatch in Update means
    /// the platform has moved.
    /// </summary>
    private Vector3 startPos;

    private GameManager gameManager;
    private SpriteRenderer sprite;
    private Color platformColor;
    private int platformNumber;
    private bool isActive = true;
    private Collider[] colliders;
    /// <summary>
    /// One ray origin per collider, in the same order as colliders.
    /// </summary>
    private Vector3[] colliderPos;
    /// <summary>
    /// Offset from the transform to the single collider's centre, kept so the ray origin can follow
    /// the transform while that collider is disabled.
    /// </summary>
    private Vector3 centerOffset;
    private bool oneCollider;
    /// <summary>
    /// Raised once the color number is final; other platforms poll it through IsItReady before
    /// copying the number.
    /// </summary>
    private bool isReady = false;
    private LayerMask mask;
    private Color jumpRay = Color.red;
    private Transform mainCamera;
    /// <summary>
    /// 0 or 1; Update only works on frames whose count has this parity.
    /// </summary>
    private int updateFrame;

    private Vector3 currPos;
    /// <summary>
    /// Union of the collider bounds grown by 6.4 in x and y, used by TestBounds as a cheap first
    /// test.
    /// </summary>
    private Bounds platBounds;
    /// <summary>
    /// Indices of the colliders with the smallest and largest centre x; TestBounds uses them to
    /// release a player past either end.
    /// </summary>
    private int leftMost = 0, rightMost = 0;
    /// <summary>
    /// Shared toggle flipped by each Start, so successive platforms get alternating updateFrame
    /// values and split the per-frame work.
    /// </summary>
    static bool staggerUpdate = false;
    /// <summary>
    /// Nine slots indexed by player number, shared by every Platform; an index outside 0 to 8
    /// throws IndexOutOfRangeException.
    /// </summary>
    public static PlayerData[] playerData = new PlayerData[9];

    /// <summary>
    /// Latest snapshot of one player; TestJumpable derives the feet point from position, upDir and
    /// height.
    /// </summary>
    public class PlayerData
    {
        public Vector3 position;
        public float height;
        public Collider collider;
        public Vector3 upDir;

        public PlayerData(Vector3 newPosition, float newHeight, Collider newCollider, Vector3 newUpDir)
        {
            position = newPosition;
            height = newHeight;
            collider = newCollider;
            upDir = newUpDir;
        }

        /// <summary>
        /// Overwrites in place so SetPlayerData can keep reusing the slot's instance.
        /// </summary>
        public void Set(Vector3 newPosition, float newHeight, Collider newCollider, Vector3 newUpDir)
        {
            position = newPosition;
            height = newHeight;
            collider = newCollider;
            upDir = newUpDir;
        }
    }

    // Use this for initialization
    IEnumerator Start()
    {
        // && binds tighter than ||, so the original palette is always replaced with shuffle, while
        // waterfall is only replaced in RunTeam mode.
        if (palette == ColourPalette.original || palette == ColourPalette.waterfall && GameManager.instance.gameMode == (int)gameModes.RunTeam) {
            palette = ColourPalette.shuffle;
        }

        sprite = gameObject.GetComponent<SpriteRenderer>();
        gameManager = (GameManager)GameManager.instance.GetComponent(typeof(GameManager));
        // getColor below needs the palette, so this polls GameManager every frame until it reports
        // ready.
        while (!gameManager.IsPaletteReady())
        {
            yield return new WaitForEndOfFrame();
        }
        // A mask with only the BackPlane layer, so the forward rays in Update hit nothing else.
        mask = 1 << LayerMask.NameToLayer("BackPlane");
        if (isColored)
        {
            if (specificColor != -1)
            {
                platformNumber = specificColor;
            }
            else
            {
                // Random first pick, which is overwritten when anotherPlatform is set.
                platformNumber = gameManager.getRandColor(gameObject.GetInstanceID());
                if (anotherPlatform != null)
                {
                    while (!anotherPlatform.GetComponent<Platform>().IsItReady())
                    {
                        yield return new WaitForSeconds(0.01f);
                    }
                    int colorCheckFirst = anotherPlatform.GetComponent<Platform>().GetNumber();
                    platformNumber = anotherPlatform.GetComponent<Platform>().GetNumber();
                    if (differentFromIt)
                    {
                        // Offline it rerolls until the number differs. Networked it makes no
                        // random draw and takes the next number mod 4, e.g. 3 becomes 0, so the
                        // result depends only on the other platform's number.
                        if (NetworkManager.instance == null)
                        {
                            while (platformNumber == colorCheckFirst)
                            {
                                platformNumber = gameManager.getRandColor(gameObject.GetInstanceID());
                            }
                        }
                        else if (platformNumber == colorCheckFirst)
                        {
                            platformNumber = (platformNumber + 1) % 4;
                        }
                    }
                }
            }
            platformColor = gameManager.getColor(platformNumber, palette);
            // Raised before the colliders are cached, because waiting platforms only need the
            // number.
            isReady = true;
            if (sprite != null)
            {
                sprite.color = platformColor;
            }
            else
            {
                GetComponent<Renderer>().material.color = platformColor;
            }
            colliders = GetComponents<Collider>();
            colliderPos = new Vector3[colliders.Length];
            if (colliders.Length == 1)
            {
                // With a single collider, Update raycasts from the transform plus centerOffset.
                // startPos is not set here and stays zero, so the first Update at any position
                // other than the origin rebuilds platBounds.
                oneCollider = true;
                centerOffset = colliders[0].bounds.center - transform.position;

                platBounds = colliders[0].bounds;
            }
            else if(colliders.Length == 0)
            {
                // With nothing to toggle or collide with, only the color is kept and the component
                // is disabled.
                colorOnly = true;
                enabled = false;
            }
            else
            {
                for (int i = 0; i < colliders.Length; i++)
                {
                    colliderPos[i] = colliders[i].bounds.center;
                    // leftMost and rightMost start at 0 and never exceed i, so they always index
                    // an entry that is already filled.
                    if (colliderPos[i].x < colliderPos[leftMost].x)
                    {
                        leftMost = i;
                    }
                    if (colliderPos[i].x > colliderPos[rightMost].x)
                    {
                        rightMost = i;
                    }

                    if (i == 0)
                    {
                        platBounds = colliders[i].bounds;
                    }
                    else
                    {
                        platBounds.Encapsulate(colliders[i].bounds);
                    }
                }
                startPos = transform.position;
            }
            // Expand adds to the total size, so each side grows by 3.2. Example: a 10-wide
            // collider at x=0 gives bounds from -8.2 to 8.2.
            platBounds.Expand(Vector3.up * 6.4f + Vector3.right * 6.4f);
        }
        else
        {
            // An uncolored platform is a plain black solid that is never passed through, and its
            // Update is switched off.
            isJumpable = false;
            if (sprite != null)
            {
                sprite.color = new Color(0, 0, 0, 1);
            }
            else if (GetComponent<Renderer>() != null)
            {
                GetComponent<Renderer>().material.color = new Color(0, 0, 0, 1);
            }
            enabled = false;
        }
        mainCamera = Camera.main.transform;
        // The first platform gets 1, the next 0, and so on.
        updateFrame = staggerUpdate ? 0 : 1;
        staggerUpdate = !staggerUpdate;
    }

    void Update()
    {
        // Work happens only when the platform is ready and colored, on its own frame parity, and
        // within 40 units of the camera in the xy plane, because QuickDist ignores z.
        if (isReady && isColored && Time.frameCount % 2 == updateFrame && QuickDist(transform.position, mainCamera.position) < 40f)
        {
            currPos = transform.position;

            if (!oneCollider && !colorOnly)
            {
                bool platActive;
                // After a move, enabled colliders supply fresh bounds, while disabled ones are
                // shifted by the position delta.
                if (startPos != currPos)
                {
                    for (int i = 0; i < colliders.Length; i++)
                    {
                        if (colliders[i].enabled)
                        {
                            colliderPos[i] = colliders[i].bounds.center;
                            if (i == 0)
                            {
                                platBounds = colliders[i].bounds;
                            }
                            else
                            {
                                platBounds.Encapsulate(colliders[i].bounds);
                            }
                        }
                        else
                        {
                            // Shifted by the movement since the last rebuild, so this collider's
                            // ray origin keeps tracking the platform while its bounds are not
                            // read.
                            colliderPos[i] += currPos - startPos;
                        }
                    }
                    //Based on player size and platform size
                    platBounds.Expand(Vector3.up * 6.4f + Vector3.right * 6.4f);
                    startPos = currPos;
                }
                //only needs to execute whenever the platform has no colliders active
                //But consistent execution simplifies the math
                platActive = false;
                for (int i = 0; i < colliders.Length; i++)
                {
                    RaycastHit hit;
                    // Each collider casts its own 30-unit ray along +z, so parts over different
                    // backgrounds toggle separately. When no BackPlane is hit, that collider keeps
                    // its current state.
                    if (Physics.Raycast(colliderPos[i], Vector3.forward, out hit, 30f, mask))
                    {
                        Debug.DrawLine(colliderPos[i], hit.point);
                        BackPlane backplane = hit.collider.gameObject.GetComponent<BackPlane>();
                        if (backplane)
                        {
                            // Matching the background's number turns the collider off so players
                            // fall through; any other number turns it back on.
                            if (platformNumber == backplane.backNumber)
                            {
                                ToggleCollider(colliders[i], false);
                            }
                            else
                            {
                                ToggleCollider(colliders[i], true);
                            }
                        }
                    }
                    platActive = platActive || colliders[i].enabled;
                }
                // True if any collider is still enabled; this replaces the per-collider value that
                // ToggleCollider wrote.
                isActive = platActive;
            }
            else if (!colorOnly)
            {
                if (startPos != currPos)
                {
                    platBounds = colliders[0].bounds;
                    //Based on player size and platform size
                    platBounds.Expand(Vector3.up * 6.4f + Vector3.right * 6.4f);
                    startPos = currPos;
                }
                // The offset is refreshed only while the collider is enabled; when it is disabled,
                // the last offset is reused.
                if (colliders[0].enabled)
                {
                    centerOffset = colliders[0].bounds.center - currPos;
                }
                RaycastHit hit;
                if (Physics.Raycast(currPos + centerOffset, Vector3.forward, out hit, 30f, mask))
                {
                    Debug.DrawLine(currPos + centerOffset, hit.point);
                    BackPlane backplane = hit.collider.gameObject.GetComponent<BackPlane>();
                    if (backplane)
                    {
                        if (platformNumber == backplane.backNumber)
                        {
                            ToggleCollider(colliders[0], false);
                        }
                        else
                        {
                            ToggleCollider(colliders[0], true);
                        }
                    }
                }
            }
            // For each player inside the enlarged bounds, each enabled box collider ignores that
            // player while TestJumpable is true and collides otherwise. Colliders of other types
            // are left alone.
            if (isJumpable && isActive)
            {
                for (int i = 0; i < 9; i++)
                {
                    if (playerData[i] != null && playerData[i].collider != null)
                    {
                        if (TestBounds(i))
                        {
                            if (!oneCollider)
                            {
                                for (int j = 0; j < colliders.Length; j++)
                                {
                                    if (colliders[j].enabled && colliders[j] is BoxCollider)
                                    {
                                        Physics.IgnoreCollision(playerData[i].collider, colliders[j], TestJumpable(i, (BoxCollider)colliders[j]));
                                    }
                                }
                            }
                            else if (colliders[0].enabled && colliders[0] is BoxCollider)
                            {
                                Physics.IgnoreCollision(playerData[i].collider, colliders[0], TestJumpable(i, (BoxCollider)colliders[0]));
                            }
                        }
                    }
                    else
                    {
                        // A slot with no player collider is emptied.
                        ClearPlayerData(i);
                    }
                }
            }
        }
    }

    #region Public Methods
    public bool IsItReady()
    {
        return isReady;
    }

    public int GetNumber()
    {
        return platformNumber;
    }

    public bool GetActive()
    {
        return isActive;
    }

    /// <summary>
    /// ToBlack makes the platform an uncolored solid with every collider on, and Update stops
    /// acting through isColored. Otherwise it draws a new random color, re-caches the collider
    /// arrays and re-enables the component.
    /// </summary>
    public void ChangeColored(bool ToBlack)
    {
        if(ToBlack)
        {
            isColored = false;
            Collider[] cols = GetComponents<Collider>();
            foreach(Collider col in cols)
            {
                col.enabled = true;
            }
            if (sprite != null)
            {
                sprite.color = new Color(0, 0, 0, 1);
            }
            else
            {
                GetComponent<Renderer>().material.color = new Color(0, 0, 0, 1);
            }
        }
        else
        {
            isColored = true;
            platformNumber = gameManager.getRandColor(gameObject.GetInstanceID());
            platformColor = gameManager.getColor(platformNumber, palette);
            if (sprite != null)
            {
                sprite.color = platformColor;
            }
            else
            {
                GetComponent<Renderer>().material.color = platformColor;
            }
            colliders = GetComponents<Collider>();
            colliderPos = new Vector3[colliders.Length];
            if (colliders.Length == 1)
            {
                oneCollider = true;
            }
            else
            {
                for (int i = 0; i < colliders.Length; i++)
                {
                    colliderPos[i] = colliders[i].bounds.center;
                }
            }
            isReady = true;
            enabled = true;
        }
    }

    /// <summary>
    /// Steps through colorSet 0→1→2→3→0 by matching the current color, e.g. colorSet[3] becomes
    /// colorSet[0] with number 0. A color that matches no entry is kept and reapplied.
    /// </summary>
    public void ChangeColor()
    {
        if (gameManager.colorSet[0] == platformColor)
        {
            platformColor = gameManager.colorSet[1];
            platformNumber = 1;
        }
        else if (gameManager.colorSet[1] == platformColor)
        {
            platformColor = gameManager.colorSet[2];
            platformNumber = 2;
        }
        else if (gameManager.colorSet[2] == platformColor)
        {
            platformColor = gameManager.colorSet[3];
            platformNumber = 3;
        }
        else if (gameManager.colorSet[3] == platformColor)
        {
            platformColor = gameManager.colorSet[0];
            platformNumber = 0;
        }
        if (sprite != null)
        {
            sprite.color = platformColor;
        }
        else
        {
            GetComponent<Renderer>().material.color = platformColor;
        }
    }

    public int GetColorNum()
    {
        return platformNumber;
    }

    /// <summary>
    /// Looks up the color by number in this platform's palette; colliders and isReady are
    /// untouched.
    /// </summary>
    public void SetColor(int newColor)
    {
        platformNumber = newColor;
        platformColor = gameManager.getColor(newColor, palette);
        if (sprite != null)
        {
            sprite.color = platformColor;
        }
        else
        {
            GetComponent<Renderer>().material.color = platformColor;
        }
    }

    /// <summary>
    /// The same test Update runs, on demand. It returns false for an empty slot, a missing player
    /// collider, a platform that is not jumpable, or a collider that is not a BoxCollider.
    /// </summary>
    public bool GetJumpable(int playerNum, Collider checkCollider)//to be used if player isn't responding to _platforms, gets checked anyways 
    {
        return (playerData[playerNum] != null && playerData[playerNum].collider != null && isJumpable && checkCollider is BoxCollider && TestJumpable(playerNum, (BoxCollider)checkCollider));
    }

    public void RefreshPlayerList()
    {
    }
    #endregion //Public Methods

    #region Private Methods
    bool TestBounds(int playerNum)
    {
        bool boundValue = platBounds.Contains(playerData[playerNum].position);
        if (showJumpableRay)
        {
            Debug.DrawRay(platBounds.center - platBounds.extents.x * Vector3.right - platBounds.extents.y * Vector3.up, platBounds.size.x * Vector3.right, Color.green);
            Debug.DrawRay(platBounds.center - platBounds.extents.x * Vector3.right + platBounds.extents.y * Vector3.up, platBounds.size.x * Vector3.right, Color.green);
            Debug.DrawRay(platBounds.center - platBounds.extents.x * Vector3.right - platBounds.extents.y * Vector3.up, platBounds.size.y * Vector3.up, Color.green);
            Debug.DrawRay(platBounds.center + platBounds.extents.x * Vector3.right - platBounds.extents.y * Vector3.up, platBounds.size.y * Vector3.up, Color.green);
            Debug.DrawRay(platBounds.center + Vector3.right * (platBounds.extents.x - (10 * 0.32f) + 0.4f), Vector3.up);
            Debug.DrawRay(platBounds.center - Vector3.right * (platBounds.extents.x - (10 * 0.32f) + 0.4f), Vector3.up);
        }
        // The 3.2 added per side is subtracted back, so each limit lies 0.4 beyond the colliders'
        // own edge. A player farther out, though still inside platBounds, has collisions with the
        // end collider ignored and counts as outside.
        if (boundValue == true)
        {
            if (!oneCollider)
            {
                if (colliders[leftMost].enabled && platBounds.center.x - (platBounds.extents.x - (10 * 0.32f)) - 0.4f > playerData[playerNum].position.x)
                {
                    Physics.IgnoreCollision(playerData[playerNum].collider, colliders[leftMost], true);
                    boundValue = false;

                }
                else if (colliders[rightMost].enabled && platBounds.center.x + (platBounds.extents.x - (10 * 0.32f)) + 0.4f < playerData[playerNum].position.x)
                {
                    Physics.IgnoreCollision(playerData[playerNum].collider, colliders[rightMost], true);
                    boundValue = false;
                }
            }
            else if (colliders[0].enabled)
            {
                // Example: a 10-wide collider at x=0 has extents 8.2, so the limit is 8.2 - 3.2 +
                // 0.4 = 5.4, and a player at x=6 is released.
                if (Mathf.Abs(platBounds.center.x - playerData[playerNum].position.x) > platBounds.extents.x - (10 * 0.32f) + 0.4f)
                {

                    Physics.IgnoreCollision(playerData[playerNum].collider, colliders[0], true);
                    boundValue = false;
                }
            }
        }
        return boundValue;
    }

    /// <summary>
    /// Returns true, meaning Update ignores the collision, when the player's feet are not above the
    /// platform's lower face as measured along its normal.
    /// </summary>
    bool TestJumpable(int playerNum, BoxCollider checkCollider)
    {
        Vector3 platNormal;
        Vector3 center = checkCollider.bounds.center;
        // Half sizes come from the collider's local size times this transform's localScale,
        // measured along the platform's own axes rather than world-aligned bounds.
        Vector3 extents = Vector3.Scale(checkCollider.size, transform.localScale)/2;

        if (!useRightForNormal)
        {
            platNormal = transform.up;
        }
        else
        {
            platNormal = transform.right;
        }
        // Flipped so the normal points upward, so the face used below is the lower one even when
        // the platform is upside down.
        if (platNormal.y < 0)
        {
            platNormal *= -1;
        }
        // Dropping z keeps the angle test in the xy plane.
        platNormal = Vector3.Scale(platNormal, Vector3.up + Vector3.right);
        if (showJumpableRay)
        {
            Debug.DrawRay(center - platNormal.normalized * extents.y, RelDir(platNormal * 10, playerData[playerNum].upDir), QuickAngle(RelDir(platNormal, playerData[playerNum].upDir), playerData[playerNum].position - (Vector3.up * playerData[playerNum].height / 2) - (center - platNormal.normalized * extents.y)) >= 90f ? Color.green : Color.red);
            Debug.DrawLine(center - RelDir(platNormal, playerData[playerNum].upDir) * extents.y, playerData[playerNum].position - playerData[playerNum].upDir * playerData[playerNum].height / 2, Color.blue);
        }
        
        // The face point is the centre minus the RelDir-rotated normal times the half thickness.
        // The feet point is the position minus upDir times half the height. An angle of 90° or
        // more from the normal means the feet are level with or below that face. With
        // useRightForNormal, the thickness runs along local x, so extents.x is used instead.
        if (!useRightForNormal)
        {
            return (QuickAngle(RelDir(platNormal, playerData[playerNum].upDir), playerData[playerNum].position - (playerData[playerNum].upDir * playerData[playerNum].height / 2) - (center - RelDir(platNormal, playerData[playerNum].upDir) * extents.y)) >= 90f);
        }

        //Less-generalized code to fight floating point errors
        return (QuickAngle(RelDir(platNormal, playerData[playerNum].upDir), playerData[playerNum].position - (playerData[playerNum].upDir * playerData[playerNum].height / 2) - (center - RelDir(platNormal, playerData[playerNum].upDir) * extents.x)) >= 90f);
    }

    void ToggleCollider(Collider targetCollider, bool state)
    {
        // Layer swapping changes the whole object, so in this mode the per-collider targetCollider
        // is not used.
        if (playersOnly)
        {
            if (state)
            {
                gameObject.layer = LayerMask.NameToLayer("Platform");
                isActive = true;
            }
            else
            {
                gameObject.layer = LayerMask.NameToLayer("PlatformNoPlayer");
                isActive = false;
            }
        }
        else
        {
            targetCollider.enabled = state;
            isActive = state;
        }
    }

    float QuickAngle(Vector3 a, Vector3 b)
    {
        // Angle in degrees from 0 to 180; a zero-length input gives NaN, and NaN >= 90 is false in
        // TestJumpable.
        return Mathf.Acos((a.x * b.x + a.y * b.y + a.z * b.z) / (Mathf.Sqrt((a.x * a.x) + (a.y * a.y) + (a.z * a.z)) * Mathf.Sqrt((b.x * b.x) + (b.y * b.y) + (b.z * b.z)))) * Mathf.Rad2Deg;
    }

    float QuickDist(Vector3 a, Vector3 b)
    {
        // Distance in the xy plane only.
        return Mathf.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));
    }

    public static void ClearPlayerData()
    {
        // A fresh array drops every player for all platforms at once.
        playerData = new PlayerData[9];
    }

    public static void ClearPlayerData(int playerNum)
    {
        playerData[playerNum] = null;
    }

    /// <summary>
    /// Creates the entry on first use and updates it in place afterwards.
    /// </summary>
    public static void SetPlayerData(int playerNum, Vector3 newPosition, float newHeight, Collider newCollider, Vector3 newUpDir)
    {
        if(playerData[playerNum] == null)
        {
            playerData[playerNum] = new PlayerData(newPosition, newHeight, newCollider, newUpDir);
        }
        else
        {
            playerData[playerNum].Set(newPosition, newHeight, newCollider, newUpDir);
        }
    }

    Vector3 RelDir(Vector3 dir, Vector3 upDir)
    {
        // Rotates dir in the xy plane by the matrix with cosine upDir.y and sine upDir.x, dropping
        // z. Example: upDir (0,-1) gives (-dir.x, -dir.y).
        if (upDir == Vector3.up)
        {
            return dir;
        }
        return new Vector3(dir.x * upDir.y + dir.y * -upDir.x, dir.x * upDir.x + dir.y * upDir.y, 0);
    }
    #endregion //Private Methods
}
