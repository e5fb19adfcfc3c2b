/*
 * Polls the keyboard every frame. It raises static events for ESC and for presses of the four lane
 * keys, and it lights each lane's glow while that lane's key is held. The scene needs an
 * AnimationManager, which Start looks up.
 */
using System;
using UnityEngine;

public class InputHandler : MonoBehaviour
{
    public static event Action<KeyCode> OnDFJKKeyPressed;
    public static event Action OnESCKeyPressed;

    private AnimationManager animationManager;

    /// <summary>
    /// Array position is the lane index: D is lane 0 through K as lane 3, the same order
    /// NoteJudger.GetKey uses.
    /// </summary>
    KeyCode[] inputkeycodes = new KeyCode[]{KeyCode.D, KeyCode.F, KeyCode.J, KeyCode.K};

    private void Start()
    {
        animationManager = FindObjectOfType<AnimationManager>();
    }

    private void Update()
    {
        ESCInput();
        DFJKInput();
    }

    public void DFJKInput()
    {
        //이벤트 트리거 방식
        foreach (KeyCode keycode in inputkeycodes)
        {
            if (Input.GetKeyDown(keycode))
            {
                OnDFJKKeyPressed?.Invoke(keycode);
            }
        }

        for (int i = 0; i < inputkeycodes.Length; i++)
        {
            if (Input.GetKey(inputkeycodes[i]))
            {
                animationManager.TrackGlowOn(i);
            }
            else
            {
                animationManager.TrackGlowOff(i);
            }
        }
    }

    public void ESCInput()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnESCKeyPressed?.Invoke();
        }
    }
}
