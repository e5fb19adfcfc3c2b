/*
 * Makes one UI element fade in and then out, over and over, by changing its alpha from a coroutine
 * started in Start. The element may carry TextMeshProUGUI or Image, and SetAlpha uses whichever
 * was found, preferring the text. With fadeInDelay set, each cycle first waits a random whole
 * number of seconds.
 */
using System.Collections;
using UnityEngine;
using FMODUnity;
using TMPro;
using UnityEngine.UI;

public class FadeAnimation : MonoBehaviour
{
    [SerializeField] private GameObject prompt;
    [SerializeField] private bool fadeInDelay;
    [SerializeField] private float duration = 1f; // 애니메이션 지속 시간

    private TextMeshProUGUI tmpText;
    private Image uiImage;

    private void Start()
    {
        // 컴포넌트 초기화
        tmpText = prompt.GetComponent<TextMeshProUGUI>();
        uiImage = prompt.GetComponent<Image>();

        if (tmpText == null && uiImage == null)
        {
            Debug.LogError("❌ TextMeshProUGUI 또는 Image 컴포넌트가 필요합니다.");
            return;
        }

        StartCoroutine(AnimatePrompt());
    }

    private IEnumerator AnimatePrompt()
    {
        SetAlpha(0f);

        while (true)
        {
            if (fadeInDelay)
                yield return new WaitForSeconds(Random.Range(5, 20));

            // 서서히 나타나기
            float elapsedTime = 0f;
            SetAlpha(0f);

            while (elapsedTime < duration)
            {
                // elapsedTime / duration is the fraction done; with duration 1 and 0.25 s elapsed,
                // alpha is 0.25.
                float alpha = Mathf.Lerp(0f, 1f, elapsedTime / duration);
                SetAlpha(alpha);
                elapsedTime += Time.deltaTime;
                yield return null;
            }

            // The last frame can stop short of 1, so the end value is set exactly.
            SetAlpha(1f);

            // 서서히 사라지기
            elapsedTime = 0f;
            while (elapsedTime < duration)
            {
                float alpha = Mathf.Lerp(1f, 0f, elapsedTime / duration);
                SetAlpha(alpha);
                elapsedTime += Time.deltaTime;
                yield return null;
            }

            SetAlpha(0f);
        }
    }

    private void SetAlpha(float alpha)
    {
        if (tmpText != null)
            tmpText.alpha = alpha;
        else if (uiImage != null)
        {
            Color c = uiImage.color;
            c.a = alpha;
            uiImage.color = c;
        }
    }
}
