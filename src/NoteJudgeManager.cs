/*
 * Holds the Perfect, Good and Miss windows in milliseconds. On each lane-key event, it offers the
 * key to every object tagged Note in turn.
 */
using UnityEngine;

public class NoteJudgeManager : MonoBehaviour
{
    [SerializeField] private float[] accuracy = new float[]{50, 100, 150};

    private void OnEnable()
    {
        InputHandler.OnDFJKKeyPressed += CallJudge;
    }

    private void OnDisable()
    {
        InputHandler.OnDFJKKeyPressed -= CallJudge;
    }

    private void CallJudge(KeyCode keycode)
    {
        GameObject[] objs = GameObject.FindGameObjectsWithTag("Note");
        foreach (GameObject obj in objs)
        {
            Debug.Log("Note found: " + obj.name);
            // Stops at the first note whose Judge returns true, so one key press is judged against
            // at most one note.
            if (obj.GetComponent<NoteJudger>().Judge(keycode))
                break; 
        }
    }
    public float[] GetAccuracy()
    {
        return accuracy;
    }

}
