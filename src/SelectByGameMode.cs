/*
 * Selects the menu entry for the 1-based game mode, so mode 3 picks gotos[2] and an out-of-range
 * mode picks gotos[0].
 */
using UnityEngine;

public class SelectByGameMode : MonoBehaviour 
{
	public MenuObject[] gotos;

	private void Start ()
	{
		if (GameManager.instance.gameMode - 1 < 0 || GameManager.instance.gameMode - 1 >= gotos.Length)
		{
			gotos[0].Select(null);
		}
		else
		{
			gotos[GameManager.instance.gameMode - 1].Select(null);
		}
	}
}
