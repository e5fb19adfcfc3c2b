/*
 * Each ESC event from InputHandler toggles the pause buttons. Showing them sets the time scale to
 * 0 and pauses the music. Hiding them restores both, but only after a 3-second real-time delay.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class GamePlayButtonManager : MonoBehaviour
{
    [SerializeField] private GameObject[] buttons;
    private bool isButtonsEnabled = true;

    private void OnEnable()
    {
        InputHandler.OnESCKeyPressed += ToggleButtons;
    }

    private void OnDisable()
    {
        InputHandler.OnESCKeyPressed -= ToggleButtons;
    }

    private void Start()
    {
        isButtonsEnabled = false;
        foreach (var button in buttons)
        {
            button.SetActive(false);
        }
    }

    public void Restart()
    {
        // The time scale is reset before loading a scene so the next scene doesn't start frozen.
        Time.timeScale = 1;
        SceneManager.LoadScene("Gameplay");
    }

    public void MusicSelect()
    {
        Time.timeScale = 1;
        SceneManager.LoadScene("SongSelect");
    }

    private void ToggleButtons()
    {
        if (isButtonsEnabled)
        {
            StartCoroutine(DisableButtons());
        }
        else
        {
            EnableButtons();
        }
    }
    

    private IEnumerator DisableButtons()
    {
        foreach (var button in buttons)
        {
            button.SetActive(false);
        }
        
        // A real-time wait is needed because the time scale is still 0 here. isButtonsEnabled
        // stays true until the wait ends, so ESC pressed during the wait starts another
        // DisableButtons instead of reopening the buttons.
        yield return new WaitForSecondsRealtime(3f);
        
        isButtonsEnabled = false;
        Time.timeScale = 1;
        AudioManager.Instance.ResumeMusic();
    }

    private void EnableButtons()
    {
        foreach (var button in buttons)
        {
            button.SetActive(true);
        }

        isButtonsEnabled = true;
        Time.timeScale = 0;
        AudioManager.Instance.PauseMusic();
    }
}
