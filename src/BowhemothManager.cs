/*
 * Keeps one instance at a time that counts a static run timer and death total, draws them on a
 * TextMesh held near the camera, and preloads the next BH level. Update starts an async load of
 * BH(currLevel+1) with activation held back; LoadNext sets leaving, the screen fades to black over
 * fadeTime, and only then is the scene activated. Loading BowhemothStartAnim resets the counters.
 */
using UnityEngine;
using System.Collections;

/**
 * Lasts the whole entire Bowhemoth challenge (BH 1 through 4).
 * Also displays the current time for the challenge.
 */
public class BowhemothManager : MonoBehaviour {
	public int lastLevel = 34;
	public static BowhemothManager bowhemothManager;
	public static float timer;
	public static int deaths;
	public float fadeTime = 1f;
	public TextMesh statText;

	private AsyncOperation async;
	private Texture2D fadeBlack;
	private string seconds = "";
	private string minutes = "";
	private float currAlpha = 1f;
	private bool leaving;
	private bool waitForRespawn;
	public int currLevel;

	void Awake() {
		// A second copy destroys itself, so the first instance keeps its state.
		if (bowhemothManager != null && bowhemothManager != this) {
			Destroy(gameObject);
			return;
		}

		bowhemothManager = this;
	}

	void Start() {
		if(Application.loadedLevelName == "BowhemothStartAnim") {
			timer = 0f;
			deaths = 0;
			Destroy(gameObject);
			return;
		}
		if(!MusicManager.GetIsPlaying("TheBowhemoth")) {
			MusicManager.Play("TheBowhemoth", true);
		}

		if(LevelTransition.instance != null) {
			// With a LevelTransition present the overlay starts clear instead of fading in from
			// black.
			currAlpha = 0f;
		}

		fadeBlack = new Texture2D(1, 1);
		fadeBlack.SetPixel(0, 0, Color.black);
		fadeBlack.Apply();
		
		if(statText == null) {
			statText = gameObject.GetComponent<TextMesh>();
		}
		
		SaveManager.SaveData(false);
	}
	
	void OnDestroy() {
		Abort ();
	}

	void Update() {
		if (bowhemothManager == null) {
			bowhemothManager = this;
		}

		// StartCoroutine runs PrepareNext up to its first yield at once, so async is set this
		// frame and the load starts only once; on the last level none starts.
		if(async == null && LevelTransition.instance == null && currLevel != lastLevel) {
			StartCoroutine(PrepareNext());
		}

		timer += Time.deltaTime;

		if(transform.parent == null && !waitForRespawn && !leaving) {
			transform.parent = Camera.main.transform;
		}
		transform.localPosition = Vector3.up * 12f + Vector3.right * 21;

		// Under an hour the text is m:ss, so 75 s shows 1:15; from an hour on it is h:mm:ss, so
		// 3725 s shows 1:02:05.
		if (timer < 3600) {
			seconds = "" + Mathf.FloorToInt(timer % 60);
			if(seconds.Length == 1) {
				seconds = "0" + seconds;
			}
			statText.text = Mathf.FloorToInt(timer / 60) + ":" + seconds + "\n" + deaths + " " + LocalizationDictionary.Translate("deaths");
		}else{
			seconds = "" + Mathf.FloorToInt(timer % 60);
			if(seconds.Length == 1) {
				seconds = "0" + seconds;
			}
			minutes = "" + Mathf.FloorToInt((timer % 3600) / 60);
			if(minutes.Length == 1) {
				minutes = "0" + minutes;
			}
			statText.text = Mathf.FloorToInt(timer / 3600) + ":" + minutes + ":" + seconds + "\n" + deaths + " " + LocalizationDictionary.Translate("deaths");
		}

		if (leaving) {
			if(currAlpha < 1) {
				currAlpha = Mathf.MoveTowards(currAlpha, 1, Time.deltaTime / fadeTime);
			}else{
				// The preloaded scene is released only after the fade reaches full black.
				async.allowSceneActivation = true;
			}
		}else if(currAlpha > 0) {
			currAlpha = Mathf.MoveTowards(currAlpha, 0, Time.deltaTime / fadeTime);
		}
	}

	public void LoadNext() {
		if (currLevel != lastLevel) {
			leaving = true;
		}
	}

	public bool GetLeaving() {
		return leaving;
	}

	public bool GetFading() {
		return (currAlpha > 0);
	}

	public bool GetAsyncSafe() {
		return (async == null);
	}

	public string Respawn() {
		waitForRespawn = true;

		// Returns this level's scene name; waitForRespawn stops Update from re-parenting the
		// display to the camera.
		return "BH" + currLevel;
	}

	private IEnumerator PrepareNext() {
		async = Application.LoadLevelAsync("BH" + (currLevel + 1));
		async.allowSceneActivation = false;

		yield return null;
	}
	
	public void Abort() {
		// Releasing activation on destroy keeps a held async load from staying blocked.
		if(async != null) {
			async.allowSceneActivation = true;
		}
	}

	void OnGUI() {
		if(currAlpha > 0) {
			// Multiplying white by the alpha fades every channel, so the stretched 1x1 black
			// texture fades with it.
			GUI.color = Color.white * currAlpha;
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), fadeBlack);
		}
	}
}
