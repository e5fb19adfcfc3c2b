/*
 * Timing and position for one note, shared by its mover and judger.
 */
using System;

[Serializable]
public class NoteData
{
    public float hittime;
    public float traveltime;
    public float currenttime;
    public float targetypos;
    public float spawnypos;
    public int lanenum;
    public float endtime;
}
