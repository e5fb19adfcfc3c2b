/*
 * Runs the song selection wheel: an empty parent holds pointCount points on a circle, seven of
 * them carry song sprites, and A or D turns the wheel one step with a coroutine. Each turn shifts
 * the slot-to-point map and the song indexes at slots 0, 3 and 6, rebuilds the sprites at slots 0
 * and 6, and restarts the FMOD preview of the slot 3 song. Return stores that index and loads
 * GamePlay. Input is ignored during a turn or while Time.timeScale is not 1.
 */
using FMODUnity;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SelectSong : MonoBehaviour
{
    public GameObject pointPrefab;
    public int pointCount = 12;
    public float radius = 8.0f;
    public Vector2 center = Vector2.zero;
    private GameObject Circle; //빈 오브젝트
    /// <summary>
    /// Accumulated z angle of the wheel in degrees; it is never wrapped, so repeated turns one way
    /// pass 360.
    /// </summary>
    private float CircleAngle;
    private bool isRotating = false;

    [SerializeField] private float duration = 1.0f;
    [SerializeField] private Sprite[] songList;
    /// <summary>
    /// Maps a wheel slot to a child index of Circle; entries must stay below pointCount.
    /// </summary>
    [SerializeField] private int[] songOrderID = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 };
    /// <summary>
    /// Indexes into songList of the songs shown at slots 0, 3 and 6, wrapped by songList.Length.
    /// </summary>
    [SerializeField] private int zerothsongIndex = 0;
    [SerializeField] private int thirdsongIndex = 3;
    [SerializeField] private int sixthsongIndex = 6;
    private int SongPreviewIndex;
    FMOD.Studio.EventInstance musicInstance;
    public GameObject imageHolderPrefab;

    /// <summary>
    /// PlayPreview indexes this array with thirdsongIndex, which wraps by songList.Length, so
    /// songList must not be longer than this array.
    /// </summary>
    private string[] songPaths = new string[]
    {
        "event:/Songs/Track0",
        "event:/Songs/Track1",
        "event:/Songs/Track2",
        "event:/Songs/Track3",
        "event:/Songs/Track4",
        "event:/Songs/Track5",
        "event:/Songs/Track6",
        "event:/Songs/Track7",
        "event:/Songs/Track8",
        "event:/Songs/Track9",
    };

    /// <summary>
    /// Circle must exist before points are parented to it, and the points before sprites are
    /// attached.
    /// </summary>
    void Start()
    {
        CircleAngle = 0;
        Circle = new GameObject();
        SpawnPointsOnCircle();
        InitializeSongSprites();
        SongPreviewIndex = thirdsongIndex;
        PlayPreview(SongPreviewIndex); // ✨ 초기 곡 미리듣기 시작
    }

    void Update()
    {
        InputHandler();
        RotateSongOnPlaying();
    }

    void OnDestroy()
    {
        // Leaving the scene by the menu leaves the preview paused; it is stopped and released here.
        StopPreview();
    }

    void SpawnPointsOnCircle()
    {
        for (int i = 0; i < pointCount; i++)
        {
            float angle = i * (360f / pointCount) * Mathf.Deg2Rad;

            // 삼각함수로 원 위 좌표 계산
            float x = center.x + radius * Mathf.Cos(angle);
            float y = center.y + radius * Mathf.Sin(angle);

            Vector2 spawnPos = new Vector2(x, y);

            Instantiate(pointPrefab, spawnPos, Quaternion.identity, Circle.transform);
        }
    }

    IEnumerator RotateCircle(float startangle, bool isLeft)
    {
        float destangle;
        if (isLeft)
        {
            // One step is 360 / pointCount degrees, 30 for 12 points; A subtracts it and D adds
            // it.
            destangle = startangle - 360.0f / pointCount;
        }
        else
        {
            destangle = startangle + 360.0f / pointCount;
        }

        float rotateTime = 0;
        isRotating = true;
        while (rotateTime < duration)
        {
            float t = Mathf.Clamp01(rotateTime / duration);
            float z = Mathf.Lerp(startangle, destangle, t);
            Circle.transform.rotation = Quaternion.Euler(0, 0, z);
            rotateTime += Time.deltaTime;
            yield return null;
        }

        // The loop can end just short of destangle, so the final angle is set exactly before input
        // is allowed again.
        Circle.transform.rotation = Quaternion.Euler(0, 0, destangle);
        CircleAngle = destangle;
        isRotating = false;
    }

    void InputHandler()
    {
        if (Input.GetKeyDown(KeyCode.A) && !isRotating && Time.timeScale == 1.0f)
        {
            // StartCoroutine runs up to the first yield at once, so isRotating is already true and
            // a second key press cannot start another turn.
            StartCoroutine(RotateCircle(CircleAngle, true));
            RotateSongOrder(true);
            UpdateSongSprites();
            SongPreviewIndex = thirdsongIndex;
            PlayPreview(SongPreviewIndex); // ✨ 새로운 곡 미리듣기 시작
        }
        else if (Input.GetKeyDown(KeyCode.D) && !isRotating && Time.timeScale == 1.0f)
        {
            StartCoroutine(RotateCircle(CircleAngle, false));
            RotateSongOrder(false);
            UpdateSongSprites();
            SongPreviewIndex = thirdsongIndex;
            PlayPreview(SongPreviewIndex); // ✨ 새로운 곡 미리듣기 시작
        }

        if (Input.GetKeyDown(KeyCode.Return) && !isRotating && Time.timeScale == 1.0f)
        {
            StopPreview();

            SelectedSongData.SelectedSongIndex = SongPreviewIndex; // ✨ Static에 선택한 곡 저장
            SceneManager.LoadScene("GamePlay"); // ✨ 게임플레이 씬으로 바로 이동
        }
    }

    void RotateSongOrder(bool isLeft)
    {
        // Every entry moves by one point, wrapped to 0..Length-1; turning left maps slot 3 from
        // child 3 to child 4, and turning right from child 0 gives (0 - 1 + 12) % 12 = 11.
        for (int i = 0; i < songOrderID.Length; i++)
        {
            if (isLeft)
                songOrderID[i] = (songOrderID[i] + 1) % songOrderID.Length;  //3시에서 4시로 이동
            else
                songOrderID[i] = (songOrderID[i] - 1 + songOrderID.Length) % songOrderID.Length;
        }

        // Song indexes wrap the same way over songList; with 10 songs, turning right from 0 gives
        // 9.
        zerothsongIndex = (zerothsongIndex + (isLeft ? 1 : -1) + songList.Length) % songList.Length;
        thirdsongIndex = (thirdsongIndex + (isLeft ? 1 : -1) + songList.Length) % songList.Length;
        sixthsongIndex = (sixthsongIndex + (isLeft ? 1 : -1) + songList.Length) % songList.Length;
    }

    void UpdateSongSprites()
    {
        // Only the points at slots 0 and 6 get their holder replaced; Unity removes a destroyed
        // old holder at the end of the frame.
        Transform zerothPointTransform = Circle.transform.GetChild(songOrderID[0]);
        if (zerothPointTransform.childCount > 0)
        {
            Destroy(zerothPointTransform.GetChild(0).gameObject);
        }
        GameObject CreatedImageHolder1 = Instantiate(imageHolderPrefab, Vector3.zero, Quaternion.identity, zerothPointTransform);
        // These set world rotation, -125 at slot 0 and 125 at slot 6, while InitializeSongSprites
        // sets local rotation.
        CreatedImageHolder1.transform.rotation = Quaternion.Euler(new Vector3(0, 0, -125));

        Transform sixthPointTransform = Circle.transform.GetChild(songOrderID[6]);
        if (sixthPointTransform.childCount > 0)
        {
            Destroy(sixthPointTransform.GetChild(0).gameObject);
        }
        GameObject CreatedImageHolder2 = Instantiate(imageHolderPrefab, Vector3.zero, Quaternion.identity, sixthPointTransform);
        CreatedImageHolder2.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 125));

        CreatedImageHolder1.transform.localPosition = Vector3.zero;
        CreatedImageHolder1.GetComponent<SpriteRenderer>().sprite = songList[zerothsongIndex];
        CreatedImageHolder1.GetComponent<SpriteRenderer>().sortingOrder = 1;

        CreatedImageHolder2.transform.localPosition = Vector3.zero;
        CreatedImageHolder2.GetComponent<SpriteRenderer>().sprite = songList[sixthsongIndex];
        CreatedImageHolder2.GetComponent<SpriteRenderer>().sortingOrder = 1;
    }

    void InitializeSongSprites()
    {
        // Fills slots 0 through 6 with songList[0] to songList[6], so songList needs at least
        // seven sprites.
        for (int i = 0; i <= 6; i++)
        {
            Transform pointTransform = Circle.transform.GetChild(songOrderID[i]);
            if (pointTransform.childCount > 0)
                Destroy(pointTransform.GetChild(0).gameObject);
            GameObject CreatedImageHolder = Instantiate(imageHolderPrefab, Vector3.zero, Quaternion.identity, pointTransform);
            CreatedImageHolder.transform.localPosition = Vector3.zero;
            // Local z rotation steps 30 degrees per slot: -90 at slot 0, 0 at slot 3, 90 at slot
            // 6.
            CreatedImageHolder.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, -90 + i * 30));
            CreatedImageHolder.GetComponent<SpriteRenderer>().sprite = songList[i];
            CreatedImageHolder.GetComponent<SpriteRenderer>().sortingOrder = 1;
        }
    }

    void RotateSongOnPlaying()
    {
        Transform thirdpoint = Circle.transform.GetChild(songOrderID[3]);
        // Spins the point at the preview slot at -200 degrees per second, about -3.3 degrees per
        // frame at 60 fps, but not while the wheel turns.
        if (!isRotating && thirdpoint.childCount > 0)
        {
            float rotatespeed = -200f;
            thirdpoint.transform.rotation = Quaternion.Euler(0, 0, thirdpoint.transform.rotation.eulerAngles.z + rotatespeed * Time.deltaTime);
        }
    }

    void PlayPreview(int index)
    {
        StopPreview();
        musicInstance = RuntimeManager.CreateInstance(songPaths[index]);
        musicInstance.start();
    }

    void StopPreview()
    {
        // isValid skips the default handle that exists before the first preview is created.
        if (musicInstance.isValid())
        {
            musicInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            musicInstance.release();
        }
    }

    // ✨ ESC 눌렀을 때 음악 일시정지
    public void PausePreview()
    {
        // Pausing keeps the instance, so ResumePreview continues from the same point.
        if (musicInstance.isValid())
            musicInstance.setPaused(true);
    }

    // ✨ ESC 해제 했을 때 음악 재개
    public void ResumePreview()
    {
        if (musicInstance.isValid())
            musicInstance.setPaused(false);
    }
    IEnumerator WaitForSeconds(float seconds)
    {
        yield return new WaitForSeconds(seconds);
    }
}
