/*
 * Drives the Player's scenes for tests. The constructor captures console output, plays a scene,
 * sets the chosen song and steps two frames. Frames, Tap, Type and MusicTo advance time or input,
 * and the static helpers read FMOD instances, private fields and notes. Dispose quits and restores
 * the console. Test parallelization is off because all of this is shared static state.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using FMOD.Studio;
using FMODUnity;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>One run of the Player's scenes, frames stepped with set deltas; it quits at its end.</summary>
sealed class Game : IDisposable
{
    readonly StringWriter log = new();
    readonly TextWriter console = Console.Out;
    public string Scene;

    public Game(string scene, int song = 3)
    {
        // Synchronized so that writes from several threads into the one log are serialized.
        Console.SetOut(TextWriter.Synchronized(log));
        Scenes.Play(scene);
        // Set before the first frames are stepped.
        SelectedSongData.SelectedSongIndex = song;
        SceneManager.sceneLoaded += (loaded, mode) => Scene = loaded.name;
        Frames(2);
    }

    public string Log => log.ToString();

    public void Frames(int count, float delta = 0.01f)
    {
        for (int i = 0; i < count; i++) Engine.Step(delta);
    }

    /// <summary>
    /// Zero-delta frames let the input be handled without advancing time.
    /// </summary>
    public void Tap(KeyCode key) { Engine.Tap(key); Frames(2, 0); }
    public void Type(string line) { Program.Command(line); Frames(1, 0); }

    public static float Music => AudioManager.Instance.GetMusicTime();

    /// <summary>Steps until the song's timeline reaches the given ms.</summary>
    public void MusicTo(float ms)
    {
        // Each delta is the time left, capped at 50 ms; for example, 20 ms left gives a 0.02 s
        // step, so the target isn't overshot while music time follows the deltas. The cap of
        // 100000 frames ends the loop if the timeline stops.
        for (int frames = 0; Music < ms && frames < 100000; frames++) Engine.Step((float)Math.Min(0.05, (ms - Music) / 1000));
    }

    public static int Playing(string path)
    {
        RuntimeManager.StudioSystem.getEvent(path, out EventDescription description);
        description.getInstanceList(out EventInstance[] instances);
        return instances.Length;
    }

    public static T Get<T>(object target, string field) =>
        (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);

    /// <summary>NoteManager's chart as (lane, hit, end) in ms.</summary>
    public static (int lane, float hit, float end)[] Chart() =>
        Get<IList>(UnityEngine.Object.FindObjectOfType<NoteManager>(), "samplesheet").Cast<object>()
            .Select(n => (Get<int>(n, "lanenum"), Get<float>(n, "hittime"), Get<float>(n, "endtime"))).ToArray();

    /// <summary>
    /// Null when no live note has exactly this hit time.
    /// </summary>
    public static GameObject Note(float hit) =>
        GameObject.FindGameObjectsWithTag("Note").FirstOrDefault(n => n.GetComponent<NoteJudger>().noteData.hittime == hit);

    public void Dispose()
    {
        Application.Quit();
        // One zero-length step lets the quit take effect before the console is restored.
        Engine.Step(0);
        Console.SetOut(console);
    }
}
