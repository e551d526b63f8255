/*
 * Fills in the results screen once, in Start. For each player slot below numPlayers, a player who
 * is both ready and playing gets their colour name and score shown in their colour; any other
 * slot's text is hidden. The top scorer is tracked along the way, and the winner line then names
 * that player or shows a tie message.
 */
using UnityEngine.SceneManagement;
using UnityEngine;

public class ScoreManager : MonoBehaviour
{
    public TextMesh winnerText;
    public TextMesh[] scoreText;

    /// <summary>
    /// topScore starts at -1 so the first counted player, even with a score of 0, becomes the
    /// leader.
    /// </summary>
    private int topScore = -1;
    private int topPlayer = -1;
    private GameManager gameManager;
    private PlayerSpawner playerSpawner;
    private CostumesManager costumesManager;
    private bool tie = false;
    
	void Start ()
    {
        GameObject gameObj = GameObject.Find("_GameManager");
        gameManager = (GameManager)gameObj.GetComponent(typeof(GameManager));
        playerSpawner = (PlayerSpawner)gameObj.GetComponent(typeof(PlayerSpawner));
        costumesManager = (CostumesManager)gameObj.GetComponent(typeof(CostumesManager));
        for (int i = 0; i < playerSpawner.numPlayers; i++)
        {
            if (costumesManager.GetReadyPlayers(i) && playerSpawner.getPlaying(i))
            {
                scoreText[i].GetComponent<Renderer>().material.color = costumesManager.GetColor(i);
                scoreText[i].text = costumesManager.GetColorName(i) + " - " + gameManager.getScore(i);
                // A strictly higher score clears tie and an equal score sets it, so tie holds only
                // when someone matches the final top score; for example, scores 3, 3, 5 set tie at
                // the second player and clear it at the third.
                if (gameManager.getScore(i) > topScore)
                {
                    tie = false;
                    topScore = gameManager.getScore(i);
                    topPlayer = i;
                }
                else if (gameManager.getScore(i) == topScore)
                {
                    tie = true;
                }
            }
            else
            {
                scoreText[i].gameObject.SetActive(false);
            }
        }
        // A tie at 0 means at least two counted players scored nothing and nobody scored more.
        if(tie && topScore == 0)
        {
            winnerText.GetComponent<Renderer>().material.color = Color.black;
            winnerText.text = "NOBODY WINS";
        }
        else if (tie)
        {
            winnerText.GetComponent<Renderer>().material.color = Color.black;
            winnerText.text = "IT'S A TIE";
        }
        else
        {
            winnerText.GetComponent<Renderer>().material.color = costumesManager.GetColor(topPlayer);
            winnerText.text = costumesManager.GetColorName(topPlayer) + " WINS";
        }
    }

	void Update ()
    {
		
	}

    void OnGUI()
    {
        
    }
}
