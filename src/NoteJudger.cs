/*
 * Judges one note against the music clock. Judge grades a key press by its distance from the hit
 * time. Update removes notes that are long overdue and runs the hold and release phases of long
 * notes. The windows come from NoteJudgeManager, and any note with an endtime above 0 is handled
 * as a long note.
 */
using UnityEngine;

public class NoteJudger : MonoBehaviour
{
    public NoteData noteData;
    public AnimationManager animationManager = null;
    private float[] accuracy;
    private bool isLongNote;
    private bool isStarted = false;
    /// <summary>
    /// Grade carried from a long note's head press into its hold effects: 0 is Perfect, 1 is Good
    /// and 2 is Miss.
    /// </summary>
    private int longnoteacc;

    [SerializeField] private Animator perfectAnime = null;

    private void Start()
    {
        animationManager = FindObjectOfType<AnimationManager>();
        accuracy = FindObjectOfType<NoteJudgeManager>().GetAccuracy();
        isStarted = false;

        if (noteData.endtime > 0)
            isLongNote = true;
    }

    public bool Judge(KeyCode keycode)
    {
        float currenttime = AudioManager.Instance.GetMusicTime();
        // The offset is absolute, so early and late presses share the windows. With windows of 50,
        // 100 and 150, a press 70 ms early or late is Good.
        float offset = Mathf.Abs(currenttime - noteData.hittime);

        Debug.Log($"[Judge] key={keycode}, targetKey={GetKey(noteData.lanenum)}, offset={offset}");

        if (keycode != GetKey(noteData.lanenum)) return false;

        // 롱노트 처리
        if (isLongNote)
        {
            longnoteacc = 0;

            if (offset < accuracy[0])
            {
                Debug.Log("🎯 Perfect!");
                longnoteacc = 0;
                isStarted = true;
                animationManager.Coolbomb(noteData.lanenum, 0);
            }
            else if (offset < accuracy[1])
            {
                Debug.Log("🟡 Good!");
                longnoteacc = 1;
                isStarted = true;
                animationManager.Coolbomb(noteData.lanenum, 1);
            }
            else if (offset < accuracy[2])
            {
                // A Miss on the head still returns true and uses up the key press, but isStarted
                // stays false, so the hold phase in Update never runs for this note.
                Debug.Log("🔴 Miss!");
                longnoteacc = 2;
            }
            else
            {
                Debug.Log("⌛ 판정 범위 벗어남 (무시)");
                return false;
            }

            return true;
        }

        // 일반노트 처리
        if (offset < accuracy[0])
        {
            Debug.Log("🎯 Perfect!");
            // Only Perfect and Good remove a tap note. A Miss leaves it falling until the overdue
            // check in Update removes it.
            Destroy(gameObject);
            animationManager.Coolbomb(noteData.lanenum, 0);
        }
        else if (offset < accuracy[1])
        {
            Debug.Log("🟡 Good!");
            Destroy(gameObject);
            animationManager.Coolbomb(noteData.lanenum, 1);
        }
        else if (offset < accuracy[2])
        {
            Debug.Log("🔴 Miss!");
        }
        else
        {
            Debug.Log("⌛ 판정 범위 벗어남 (무시)");
            return false;
        }

        return true;
    }

    private void Update()
    {
        float currenttime = AudioManager.Instance.GetMusicTime();
        // Notes more than 10000 ms past their hit time are removed. Destroy takes effect after
        // this frame's updates, so the rest of this method still runs.
        if (noteData.hittime - currenttime < -10000)
        {
            Debug.Log("❌ Miss!");
            Destroy(gameObject);
        }
            
        float endOffset = Mathf.Abs(noteData.endtime - currenttime);
            
        //롱노트 endtime 전의 정상 판정 구간
        if (isLongNote && isStarted && currenttime < noteData.endtime)
        {
            if (Input.GetKey(GetKey(noteData.lanenum)))
            {
                Debug.Log("Perfect!");
                animationManager.Coolbomb(noteData.lanenum, longnoteacc);
            }
            else if (endOffset < accuracy[1])
            {
                Debug.Log("유예 시간 중!");
            }
            else
            {
                Debug.Log("Miss!");
                // Released too early: the hold is judged over, so the end window below can't count it.
                isStarted = false;
            }
        }
            
        //endtime 기준 유예 시간
        if (isLongNote && isStarted)
        {
            // Releasing within 100 ms of the end time, after holding until then, counts as a
            // successful finish and removes the note.
            if (endOffset < accuracy[1])
            {
                if (!Input.GetKey(GetKey(noteData.lanenum)))
                {
                    Debug.Log("롱노트 종료 성공!");
                    longnoteacc = 0;
                    animationManager.Coolbomb(noteData.lanenum, longnoteacc);
                    Destroy(gameObject);
                }
            }
            else if (currenttime > (noteData.endtime + accuracy[1])
                     && Input.GetKey(GetKey(noteData.lanenum)))
            {
                Debug.Log("롱노트 종료 실패!");
                longnoteacc = 2;
                animationManager.Coolbomb(noteData.lanenum, longnoteacc);
                Destroy(gameObject);
            }
        }
    }

    /// <summary>
    /// Lanes outside 0 to 3 map to KeyCode.None, a key that InputHandler never sends.
    /// </summary>
    private KeyCode GetKey(int lane)
    {
        switch (lane)
        {
            case 0: return KeyCode.D;
            case 1: return KeyCode.F;
            case 2: return KeyCode.J;
            case 3: return KeyCode.K;
            default: return KeyCode.None;
        }
    }
}
