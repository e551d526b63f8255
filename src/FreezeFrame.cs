/*
 * Singleton hit-stop: sets Time.timeScale to scale for duration real-time seconds, then restores
 * the earlier time scale and removes the component. A second instance destroys its GameObject in
 * Awake, and a scale of 0 skips the freeze.
 */
using UnityEngine;
using System.Collections;

public class FreezeFrame : MonoBehaviour {
    public float duration = 0.5F;
	public float scale = 0.01F;
	float startScale = 1;
	static FreezeFrame instance;
	
	void Awake () {
		if (instance != null && instance != this) {
			Destroy(gameObject);
			return;
		}
		instance = this;
	}
	
    void Start () {
		if (scale == 0) {
			Destroy(this);
			return;
		}
		StartCoroutine (Freeze());
	}
	
	void FixedUpdate () {}
	
	float startTime;
    IEnumerator Freeze () {
		startScale = Time.timeScale;
        Time.timeScale = scale;
		startTime = Time.realtimeSinceStartup;
		while(Time.realtimeSinceStartup - startTime < duration){
			yield return new WaitForEndOfFrame();
		}
		Time.timeScale = startScale;
		Destroy(this);
    }
}
