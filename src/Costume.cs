/*
 * Holds serializable costume data: a name, a code, a palette and flags.
 */
using UnityEngine;

[System.Serializable]
public class Costume
{
	public bool character;
	public bool femaleSkeleton;
	public string name;
	public string code;
	public Color[] palette;
	public bool locked = false;
}
