/*
 * Loads the Level1 scene when the menu's play action fires.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenuFunctions : MonoBehaviour
{
    public void Play()
    {
        SceneManager.LoadScene("Level1");
    }
}
