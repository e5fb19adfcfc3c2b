/*
 * Places the note each frame from the music clock, so it stays in step with the song and stops
 * when the music pauses.
 */
using UnityEngine;

public class NoteMover : MonoBehaviour
{
    public NoteData noteData;

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        float currenttime = AudioManager.Instance.GetMusicTime();

        if (currenttime <= noteData.hittime)
        {
            //역방향 선형 보간 (목표 = hittime, 출발 = travletime)
            float t = Mathf.Clamp01((noteData.hittime - currenttime) / noteData.traveltime);
            float newY = Mathf.Lerp(noteData.targetypos, noteData.spawnypos, t);
            transform.position = new Vector3(transform.position.x, newY, 0);
        }
        else
        {
            float speed = (noteData.spawnypos - noteData.targetypos) / noteData.traveltime;
            float timetraveled = currenttime - noteData.hittime;
            float continueY = noteData.targetypos - speed * timetraveled;
            transform.position = new Vector3(transform.position.x, continueY, 0);
        }
    }
}
