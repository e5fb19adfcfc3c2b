/*
 * Receives length-prefixed images over a TCP connection to the local machine and shows each one as
 * a sprite on a SpriteRenderer. Awake keeps one instance in the static Instance, Start opens the
 * connection, and Update reads at most one message per frame when bytes are waiting. Each new
 * image frees the previous texture and sprite, and OnDestroy frees the last texture and closes the
 * stream and client.
 */
using System;
using System.Net.Sockets;
using UnityEngine;

public class ImageReceiver_SongSelect : MonoBehaviour
{
    public static ImageReceiver_SongSelect Instance;
    public SpriteRenderer spriteRenderer; // 썸네일 렌더러

    private TcpClient client;
    private NetworkStream stream;
    private byte[] sizeBuffer = new byte[4];

    private Texture2D currentTexture; // 이전 텍스처를 해제하기 위한 참조
    private Sprite currentSprite;
    private int port = 12346;         // 포트 조정해 둠

    void Awake()
    {
        // A second copy destroys its own GameObject, so Instance keeps the first one.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
    }

    void Start()
    {
        try
        {
            client = new TcpClient("127.0.0.1", port);
            stream = client.GetStream();
            Debug.Log($"🟢 Python 영상 서버에 연결됨 (포트 {port})");
        }
        catch (Exception e)
        {
            // On failure stream stays null, so Update never reads.
            Debug.LogError("❌ 서버 연결 실패: " + e.Message);
        }
    }

    void Update()
    {
        if (stream != null && stream.DataAvailable)
        {
            try
            {
                // The length too may come in more than one Read.
                int got = 0;
                while (got < 4)
                {
                    int r = stream.Read(sizeBuffer, got, 4 - got);
                    if (r <= 0) return;
                    got += r;
                }
                // The 4-byte prefix is read as a 32-bit integer in the machine's byte order and
                // gives how many image bytes follow.
                int msgSize = BitConverter.ToInt32(sizeBuffer, 0);
                byte[] imageData = new byte[msgSize];
                int read = 0;

                while (read < msgSize)
                {
                    // Read can return fewer bytes than asked, so the offset is kept; a 5000-byte
                    // image read as 3000 then 2000 ends with read = 5000.
                    int r = stream.Read(imageData, read, msgSize - read);
                    if (r <= 0) break;
                    read += r;
                }

                // ✅ 이전 텍스처 해제 (메모리 누수 방지)
                if (currentTexture != null)
                {
                    Destroy(currentTexture);
                    currentTexture = null;
                }
                if (currentSprite != null)
                    Destroy(currentSprite);

                // 새 텍스처 생성 및 로드
                currentTexture = new Texture2D(2, 2);
                if (currentTexture.LoadImage(imageData))
                {
                    currentSprite = Sprite.Create(
                        currentTexture,
                        new Rect(0, 0, currentTexture.width, currentTexture.height),
                        new Vector2(0.5f, 0.5f)
                    );

                    if (spriteRenderer != null)
                    {
                        spriteRenderer.sprite = currentSprite;
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError("❌ 이미지 수신 중 오류: " + e.Message);
            }
        }
    }

    public void SetTarget(SpriteRenderer target)
    {
        spriteRenderer = target;
    }

    private void OnDestroy()
    {
        if (currentTexture != null)
        {
            Destroy(currentTexture);
            currentTexture = null;
        }

        stream?.Close();
        client?.Close();
    }
}
