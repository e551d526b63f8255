/*
 * Animates the object's local x and y scale through a looping list of targets, blending linearly
 * from the previous target to scales[current] over times[current] seconds. A positive firstTime
 * first grows the object from zero to firstScale over that many seconds, and then the loop starts.
 * onlyX or onlyY leaves the other axis unchanged.
 */
using UnityEngine;

public class TimeScale : MonoBehaviour {

	public float firstTime;
	public Vector2 firstScale;
	public float[] times;
	public Vector2[] scales;

	public bool onlyX;
	public bool onlyY;

	int current=0;
	float counter=0;
	Vector2 prevScale;

	float t=0;

	// Use this for initialization
	void Start () {
		if (firstTime > 0) {
			// counter counts down during the opening growth and then counts up during the loop.
			counter = firstTime;
			transform.localScale = new Vector3(0,0,transform.localScale.z);
		}
		prevScale = (Vector2)transform.localScale;
	}
	
	// Update is called once per frame
	void Update () {
		if (firstTime > 0 && counter > 0) {
			t += Time.deltaTime / firstTime;
			counter -= Time.deltaTime;
			if (counter <= 0) {
				transform.localScale = new Vector3(firstScale.x, firstScale.y,transform.localScale.z);
				prevScale = (Vector2)transform.localScale;
				counter = 0;
				firstTime = 0;
				t = 0;
				return;
			}
			float xVal = (onlyY)? transform.localScale.x : Mathf.Lerp(prevScale.x, firstScale.x, t);
			float yVal = (onlyX)? transform.localScale.y : Mathf.Lerp(prevScale.y, firstScale.y, t);
			transform.localScale = new Vector3(xVal, yVal,transform.localScale.z);
			return;
		}

		// Example: with times[current] 2, a 0.5 s frame adds 0.25 to t.
		t += Time.deltaTime / times[current];
		counter += Time.deltaTime;
		if (counter > times[current]) {
			prevScale = scales[current];
			counter = 0;
			t = 0;
			// The loop wraps at the end of the shorter of scales and times.
			if (current < scales.Length - 1 && current < times.Length - 1) {
				current++;
			} else {
				current = 0;
			}
		}

		float xValue = (onlyY)? transform.localScale.x : Mathf.Lerp(prevScale.x, scales[current].x, t);
		float yValue = (onlyX)? transform.localScale.y : Mathf.Lerp(prevScale.y, scales[current].y, t);
		transform.localScale = new Vector3(xValue, yValue,transform.localScale.z);
	}
}
