using UnityEngine;
using System;

public class SongSelectInputHandler : MonoBehaviour
{
    // 버튼 바인딩 하거나 다른 스크립트에서 ESC 신호 받기 위함
    public static event Action OnESCKeyPressed;

    void Start()
    {

    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))  // ESC 키 입력 시
        {
            // The event is null when nobody has subscribed.
            OnESCKeyPressed?.Invoke();  // ESC 키 이벤트 발생
        }
    }
}
