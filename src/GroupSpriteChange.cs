/*
 * Picks one random index at Start and gives each renderer the sprite at that index in its paired
 * group, so all of them show a matching set. The range comes from the first group's length.
 * Unpaired entries and null entries are skipped.
 */
using UnityEngine;

[System.Serializable]
public class SpriteGroup
{
    public Sprite[] sprites;
}

public class GroupSpriteChange : MonoBehaviour {

    public SpriteGroup[] spriteGroups;
    public SpriteRenderer[] gameObjects;

	// Use this for initialization
	void Start ()
    {
        int spriteIndex = Random.Range(0, spriteGroups[0].sprites.Length);
        for (int i = 0; i < Mathf.Min(spriteGroups.Length, gameObjects.Length); i++)
        {
            if (spriteGroups[i].sprites[spriteIndex] == null) { Debug.Log("C"); }
            if (gameObjects[i] != null && spriteGroups[i] != null && spriteGroups[i].sprites[spriteIndex] != null)
            {
                gameObjects[i].sprite = spriteGroups[i].sprites[spriteIndex];
            }
        }
	}
}
