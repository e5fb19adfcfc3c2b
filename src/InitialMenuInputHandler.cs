using UnityEngine;
using UnityEngine.SceneManagement;

public class InitialMenuInputHandler : MonoBehaviour
{
    // Update is called once per frame
    [SerializeField] private string nextSceneName = "SongSelect"; // 이동할 씬 이름 (Inspector에서 설정)
    void Update()
    {
        // anyKeyDown also counts mouse buttons, so a click leaves this screen too.
        if (Input.anyKeyDown)
            SceneManager.LoadScene(nextSceneName); // 씬 이동
    }
}
