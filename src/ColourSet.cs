/*
 * Serializable pairing of a colour palette with its colour array.
 */
using UnityEngine;

[System.Serializable]
public class ColourSet {

	public ColourPalette palette;
	public Color[] colours;
}
