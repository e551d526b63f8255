/*
 * Survives scene loads to time one challenge in its target scene, showing elapsed time as m:ss on
 * a TextMesh fixed to the camera. Initialize sets the target, OnLevelWasLoaded advances the state
 * on arriving in that scene, and SetState lets other code move it on.
 */
using UnityEngine;

public class ChallengeManager : MonoBehaviour {
	public static ChallengeManager instance;

	public string targetScene = "";
	public int targetChallenge = -1;
	public Vector2 challengeCoord;
	public float timer;
	public bool isSpace;

	private bool initialized = false;
	private int state = 0;
	/* SCORECARD:
	 *  0: waiting for to be in right scene.
	 *  1: entering scene.
	 *  2: trying the challenge.
	 *  3: done and all that other stuff.
	 */
	private TextMesh textMesh;
	private Camera mainCam;

	void Awake() {
		Debug.Log ("Awake ChallengeManager");
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	void Start() {
		textMesh = GetComponent<TextMesh>();
	}

	void Update() {
		if (initialized && state == ChallengeState.Active && Time.timeScale > 0.01f) {
			// Dividing by timeScale counts real time: at timeScale 0.5 a 0.01 s frame adds 0.02. A
			// near-zero scale stops the clock, and the 599 cap keeps the display at most 9:59.
			timer += Time.deltaTime / Time.timeScale;
			if(timer > 599) {
				timer = 599;
			}
		}

		if (textMesh != null && state == ChallengeState.Active) {
			string seconds = "" + Mathf.FloorToInt(timer % 60);
			if(seconds.Length == 1) {
				seconds = "0" + seconds;
			}
			textMesh.text = Mathf.FloorToInt(timer / 60) + ":" + seconds;

			if(transform.parent != null) {
				transform.localPosition = Vector3.right * -21 + Vector3.up * 12 + Vector3.forward;
			}
		}
	}

	void OnLevelWasLoaded(int level) {
		if (Application.loadedLevelName != "Loading") {
			textMesh.text = "0:00";

			// Scene names match case-insensitively; arriving from state 0 moves to Resetting and
			// pins the display to the camera, and arriving in state 3 detaches it.
			if (Application.loadedLevelName.ToLower () == targetScene.ToLower ()) {
				if (state == 0) {
					state = ChallengeState.Resetting;

					if (textMesh != null && Camera.main != null) {
						transform.parent = Camera.main.transform;
						transform.localPosition = Vector3.right * -21 + Vector3.up * 12 + Vector3.forward;
					}
				}else if(state == 3) {
					transform.parent = null;
				}
			}
		} else {
			// Detaching during Loading keeps the object at the root, since DontDestroyOnLoad only
			// protects root objects, not children of a scene camera.
			transform.parent = null;
		}
	}

	public void SaveManager() {
		transform.parent = null;
	}

	public void SetState(int newState) {
		state = newState;
	}

	public bool Initialize(Vector2 coord, string tarScene, int tarChallenge, bool tarSpace = false) {
		challengeCoord = coord;

		// An empty scene name removes the manager shortly after and returns false, leaving it
		// uninitialised.
		if (tarScene == "") {
			Destroy (gameObject, 0.01f);

			return false;
		}

		targetScene = tarScene;
		targetChallenge = tarChallenge;
		isSpace = tarSpace;
		initialized = true;

		return true;
	}

	public void ReleaseFromParent() {
		transform.parent = null;
		// DontDestroyOnLoad is applied again now that the object is a root object.
		DontDestroyOnLoad (this);
	}

	void OnDestroy() {
		Debug.Log ("We ded");
	}

	public int GetState() {
		return state;
	}
}
