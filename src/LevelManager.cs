/*
 * Runs a scrolling level. Each frame it collects the objects tagged Player and publishes their
 * data to Platform. It also kills players who stray too far from the camera, decides when the
 * level ends, and spawns coloured backplanes on a timer. Update does this bookkeeping and
 * refreshes playerList, which LateUpdate then uses to move the main camera along scrollDir. The
 * camera moves for auto-scroll, sudden death, waypoint catch-up, or a player ahead of a scroll
 * line placed scrollOffset in front of the camera. Camera waypoints are taken in order as the
 * camera passes them, and through GetWaypoint they can change scroll direction, offset and
 * auto-scroll.
 */
using System;
using UnityEngine;
#nullable disable
public class LevelManager : MonoBehaviour
{
  public string levelName = "";
  public string levelDescription = "";
  public ColourPalette levelPalette;
  public string startingComment = "go";
  /// <summary>
  /// When true and autoZoom is off, off-camera players are killed and the level-end checks in
  /// Update run at all.
  /// </summary>
  public bool killOffscreen = true;
  public bool isBowhemoth;
  public bool lockCamera;
  /// <summary>
  /// Distance along the scroll line from the camera to the line players must cross to push the
  /// camera. Waypoint passing is also measured from this point.
  /// </summary>
  public float scrollOffset;
  public Vector3 scrollDir = Vector3.right;
  /// <summary>
  /// A non-zero value replaces scrollDir as the direction of the scroll line, while the camera
  /// itself still moves along scrollDir.
  /// </summary>
  public Vector3 scrollLineOverride = Vector3.zero;
  public bool disableScrollLine;
  public bool drawScrollLine;
  /// <summary>
  /// Visited in order; an empty array turns waypoint following off in Start.
  /// </summary>
  public Transform[] cameraWaypoint;
  public bool loopWaypoints;
  public bool waypointUsesScrollLine;
  /// <summary>
  /// Camera speed while sudden death is on. LateUpdate enables sudden death when at most one player
  /// remains or when Start forces it.
  /// </summary>
  public float suddenDeathSpeed = 1f;
  /// <summary>
  /// Camera speed after a waypoint is passed, kept until no player is ahead of the scroll line.
  /// </summary>
  public float catchupSpeed = 15f;
  /// <summary>
  /// Fraction of the gap to a leading player that the camera may cover in one frame.
  /// </summary>
  public float lerpRate = 0.15f;
  public bool autoZoom;
  public float autoZoomSpeed = 5f;
  public Vector2 autoZoomMinMax = new Vector2(10f, 20f);
  public Font timerFont;
  public float levelTime = 60f;
  public bool showTimer = true;
  public bool pauseTimer;
  public GameObject backplane;
  public float animationModifier = 1f;
  /// <summary>
  /// Digits 0 to 3, used one per backplane and cycled. An empty string selects random colours
  /// instead.
  /// </summary>
  public string colorSequence;
  public float switchRate = 1.4f;
  public bool lastStandingWins;
  /// <summary>
  /// At -1, the end of a colour-master round awards the gamepad player a score and uses transition
  /// code -10. Any other value uses -11 and awards no score.
  /// </summary>
  public int colourmasterFirstPlayer = -1;
  public float autoScrollSpeed = 5f;
  public float onlineScrollSpeed = 3f;
  public float onlineLastManSpeed = 7f;
  public bool checkpointReached;
  public GameObject transition;
  public string forceNextLevel;
  private int lastColor = -1;
  private GameObject[] playerList;
  private GameManager gameManager;
  private Transform mainCamera;
  private bool useWaypoints;
  /// <summary>
  /// Last seen position of the first waypoint, so Update can notice when it moves and re-aim
  /// scrollDir.
  /// </summary>
  private Vector3 startWaypoint;
  private int currWaypoint;
  private bool suddenDeath;
  private bool autoScroll;
  private Vector3 targetPosition;
  /// <summary>
  /// Per-player distance along scrollDir from the scroll line, indexed by playerNum, so player
  /// numbers 0 to 8 fit.
  /// </summary>
  private float[] playerDistances = new float[9];
  private bool forceSuddenDeath;
  private GUIStyle guiStyle;
  /// <summary>
  /// Set when a waypoint is passed, and kept only while some player stays ahead of the scroll line.
  /// </summary>
  private bool catchingUp;
  /// <summary>
  /// Seconds until the next backplane spawn. It is refilled by adding switchRate, so any overshoot
  /// carries into the next interval.
  /// </summary>
  private float switchTimer;
  /// <summary>
  /// Latches once a level-end transition starts, so the end checks cannot fire again.
  /// </summary>
  private bool levelEnd;

  private void Start()
  {
    this.gameManager = (GameManager) GameManager.instance.GetComponent(typeof (GameManager));
    if (this.gameManager.transition == null)
      this.gameManager.transition = this.transition;
    this.mainCamera = Camera.main.transform;
    // Platform's player data is cleared here and refilled by Update every frame.
    Platform.ClearPlayerData();
    this.useWaypoints = this.cameraWaypoint.Length != 0;
    if (this.useWaypoints)
    {
      // With waypoints, the initial scroll direction points from the camera's start position to
      // the first waypoint.
      this.scrollDir = this.cameraWaypoint[0].position - this.mainCamera.position;
      this.startWaypoint = this.cameraWaypoint[0].position;
    }
    // Online play or the RunTeam mode forces sudden death from the start, at onlineScrollSpeed.
    if (NetworkManager.instance != null || GameManager.instance.gameMode == (int) gameModes.RunTeam)
    {
      this.suddenDeathSpeed = this.onlineScrollSpeed;
      this.forceSuddenDeath = true;
    }
    this.guiStyle = new GUIStyle();
    this.guiStyle.font = this.timerFont;
    this.guiStyle.fontSize = 200;
    this.guiStyle.alignment = TextAnchor.MiddleCenter;
    this.guiStyle.normal.textColor = UnityEngine.Color.black;
    this.switchTimer = this.switchRate;
  }

  private void Update()
  {
    // If the first waypoint has moved since it was last seen, scrollDir is re-aimed from the
    // camera to it.
    if (this.useWaypoints && this.startWaypoint != this.cameraWaypoint[0].position)
    {
      this.scrollDir = this.cameraWaypoint[0].position - this.mainCamera.position;
      this.startWaypoint = this.cameraWaypoint[0].position;
    }
    // Rebuilt every frame, so removed players drop out. LateUpdate reads this same array
    // afterwards.
    this.playerList = GameObject.FindGameObjectsWithTag("Player");
    foreach (GameObject player in this.playerList)
    {
      MovementController movementController = player.GetComponent(typeof (MovementController)) as MovementController;
      if (movementController != null)
        Platform.SetPlayerData(movementController.playerNum, player.transform.position, player.transform.localScale.y, movementController.collider, movementController.GetUpDir());
    }
    if (this.autoZoom)
      this.AutoZoom(this.playerList);
    // Nothing in this block runs after levelEnd is set or while a LevelTransition instance exists.
    if (!this.levelEnd && LevelTransition.instance == null)
    {
      if (this.killOffscreen && !this.autoZoom)
      {
        foreach (GameObject player in this.playerList)
        {
          MovementController movementController = player.GetComponent<MovementController>();
          // Kill limits are 28 units left or right of the camera, 18 below it and 23 above it.
          // Each side passes its own position offset and angle to Kill.
          if (this.mainCamera.position.x - player.transform.position.x > 28f)
          {
            if (movementController != null)
              movementController.Kill(player.transform.position + new Vector3(3f, 0.0f, 0.0f), 90f, false, true, false, false);
          }
          else if (this.mainCamera.position.x - player.transform.position.x < -28f)
          {
            if (movementController != null)
              movementController.Kill(player.transform.position + new Vector3(3f, 0.0f, 0.0f), 270f, false, true, false, false);
          }
          else if (this.mainCamera.position.y - player.transform.position.y > 18f)
          {
            if (movementController != null)
              movementController.Kill(player.transform.position + new Vector3(0.0f, 4f, 0.0f), 0.0f, true, false, false, false);
          }
          else if (this.mainCamera.position.y - player.transform.position.y < -23f && movementController != null)
            movementController.Kill(player.transform.position + new Vector3(0.0f, 9f, 0.0f), 180f, true, false, false, false);
        }
        // A -1 result falls back to player 0.
        int gamePadPlayer = InputParser.GetGamePad() == -1 ? 0 : InputParser.GetGamePad();
        // The colour-master round ends when no players are left, or when the only one left is the
        // gamepad player.
        if (this.gameManager.IsItCMaster() && (this.playerList.Length == 0 || this.playerList.Length == 1 && this.playerList[0].GetComponent<MovementController>().playerNum == gamePadPlayer))
        {
          this.levelEnd = true;
          if (Application.loadedLevelName != "MenuPressScore")
          {
            // The score is half the spawned player count rounded up; 5 players give CeilToInt(2.5)
            // = 3.
            if (this.colourmasterFirstPlayer == -1)
              this.gameManager.updateScore(gamePadPlayer, Mathf.CeilToInt(this.gameManager.GetComponent<PlayerSpawner>().PlayersNum() / 2f));
            this.gameManager.CreateTransition(this.colourmasterFirstPlayer == -1 ? -10 : -11, -1, "");
            if (this.gameManager.gameMode != 0)
              StatTracker.ModStat("numComplete", 1);
          }
        }
        else if (Application.loadedLevelName != "MenuPressScore" && this.playerList.Length == 0 && !this.gameManager.IsItKoth() && Time.timeSinceLevelLoad > 2f)
        {
          this.levelEnd = true;
          if (this.gameManager.gameMode != 0)
            StatTracker.ModStat("numComplete", 1);
          this.gameManager.CreateTransition(-5, -1, this.isBowhemoth && BowhemothManager.bowhemothManager != null ? BowhemothManager.bowhemothManager.Respawn() : "");
        }
        else if (this.lastStandingWins && this.playerList.Length == 1 && UnityEngine.Object.FindObjectOfType<StartingGrid>().startingTimer <= -1f)
        {
          if (this.gameManager.gameMode != 0)
            StatTracker.ModStat("numComplete", 1);
          int playerNum = this.playerList[0].GetComponent<MovementController>().playerNum;
          this.gameManager.updateScore(playerNum, 1);
          // The tiebreaker achievement and stat are granted only in a tie, and only when this
          // machine controls the winner.
          if (this.gameManager.isItTie() && NetworkManager.playersIControl[playerNum])
          {
            AchievementTracker.CompleteAchievement("tiebreaker");
            EOSAchievementManager.SendStat("tiebreaksWon", 1);
          }
          SoundManager.Play("GUI/Win", false);
          this.levelEnd = true;
          this.gameManager.CreateTransition(playerNum, -1, "");
        }
      }
      if (!this.pauseTimer)
      {
        // levelTime counts down only while pauseTimer is false and the level has not ended.
        this.levelTime -= Time.deltaTime;
        if (this.levelTime <= 0.0f)
          Debug.Log("Pause Timer just got triggered.  What are we doing here?");
      }
    }
    // All backplane spawning below is skipped when no backplane prefab is set.
    if (this.backplane == null)
      return;
    if (this.switchTimer <= 0.0f)
    {
      this.switchTimer += this.switchRate;
      // Spawned at the camera's x and y, at z 21.
      GameObject newBackplane = UnityEngine.Object.Instantiate<GameObject>(this.backplane, new Vector3(this.mainCamera.position.x, this.mainCamera.position.y, 21f), Quaternion.Euler(270f, 0.0f, 0.0f));
      if (this.colorSequence == "")
        newBackplane.GetComponent<BackPlane>().SetColor(this.RandBackColor());
      else
        newBackplane.GetComponent<BackPlane>().SetColor(this.NextColor());
      // An animationModifier of 2 halves the lifetime and doubles the animation speed.
      newBackplane.GetComponent<BackPlane>().lifetime /= this.animationModifier;
      newBackplane.GetComponent<Animator>().speed *= this.animationModifier;
    }
    else
      this.switchTimer -= Time.deltaTime;
  }

  private void LateUpdate()
  {
    if (this.lockCamera)
      return;
    Vector3 scrollLine = this.scrollLineOverride == Vector3.zero ? this.scrollDir.normalized : this.scrollLineOverride.normalized;
    // Sudden death is on with at most one player or when forced. Online, with at most one player,
    // it also switches to onlineLastManSpeed.
    if (this.playerList.Length <= 1 || this.forceSuddenDeath)
    {
      this.suddenDeath = true;
      if (this.playerList.Length <= 1 && NetworkManager.instance != null)
        this.suddenDeathSpeed = this.onlineLastManSpeed;
    }
    else
      this.suddenDeath = false;
    if (this.useWaypoints)
    {
      bool passedWaypoint = false;
      // The waypoint counts as passed when its direction from the scroll-line origin is more than
      // 90 degrees from the scroll line, meaning it lies behind that line.
      if (this.QuickAngle(scrollLine, new Vector3(this.cameraWaypoint[this.currWaypoint].position.x - (this.mainCamera.position.x + scrollLine.x * this.scrollOffset), this.cameraWaypoint[this.currWaypoint].position.y - (this.mainCamera.position.y + scrollLine.y * this.scrollOffset), 0.0f)) > 90f)
        passedWaypoint = true;
      if (passedWaypoint)
      {
        bool setsScrollDir = false;
        // The override is cleared before the waypoint's own settings apply, so an override lasts
        // only until the next waypoint.
        this.scrollLineOverride = Vector3.zero;
        CameraWaypoint reachedWaypoint = this.cameraWaypoint[this.currWaypoint].gameObject.GetComponent<CameraWaypoint>();
        Debug.Log("Reached waypoint " + this.cameraWaypoint[this.currWaypoint].name);
        if (reachedWaypoint != null)
          setsScrollDir = this.GetWaypoint(reachedWaypoint);
        else
          this.autoScroll = false;
        this.catchingUp = true;
        Vector3 position = this.cameraWaypoint[this.currWaypoint].position;
        ++this.currWaypoint;
        // After the last waypoint, the index loops to 0 or waypoint following stops, leaving
        // scrollDir unchanged.
        if (this.currWaypoint == this.cameraWaypoint.Length)
        {
          if (this.loopWaypoints)
            this.currWaypoint = 0;
          else
            this.useWaypoints = false;
        }
        // Unless the waypoint set scrollDir itself, the new direction runs from the reached
        // waypoint to the next one.
        if (this.useWaypoints && !setsScrollDir)
          this.scrollDir = this.cameraWaypoint[this.currWaypoint].position - position;
        // Recomputed so the player checks below use the updated direction and override.
        scrollLine = this.scrollLineOverride == Vector3.zero ? this.scrollDir.normalized : this.scrollLineOverride.normalized;
      }
    }
    bool playerAhead = false;
    this.targetPosition = this.mainCamera.position;
    float maxStep = 0.0f;
    if (this.drawScrollLine)
    {
      UnityEngine.Debug.DrawRay(this.mainCamera.position + scrollLine * this.scrollOffset, new Vector3(scrollLine.y, -scrollLine.x, 0.0f) * 100f);
      UnityEngine.Debug.DrawRay(this.mainCamera.position + scrollLine * this.scrollOffset, new Vector3(-scrollLine.y, scrollLine.x, 0.0f) * 100f);
      UnityEngine.Debug.DrawLine(this.mainCamera.position, this.mainCamera.position + scrollLine * this.scrollOffset);
    }
    foreach (GameObject player in this.playerList)
    {
      // Players whose colour number is 9 are ignored when deciding whether to scroll.
      if (player && GameManager.instance.GetComponent<CostumesManager>().GetColorNum(player.GetComponent<MovementController>().playerNum) != 9)
      {
        // Vector from the scroll-line origin (camera plus scrollOffset along the line) to the
        // player, flattened to z 0.
        Vector3 toPlayer = new Vector3(player.transform.position.x - (this.mainCamera.position.x + scrollLine.x * this.scrollOffset), player.transform.position.y - (this.mainCamera.position.y + scrollLine.y * this.scrollOffset), 0.0f);
        if (this.drawScrollLine)
          UnityEngine.Debug.DrawRay(this.mainCamera.position + scrollLine * this.scrollOffset, toPlayer, UnityEngine.Color.green);
        this.playerDistances[player.GetComponent<MovementController>().playerNum] = Vector3.Magnitude(Vector3.Project(toPlayer, this.scrollDir));
        // Under 90 degrees means the player is past the scroll line.
        if (this.QuickAngle(scrollLine, toPlayer) < 90f && !this.disableScrollLine)
        {
          playerAhead = true;
          if (scrollLine.normalized == this.scrollDir.normalized)
          {
            this.targetPosition = this.mainCamera.position + Vector3.Project(toPlayer, this.scrollDir);
          }
          else
          {
            // With a tilted scroll line, the projection onto scrollLine is divided by the cosine
            // of the angle between the two directions. That gives the distance along scrollDir
            // that reaches the player's line; at 60 degrees a projection of 2 becomes 2 / 0.5 = 4.
            this.targetPosition = this.mainCamera.position + this.scrollDir.normalized * (Vector3.Project(toPlayer, scrollLine).magnitude / Mathf.Cos(Mathf.Deg2Rad * this.QuickAngle(scrollLine, this.scrollDir)));
          }
          // maxStep keeps the largest lerp step over all leading players; a gap of 10 at lerpRate
          // 0.15 gives 1.5. targetPosition ends as the last leading player's target.
          maxStep = Mathf.Max(maxStep, (Vector3.Lerp(this.mainCamera.position, this.targetPosition, this.lerpRate) - this.mainCamera.position).magnitude);
        }
      }
    }
    // Catch-up ends on the first frame that no player is ahead.
    this.catchingUp = playerAhead && this.catchingUp;
    if (!(this.autoScroll || this.suddenDeath || this.catchingUp || playerAhead))
      return;
    // The step uses the fastest active mode; auto-scroll at 5 with sudden death at 1 and deltaTime
    // 0.02 gives 0.1.
    float step = Time.deltaTime * Mathf.Max(this.autoScrollSpeed * this.BoolToFloat(this.autoScroll), this.suddenDeathSpeed * this.BoolToFloat(this.suddenDeath), this.catchupSpeed * this.BoolToFloat(this.catchingUp));
    // Outside catch-up, a leading player can push the camera faster than the active modes.
    if (!this.catchingUp)
      step = Mathf.Max(step, maxStep);
    // The target lies far along scrollDir, so MoveTowards shifts the camera by step units in that
    // direction.
    this.mainCamera.position = Vector3.MoveTowards(this.mainCamera.position, this.mainCamera.position + this.scrollDir * 100f, step);
  }

  /// <summary>
  /// Applies a CameraWaypoint's settings. It returns true when the waypoint set scrollDir, which
  /// tells LateUpdate not to re-aim at the next waypoint.
  /// </summary>
  public bool GetWaypoint(CameraWaypoint newWaypoint)
  {
    bool setsScrollDir = false;
    if (newWaypoint.activateAutoScroll)
      this.TriggerAutoScroll(newWaypoint.activateAutoScroll, newWaypoint.scrollSpeedOverride, newWaypoint.scrollDirOverride);
    else
      this.autoScroll = false;
    if (newWaypoint.scrollDirOverride != Vector3.zero)
    {
      this.scrollDir = newWaypoint.scrollDirOverride;
      setsScrollDir = true;
    }
    if (newWaypoint.overrideScrollOffset)
      this.scrollOffset = newWaypoint.newScrollOffset;
    if (newWaypoint.scrollLineOverride != Vector3.zero)
      this.scrollLineOverride = newWaypoint.scrollLineOverride;
    return setsScrollDir;
  }

  public float PlayerDistanceFromScroll(int playerNum) => this.playerDistances[playerNum];

  /// <summary>
  /// A non-zero direction also ends waypoint following, and a speed of 0 keeps the current
  /// autoScrollSpeed.
  /// </summary>
  public void TriggerAutoScroll(bool trigger, float scrollSpeed, Vector3 newScrollDir)
  {
    this.autoScroll = trigger;
    if (newScrollDir.magnitude != 0.0f)
    {
      this.scrollDir = newScrollDir;
      this.useWaypoints = false;
    }
    if (scrollSpeed == 0.0f)
      return;
    this.autoScrollSpeed = scrollSpeed;
  }

  /// <summary>
  /// Grows the orthographic size at autoZoomSpeed per second while any player is more than 28 units
  /// from the camera horizontally or 18 vertically. The result is clamped to autoZoomMinMax; at
  /// speed 5 and deltaTime 0.02 that is 0.1 per frame, up to 20.
  /// </summary>
  private void AutoZoom(GameObject[] playerList)
  {
    bool zoomOut = false;
    bool zoomIn = false;
    foreach (GameObject player in playerList)
    {
      if (Mathf.Abs(this.mainCamera.position.x - player.transform.position.x) > 28f)
        zoomOut = true;
      else if (Mathf.Abs(this.mainCamera.position.y - player.transform.position.y) > 18f)
        zoomOut = true;
    }
    Camera.main.orthographicSize = Mathf.Clamp(Camera.main.orthographicSize + ((zoomOut ? 1f : 0.0f) - (zoomIn ? 1f : 0.0f)) * this.autoZoomSpeed * Time.deltaTime, this.autoZoomMinMax.x, this.autoZoomMinMax.y);
  }

  /// <summary>
  /// Offline, it redraws from 0 to 3 until the result differs from the previous colour, so two
  /// picks in a row differ; the first call accepts any value. Online, the GameManager picks.
  /// </summary>
  private int RandBackColor()
  {
    if (NetworkManager.instance == null)
    {
      int color = this.lastColor;
      for (; color == this.lastColor; color = UnityEngine.Random.Range(0, 4))
        ;
      this.lastColor = color;
      return color;
    }
    return this.gameManager.getRandBackColor();
  }

  /// <summary>
  /// Takes the first digit and rotates it to the end; "302" returns 3 and leaves "023". A digit
  /// outside 0 to 3, or a non-digit (GetNumericValue gives -1), falls back to a random colour.
  /// </summary>
  private int NextColor()
  {
    int colorIndex = (int) char.GetNumericValue(this.colorSequence[0]);
    this.colorSequence = this.colorSequence.Substring(1) + this.colorSequence[0].ToString();
    return colorIndex < 0 || colorIndex > 3 ? (NetworkManager.instance != null ? this.gameManager.getRandBackColor() : UnityEngine.Random.Range(0, 4)) : colorIndex;
  }

  private float BoolToFloat(bool value) => !value ? 0.0f : 1f;

  /// <summary>
  /// Angle between two vectors in degrees, from 0 to 180, via acos of the dot product over both
  /// lengths. With a zero-length vector the division gives NaN, and then both the &gt; 90 and &lt;
  /// 90 tests in LateUpdate are false.
  /// </summary>
  private float QuickAngle(Vector3 a, Vector3 b)
  {
    return Mathf.Acos((a.x * b.x + a.y * b.y + a.z * b.z) / (Mathf.Sqrt(a.x * a.x + a.y * a.y + a.z * a.z) * Mathf.Sqrt(b.x * b.x + b.y * b.y + b.z * b.z))) * Mathf.Rad2Deg;
  }

  private void OnGUI()
  {
  }
}
