/*
 * Loads the scene after the menu in build order when goToGame is called.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuGM : MonoBehaviour
{
    private void Start()
    {
    }

    public void goToGame()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
    }
}
