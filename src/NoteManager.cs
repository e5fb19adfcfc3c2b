/*
 * Generates a random chart when the scene starts, then spawns each note early enough to reach the
 * target line at its hit time. GenerateNotes adds entries in increasing hit time, and Update
 * relies on that order by walking the list once with timeIndex. A note spawns as soon as its hit
 * time is within traveltime of the music clock. Each spawned note gets a new NoteData that its
 * NoteMover and NoteJudger share.
 */
using System.Collections.Generic;
using UnityEngine;

public class NoteManager : MonoBehaviour
{
    [SerializeField] private GameObject[] notePrefabs;

    public int lanesize;
    public float lanewidth;
    [SerializeField] private float traveltime;
    public float targetypos;
    public float spawnypos;
    public float spawnxpos;

    private int timeIndex;

    public enum Difficulty
    {
        VeryEasy,
        Easy,
        Normal,
        Hard
    }

    public Difficulty difficulty = Difficulty.Normal;
    
    [System.Serializable]
    private struct NoteSheet
    {
        public int lanenum;
        public float hittime;
        public float endtime; // long note용. 일반 노트는 0
    }

    [SerializeField] List<NoteSheet> samplesheet = new();

    private void Start()
    {
        GenerateNotes();
    }

    private void GenerateNotes()
    {
        Dictionary<int, float> lastendtimes = new();
        // Any sheet set in the Inspector is replaced; only the generated chart is played.
        samplesheet = new List<NoteSheet>();

        System.Random rnd = new();
        // Generation starts at 1000 ms and stops 2000 ms before the music length. That length may
        // be AudioManager's fallback if its Start hasn't run yet.
        int currentTime = 1000;
        double bpm = 124;

        double[] beatintervals;
        // The difficulty picks the beat fractions used for the gap after a tap note. At 124 BPM
        // one beat is about 483.9 ms, so a Normal gap of 0.5 beats becomes (int)241.9 = 241 ms.
        switch (difficulty)
        {
            case Difficulty.VeryEasy:
                beatintervals = new[] { 1.0, 1.25, 1.5 };
                break;
            case Difficulty.Easy:
                beatintervals = new[] { 0.75, 1.0, 1.25 };
                break;
            case Difficulty.Normal:
                beatintervals = new[] { 0.5, 0.75, 1.0 };
                break;
            case Difficulty.Hard:
                beatintervals = new[] { 0.25, 0.5, 0.75 };
                break;
            default:
                beatintervals = new[] { 0.5, 0.75 };
                break;
        }

        while (currentTime < AudioManager.Instance.GetMusicLength() - 2000)
        {
            int lane = rnd.Next(0, lanesize);
            // Values 0 to 9 out of 0 to 99 make about one note in ten a long note.
            bool isLong = rnd.Next(0, 100) < 10;

            if (!lastendtimes.ContainsKey(lane)) lastendtimes[lane] = 0;

            // A lane stays blocked until its last note ends, with a tap blocking it for 200 ms.
            // When a blocked lane is picked, the clock moves only 50 ms forward and a new lane is
            // rolled.
            if (currentTime < lastendtimes[lane])
            {
                currentTime += 50;
                continue;
            }

            if (isLong)
            {
                // A long note lasts 800 to 1499 ms. The clock then jumps past its end by another
                // 100 to 299 ms, so no note on any lane starts during the hold.
                int length = rnd.Next(800, 1500);
                samplesheet.Add(new NoteSheet
                {
                    lanenum = lane,
                    hittime = currentTime,
                    endtime = currentTime + length
                });
                lastendtimes[lane] = currentTime + length;
                currentTime += length + rnd.Next(100, 300);
            }
            else
            {
                samplesheet.Add(new NoteSheet
                {
                    lanenum = lane,
                    hittime = currentTime,
                    endtime = 0
                });
                lastendtimes[lane] = currentTime + 200;
                double interval = beatintervals[rnd.Next(beatintervals.Length)];
                currentTime += (int)(interval * (60000f / bpm));
            }
            
        }
    }

    private void Update()
    {
        float currenttime = AudioManager.Instance.GetMusicTime();

        // The loop can spawn several notes in one frame when hit times are close or a frame runs
        // long.
        while (timeIndex < samplesheet.Count &&
               samplesheet[timeIndex].hittime <= currenttime + traveltime)
        {
            int lanenum = samplesheet[timeIndex].lanenum;
            float hittime = samplesheet[timeIndex].hittime;
            float endtime = samplesheet[timeIndex].endtime;

            if (endtime > 0)
                SpawnLongnote(lanenum, hittime, endtime);
            else
                SpawnNote(lanenum, hittime);

            timeIndex++;
        }
    }

    private void SpawnNote(int lanenum, float hittime)
    {
        NoteData noteData = new NoteData
        {
            lanenum = lanenum,
            hittime = hittime,
            traveltime = this.traveltime,
            targetypos = this.targetypos,
            spawnypos = this.spawnypos
        };

        if (lanenum < 0 || lanenum >= lanesize)
        {
            Debug.LogError("Invalid lane number: " + lanenum);
            return;
        }

        float xpos = spawnxpos + (lanenum - lanesize / 2f) * lanewidth;
        Vector3 spawnPosition = new Vector3(xpos, spawnypos, 1f);
        GameObject note = Instantiate(notePrefabs[lanenum], spawnPosition, Quaternion.identity);
        note.GetComponent<NoteMover>().noteData = noteData;
        note.GetComponent<NoteJudger>().noteData = noteData;
    }

    private void SpawnLongnote(int lanenum, float hittime, float endtime)
    {
        // Sprite height is the hold duration times the fall speed. With 10 units of travel over
        // 1000 ms, a 1200 ms hold is 12 units tall.
        float lengtht = Mathf.Abs(endtime - hittime);
        float speed = Mathf.Abs(targetypos - spawnypos) / traveltime;
        float length = lengtht * speed;

        NoteData noteData = new NoteData
        {
            lanenum = lanenum,
            hittime = hittime,
            traveltime = this.traveltime,
            targetypos = this.targetypos,
            spawnypos = this.spawnypos,
            endtime = endtime
        };

        if (lanenum < 0 || lanenum >= lanesize)
        {
            Debug.LogError("Invalid lane number: " + lanenum);
            return;
        }

        float xpos = spawnxpos + (lanenum - lanesize / 2f) * lanewidth;
        Vector3 spawnPosition = new Vector3(xpos, spawnypos, 1f);
        GameObject note = Instantiate(notePrefabs[lanenum], spawnPosition, Quaternion.identity);

        SpriteRenderer sr = note.GetComponent<SpriteRenderer>();
        // Tiled draw mode makes the new size repeat the sprite rather than stretch it.
        sr.drawMode = SpriteDrawMode.Tiled;
        sr.size = new Vector2(sr.size.x, length);

        note.GetComponent<NoteMover>().noteData = noteData;
        note.GetComponent<NoteJudger>().noteData = noteData;
    }
}
