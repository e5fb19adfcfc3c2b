/*
 * Receives camera frames from a local TCP server and shows them on a SpriteRenderer chosen by
 * scene. Each frame arrives as a 4-byte length followed by encoded image bytes. One instance
 * survives scene loads. On each load it finds a target object by name and reapplies the last
 * frame, while a coroutine reads frames and replaces the texture. The connection is tried once, in
 * Start, so a server that isn't listening yet means no frames for the rest of the run.
 */
using System;
using System.Collections;
using System.IO;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ImageReceiver_GamePlay : MonoBehaviour
{
    public static ImageReceiver_GamePlay Instance;

    private TcpClient client;
    private NetworkStream stream;
    private byte[] sizeBuffer = new byte[4];
    private Texture2D currentTexture;
    private Sprite currentSprite;

    private SpriteRenderer spriteRenderer;

    int port = 12345;

    void Awake()
    {
        // A later copy destroys its own GameObject and returns before subscribing to sceneLoaded,
        // so the event holds only the first instance.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Debug.Log("🧩 ImageReceiver Awake()");
        Instance = this;
        DontDestroyOnLoad(gameObject);
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    void Start()
    {
        ConnectToPython();
    }

    void ConnectToPython()
    {
        try
        {
            // The TcpClient constructor connects synchronously. A refused connection lands in the
            // catch, and the receive loop never starts.
            client = new TcpClient("127.0.0.1", port);
            stream = client.GetStream();

            Debug.Log("🟢 Python 영상 서버에 연결됨 (포트 " + port + ")");
            StartCoroutine(ReceiveLoop());
        }
        catch (Exception e)
        {
            Debug.LogError("❌ 서버 연결 실패: " + e.Message);
        }
    }
    
    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        Debug.Log("📦 씬 로드됨: " + scene.name);
        
        // Only these two scene names pick a target; in any other scene the previous spriteRenderer
        // reference is kept.
        if (scene.name == "SongSelect")
        {
            SetTargetByName("camImage");
        }
        else if (scene.name == "GamePlay")
        {
            SetTargetByName("RawImage");
        }
    }

    public void SetTargetByName(string objectName)
    {
        GameObject targetObj = GameObject.Find(objectName);
        if (targetObj != null)
        {
            spriteRenderer = targetObj.GetComponent<SpriteRenderer>();
            Debug.Log($"🎯 타겟 연결 완료: {objectName}");

            // Rebuilds a sprite from the last received texture so the new scene's target shows an
            // image at once rather than waiting for the next frame.
            if (currentTexture != null && spriteRenderer != null)
            {
                Sprite sprite = Sprite.Create(
                    currentTexture,
                    new Rect(0, 0, currentTexture.width, currentTexture.height),
                    new Vector2(0.5f, 0.5f)
                );
                spriteRenderer.sprite = sprite;
                spriteRenderer.color = Color.white;
                spriteRenderer.sortingOrder = 100;
                spriteRenderer.enabled = true;
                Debug.Log("🔁 기존 텍스처로 스프라이트 복원됨");
            }
        }
        else
        {
            Debug.LogWarning($"⚠️ 타겟 오브젝트를 찾지 못했습니다: {objectName}");
        }
    }


    IEnumerator ReceiveLoop()
    {
        while (true)
        {
            // Waits a frame while no bytes have arrived, so a slow camera doesn't stall the game.
            if (stream == null || !stream.DataAvailable)
            {
                yield return null;
                continue;
            }

            try
            {
                // Once bytes arrive, the rest of the message is read before the frame goes on.
                int read = 0;
                while (read < 4)
                {
                    int r = stream.Read(sizeBuffer, read, 4 - read);
                    if (r <= 0) break;
                    read += r;
                }
                // A read of 0 bytes means the peer closed the connection, and the break ends the
                // coroutine. Only ConnectToPython starts the coroutine.
                if (read < 4)
                    break;

                // BitConverter uses the machine's byte order. On a little-endian machine, a
                // 1000-byte image is announced by the bytes E8 03 00 00.
                int size = BitConverter.ToInt32(sizeBuffer, 0);
                byte[] imageData = new byte[size];
                int offset = 0;

                while (offset < size)
                {
                    int read2 = stream.Read(imageData, offset, size - offset);
                    if (read2 <= 0) break;
                    offset += read2;
                }

                if (offset != size)
                    break;

                // A texture made with new Texture2D and a sprite from Sprite.Create stay in memory
                // until destroyed, so the previous pair is freed before replacement.
                if (currentTexture != null)
                    Destroy(currentTexture);
                if (currentSprite != null)
                    Destroy(currentSprite);

                // LoadImage resizes the texture to the decoded image. It returns false for bytes
                // it can't decode, and then no sprite is created.
                currentTexture = new Texture2D(2, 2);
                if (currentTexture.LoadImage(imageData))
                {
                    currentSprite = Sprite.Create(currentTexture,
                        new Rect(0, 0, currentTexture.width, currentTexture.height),
                        new Vector2(0.5f, 0.5f));

                    if (spriteRenderer != null)
                    {
                        spriteRenderer.sprite = currentSprite;
                        spriteRenderer.color = Color.white; // 불투명
                        spriteRenderer.sortingOrder = 100;  // 위에 렌더링
                        spriteRenderer.enabled = true;
                    }
                    else
                    {
                        Debug.LogWarning("⚠️ spriteRenderer가 null 상태입니다 (수신 루프)");
                    }
                }




            }
            catch (Exception e)
            {
                Debug.LogError("❌ 수신 중 오류 발생: " + e.Message);
                break;
            }

            yield return null;
        }

        Debug.LogWarning("📴 수신 루프 종료됨");
    }

    void OnApplicationQuit()
    {
        stream?.Close();
        client?.Close();

        if (currentTexture != null)
        {
            Destroy(currentTexture);
            currentTexture = null;
        }
        
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }
}
