/*
 * At start, swaps in otherSprite when the current game mode equals gameModeNum; otherwise the
 * sprite is left as it is.
 */
using UnityEngine.SceneManagement;
using UnityEngine;

public class GamemodeSprite : MonoBehaviour
{
    public Sprite otherSprite;
    public int gameModeNum;

    void Start()
    {
        if(GameManager.instance.gameMode == gameModeNum)
        {
            GetComponent<SpriteRenderer>().sprite = otherSprite;
        }
    }
}
