/*
 * Creates one hit-effect object and one lane-glow object per lane at startup, hides them, and
 * shows them again when lanes are hit or held. Start reads the lane count, lane width, spawn x and
 * target line from the NoteManager, so those values must be set before this Start runs. The
 * effects use the same x positions that NoteManager uses for notes, so each effect sits over its
 * lane.
 */
using UnityEngine;

public class AnimationManager : MonoBehaviour
{
    private NoteManager noteManager;
    [SerializeField] private GameObject coolbombPrefab;
    [SerializeField] private GameObject trackGlowPrefab;

    private GameObject[] trackGlow;
    private GameObject[] coolbomb;
    private Animator[] coolbombAnimator;

    private void Start()
    {
        noteManager = FindObjectOfType<NoteManager>();
        InitializeCoolbomb();
        InitializeTrackGlow();
    }

    private void InitializeCoolbomb()
    {
        int lanes = noteManager.lanesize;
        coolbomb = new GameObject[lanes];
        coolbombAnimator = new Animator[lanes];

        for (int i = 0; i < lanes; i++)
        {
            // Lanes are centred on spawnxpos by subtracting half the lane count. With 4 lanes of
            // width 1, lane 0 sits at spawnxpos - 2 and lane 3 at spawnxpos + 1.
            float x = noteManager.spawnxpos + (i - lanes / 2f) * noteManager.lanewidth;
            Vector3 pos = new Vector3(x, noteManager.targetypos, -1f);

            coolbomb[i] = Instantiate(coolbombPrefab, pos, Quaternion.identity);
            coolbombAnimator[i] = coolbomb[i].GetComponent<Animator>();
            coolbomb[i].SetActive(false);
        }
    }

    private void InitializeTrackGlow()
    {
        int lanes = noteManager.lanesize;
        trackGlow = new GameObject[lanes];

        for (int i = 0; i < lanes; i++)
        {
            float x = noteManager.spawnxpos + (i - lanes / 2f) * noteManager.lanewidth;
            Vector3 pos = new Vector3(x, noteManager.targetypos, -1f);

            trackGlow[i] = Instantiate(trackGlowPrefab, pos, Quaternion.identity);
            // Sorting order -1 draws the glow behind sprites that stay at order 0 in the same
            // sorting layer.
            trackGlow[i].GetComponent<SpriteRenderer>().sortingOrder = -1;
            trackGlow[i].SetActive(false);
        }
    }

    public void Coolbomb(int lanenum, int accuracy)
    {
        if (lanenum < 0 || lanenum >= coolbombAnimator.Length)
            return;

        coolbomb[lanenum].SetActive(true);
        Animator anim = coolbombAnimator[lanenum];
        // Both triggers are cleared first so a trigger still pending from an earlier hit can't
        // fire after this one. Accuracy 0 plays the large effect, 1 the small one, and any other
        // value only activates the object.
        anim.ResetTrigger("playlarge");
        anim.ResetTrigger("playsmall");

        if (accuracy == 0)
            anim.SetTrigger("playlarge");
        else if (accuracy == 1)
            anim.SetTrigger("playsmall");
    }

    public void TrackGlowOn(int lanenum)
    {
        if (lanenum < 0 || lanenum >= trackGlow.Length)
            return;

        trackGlow[lanenum].SetActive(true);
    }

    public void TrackGlowOff(int lanenum)
    {
        if (lanenum < 0 || lanenum >= trackGlow.Length)
            return;

        trackGlow[lanenum].SetActive(false);
    }
}
