/*
 * Lets shop buttons return to the MainMenu scene, or pause and resume by setting the time scale.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ShopMenu : MonoBehaviour
{
    public void QuitShop()
    {
        SceneManager.LoadScene("MainMenu");
    }

    public void PauseGame()
    {
        Time.timeScale = 0f;    
    }

    public void ResumeGame()
    {
        Time.timeScale = 1f;
    }
}
