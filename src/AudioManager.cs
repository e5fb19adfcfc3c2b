/*
 * Plays one FMOD Studio music event and one-shot sound effects, and exposes the music timeline
 * position in milliseconds. The note, judge and scene code all read that position as the game
 * clock. Awake publishes this object through the static Instance property. Start plays the song
 * chosen in SelectedSongData, and destroying the object stops and releases the music.
 */
using System.Collections.Generic;
using UnityEngine;
using FMOD.Studio;
using FMODUnity;

public class AudioManager : MonoBehaviour
{
    public static AudioManager Instance { get; private set; }

    private EventInstance musicInstance;
    /// <summary>
    /// Maps each sound-effect value to its FMOD event path; PlaySFX does nothing for a value with
    /// no entry.
    /// </summary>
    private Dictionary<SFX, string> SFXpath = new Dictionary<SFX, string>
    {
        { SFX.ButtonClick, "event:/ButtonClick" },
        { SFX.GameStart, "event:/GameStart" },
        { SFX.GameOver, "event:/GameOver" },
        { SFX.ItemPickup, "event:/ItemPickup" },
        { SFX.EnemyHit, "event:/EnemyHit" },
        { SFX.PlayerJump, "event:/PlayerJump" },
        { SFX.Metronome, "event:/Metronome"}
    };

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        PlayMusic();
    }
    
    private void OnDestroy()
    {
        StopMusic();
    }

    /// <summary>
    /// Indexed by SelectedSongData.SelectedSongIndex. An index outside these ten entries makes
    /// PlayMusic log a warning and play nothing.
    /// </summary>
    string[] songPaths = new string[]
    {
        "event:/Songs/Track0", "event:/Songs/Track1", "event:/Songs/Track2",
        "event:/Songs/Track3", "event:/Songs/Track4", "event:/Songs/Track5",
        "event:/Songs/Track6", "event:/Songs/Track7", "event:/Songs/Track8",
        "event:/Songs/Track9"
    };

    public void PlayMusic()
    {
        int selected = SelectedSongData.SelectedSongIndex;

        if (selected < 0 || selected >= songPaths.Length)
        {
            Debug.LogWarning("❌ 유효하지 않은 곡 인덱스");
            return;
        }

        // 중복 Instance 제거 (1차 stop/release)
        if (musicInstance.isValid())
        {
            musicInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            musicInstance.release();
        }

        // 이벤트 경로
        string eventPath = songPaths[selected];

        // 안전하게 이벤트 참조 후 기존 인스턴스 전부 제거 (2차 stop/release)
        FMOD.Studio.EventDescription eventDesc;
        FMOD.Studio.System system = FMODUnity.RuntimeManager.StudioSystem;

        // This also catches live instances of the same event that this object doesn't hold, such
        // as one started by an earlier AudioManager, so two copies of the song can't play on top
        // of each other.
        if (system.getEvent(eventPath, out eventDesc) == FMOD.RESULT.OK)
        {
            FMOD.Studio.EventInstance[] instances;
            if (eventDesc.getInstanceList(out instances) == FMOD.RESULT.OK)
            {
                foreach (var inst in instances)
                {
                    inst.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
                    inst.release();
                }
            }
        }

        // 새 인스턴스 생성 및 재생
        musicInstance = FMODUnity.RuntimeManager.CreateInstance(eventPath);
        musicInstance.start();
    }


    public void StopMusic()
    {
        if (musicInstance.isValid())
        {
            musicInstance.stop(STOP_MODE.IMMEDIATE);
            musicInstance.release();
            Debug.Log("🎵 음악 정지 완료");
        }
    }
    
    public void PauseMusic()
    {
        musicInstance.setPaused(true);
    }
    
    public void ResumeMusic()
    {
        musicInstance.setPaused(false);
    }

    public void PlaySFX(SFX sfx)
    {
        if (SFXpath.TryGetValue(sfx, out var path))
        {
            FMODUnity.RuntimeManager.PlayOneShot(path);
        }
    }
    
    public float GetMusicTime()
    {
        int position = 0;
        musicInstance.getTimelinePosition(out position);
        // The value is returned as a float of whole milliseconds, the same unit as the hittime and
        // endtime values it is compared with.
        return position; // ms 단위
    }

    public int GetMusicLength()
    {
        if (musicInstance.isValid())
        {
            FMOD.Studio.EventDescription descr;
            int length;
            if (musicInstance.getDescription(out descr) == FMOD.RESULT.OK &&
                descr.getLength(out length) == FMOD.RESULT.OK)
            {
                return length;
            }
        }
        // This fallback of 120000 ms is returned when there is no valid instance yet. That
        // happens, for example, when another component's Start asks for the length before this
        // Start has called PlayMusic.
        return 120000; // 실패 시 기본값 반환
    }
}
