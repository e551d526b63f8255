/*
 * Scrolls a renderer's main texture at a steady rate and sets its tiling so that one repeat of the
 * texture spans scale world units. Start works out the tiling from the object's world scale and
 * looks for a Laser on the same object, and Update moves the offset every frame. With a Laser,
 * LaserScale re-tiles whenever the laser's length or scale changes. Without one, tiling is only
 * recomputed while debug is on and scale has changed. A zero scale component keeps the material's
 * existing tiling on that axis.
 */
using UnityEngine;

public class ScrollTexture : MonoBehaviour {

	public Vector2 scale = new Vector2 (1f, 1f);
	public Vector2 startOffset = new Vector2 (0f, 0f);
	public Vector2 speed = new Vector2 (0f, 0f);
	public Color colorOverride = Color.clear;
	public bool debug = false;

	Vector2 prevScale;
	Vector2 currOffset;
	Vector2 texScale;

	bool isLaser;

	Laser laser;
	float lastLength;
	Renderer myRenderer;


	// Use this for initialization
	void Start () {
		myRenderer = GetComponent<Renderer> ();
		Vector2 s = Vector2.one;
		// Example: lossyScale.x of 10 and scale.x of 2 give a tiling of 5, so the texture repeats
		// five times across the object.
		if (scale.x != 0f) {
			s.x = transform.lossyScale.x / scale.x;
		} else {
			s.x = myRenderer.material.GetTextureScale ("_MainTex").x;
		}
		if (scale.y != 0f) {
			s.y = transform.lossyScale.y / scale.y;
		} else {
			s.y = myRenderer.material.GetTextureScale ("_MainTex").y;
		}
		if (colorOverride != Color.clear) {
			myRenderer.material.color = colorOverride;
		}

		laser = gameObject.GetComponent<Laser> ();
		isLaser = laser != null;

		myRenderer.material.SetTextureScale ("_MainTex", s);
		myRenderer.material.SetTextureOffset ("_MainTex", startOffset);
		currOffset = startOffset;
		texScale = s;
		prevScale = scale;
	}
	
	// Update is called once per frame
	void Update () {
		// Speed is in world units per second, so it is divided by the world size of one repeat.
		// With scale.x 2 and speed.x 1, the offset moves 0.5 per second. When scale.x is 0, the
		// tiling is used as the divisor instead.
		currOffset = currOffset + 
			new Vector2 (speed.x / (scale.x != 0f ? scale.x : texScale.x), 
				speed.y / (scale.y != 0f ? scale.y : texScale.y)) *
			Time.deltaTime;
		myRenderer.material.SetTextureOffset ("_MainTex", currOffset);
		if (debug && prevScale != scale && !isLaser) {
			Vector2 s = Vector2.one;
			if (scale.x != 0f) {
				s.x = transform.lossyScale.x / scale.x;
			} else {
				s.x = myRenderer.material.GetTextureScale ("_MainTex").x;
			}
			if (scale.y != 0f) {
				s.y = transform.lossyScale.y / scale.y;
			} else {
				s.y = myRenderer.material.GetTextureScale ("_MainTex").y;
			}
			myRenderer.material.SetTextureScale ("_MainTex", s);

			prevScale = scale;
		}
		if (isLaser) {
			LaserScale ();
		}
	}

	void LaserScale() {
		if (prevScale != scale || lastLength != laser.length) {
			Vector2 s = Vector2.one;
			if (scale.x != 0f) {
				s.x = laser.length / scale.x;
			} else {
				s.x = myRenderer.material.GetTextureScale ("_MainTex").x;
			}
			if (scale.y != 0f) {
				// The laser is tiled as though it were one unit thick, so the y tiling is just the
				// reciprocal of scale.y.
				s.y = 1 / scale.y;
			} else {
				s.y = myRenderer.material.GetTextureScale ("_MainTex").y;
			}
			myRenderer.material.SetTextureScale ("_MainTex", s);

			prevScale = scale;
			lastLength = laser.length;
		}
	}
}
