using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Playables;

/// <summary>
/// Escape menu. Showing it also sets timeScale to 0 and pauses the preview; hiding it reverses
/// both.
/// </summary>
public class SongSelectButtonManager : MonoBehaviour
{
    [SerializeField] private GameObject[] buttons;
    private SelectSong selectSong;
    private bool isButtonsEnabled = true;

    /// <summary>
    /// The event is static, so it is unsubscribed in OnDisable or it would keep calling a destroyed
    /// manager.
    /// </summary>
    void OnEnable()
    {
        // ESC 키 신호 받기 위함
        SongSelectInputHandler.OnESCKeyPressed += ToggleButtons;
    }

    void OnDisable()
    {
        SongSelectInputHandler.OnESCKeyPressed -= ToggleButtons;
    }

    void Start()
    {
        // 씬에 있는 SelectSong 스크립트의 인스턴스를 찾아 참조
        selectSong = FindObjectOfType<SelectSong>();
        // 모든 버튼을 비활성화 상태로 시작
        isButtonsEnabled = false;
        foreach (GameObject button in buttons)
            button.SetActive(false);
    }

    // 버튼 클릭 시 호출될 함수
    public void MainMenu()
    {
        // timeScale persists across scene loads and is 0 while this menu shows.
        Time.timeScale = 1;
        SceneManager.LoadScene("InitialMenu");
    }

    public void QuitGame()
    {
        Application.Quit();
    }

    private void ToggleButtons()
    {
        // ESC 키를 눌렀을 때 버튼을 토글하는 함수
        Debug.Log("ToggleButtons called, isButtonsEnabled: " + isButtonsEnabled);
        if (isButtonsEnabled)
            DisableButtons();
        else
            EnableButtons();
    }

    // 버튼을 비활성화시키는 함수
    private void DisableButtons()
    {
        foreach (GameObject button in buttons)
            button.SetActive(false);
        isButtonsEnabled = false;
        Time.timeScale = 1;
        selectSong.ResumePreview(); // ✨ 음악 재개
    }

    // 버튼을 활성화시키는 함수
    private void EnableButtons()
    {
        foreach (GameObject button in buttons)
            button.SetActive(true);
        isButtonsEnabled = true;
        Time.timeScale = 0;
        selectSong.PausePreview(); // ✨ 음악 일시정지
    }
}
