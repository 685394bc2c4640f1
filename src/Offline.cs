/*
 * Activates the game object at start unless the stored GameMode is 2, the mode in which
 * MyNetworkManager handles networking.
 */
using UnityEngine;

public class Offline : MonoBehaviour
{
	public GameObject game;
	public Game gameScript;
    
    void Start()
    {
        if(PlayerPrefs.GetInt("GameMode") != 2)
        {
            game.SetActive(true);
        }
    }
}
