/*
 * Each frame, loads the song-select scene once the music position is within 200 ms of the track
 * length. hasTransitioned keeps the load from being requested twice.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GamePlaySceneManager : MonoBehaviour
{
    private bool hasTransitioned = false;

    void Update()
    {
        if (hasTransitioned) return;

        float currentTime = AudioManager.Instance.GetMusicTime(); // ms
        int totalLength = AudioManager.Instance.GetMusicLength();  // ms

        if (currentTime >= totalLength - 200)
        {
            hasTransitioned = true;
            SceneManager.LoadScene("SongSelect");
        }
    }
}
