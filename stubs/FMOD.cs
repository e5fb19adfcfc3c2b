// Stand-in for FMOD Studio and its Unity integration (not FMOD's code). It keeps FMOD's events, instances
// and timelines, but plays no sound: one console line stands for each start, pause, resume and stop.
// The events and their lengths come from Banks.txt, standing in for the built banks.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace FMOD
{
    public enum RESULT { OK, ERR_INVALID_HANDLE, ERR_EVENT_NOTFOUND }
}

namespace FMOD.Studio
{
    public enum STOP_MODE { ALLOW_FADEOUT, IMMEDIATE }

    /// <summary>One instance's timeline, on the engine's unscaled clock.</summary>
    internal class Playback
    {
        static Dictionary<string, int> banks;
        internal static readonly Dictionary<int, Playback> live = new();
        static int lastHandle;

        internal string path;
        internal int length;
        internal bool playing, paused, oneShot;
        double played, resumedAt;

        internal static Dictionary<string, int> Banks => banks ??= File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Banks.txt"))
            .Select(line => line.Split(' ', StringSplitOptions.RemoveEmptyEntries)).Where(parts => parts.Length == 2)
            .ToDictionary(parts => parts[0], parts => int.Parse(parts[1]));

        internal static void Reset() => live.Clear();

        internal static EventInstance Create(string path)
        {
            if (!Banks.TryGetValue(path, out int length)) throw new ArgumentException("Event not found: " + path);
            live[++lastHandle] = new Playback { path = path, length = length };
            return new EventInstance { handle = lastHandle };
        }

        /// <summary>Ms played; an event that reaches its length has ended, and a one-shot is freed then.</summary>
        internal int Position()
        {
            double seconds = played + (playing && !paused ? UnityEngine.Engine.realtime - resumedAt : 0);
            int position = Math.Min(length, (int)Math.Round(seconds * 1000));
            if (playing && position >= length)
            {
                playing = false;
                played = length / 1000.0;
                if (oneShot) live.Remove(live.First(pair => pair.Value == this).Key);
            }
            return position;
        }

        internal void Start()
        {
            played = 0;
            resumedAt = UnityEngine.Engine.realtime;
            playing = true;
            Console.WriteLine($"🔊 {path} ▶ start");
        }

        internal void Stop()
        {
            int position = Position();
            if (!playing) return;
            played = position / 1000.0;
            playing = false;
            Console.WriteLine($"🔊 {path} ⏹ stop");
        }

        internal void Pause(bool value)
        {
            if (paused == value) return;
            if (playing && value) played += UnityEngine.Engine.realtime - resumedAt;
            resumedAt = UnityEngine.Engine.realtime;
            paused = value;
            if (playing) Console.WriteLine($"🔊 {path} {(value ? "⏸ pause" : "⏯ resume")}");
        }
    }

    public struct EventInstance
    {
        internal int handle;
        Playback Playback => Playback.live.GetValueOrDefault(handle);

        public bool isValid() => Playback != null;

        RESULT Do(Action<Playback> action)
        {
            if (Playback == null) return RESULT.ERR_INVALID_HANDLE;
            action(Playback);
            return RESULT.OK;
        }

        public RESULT start() => Do(p => p.Start());
        public RESULT stop(STOP_MODE mode) => Do(p => p.Stop());
        public RESULT release()
        {
            int released = handle;
            return Do(p => Playback.live.Remove(released));
        }
        public RESULT setPaused(bool paused) => Do(p => p.Pause(paused));

        public RESULT getTimelinePosition(out int position)
        {
            Playback playback = Playback;
            position = playback?.Position() ?? 0;
            return playback == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT getDescription(out EventDescription description)
        {
            description = new EventDescription { path = Playback?.path };
            return Do(p => { });
        }
    }

    public struct EventDescription
    {
        internal string path;

        public RESULT getLength(out int length) => Playback.Banks.TryGetValue(path ?? "", out length) ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;

        public RESULT getInstanceList(out EventInstance[] array)
        {
            foreach (Playback p in Playback.live.Values.ToList()) p.Position();
            string path = this.path;
            array = Playback.live.Where(pair => pair.Value.path == path).Select(pair => new EventInstance { handle = pair.Key }).ToArray();
            return RESULT.OK;
        }
    }

    public struct System
    {
        public RESULT getEvent(string path, out EventDescription description)
        {
            description = new EventDescription { path = path };
            return Playback.Banks.ContainsKey(path) ? RESULT.OK : RESULT.ERR_EVENT_NOTFOUND;
        }
    }
}

namespace FMODUnity
{
    public static class RuntimeManager
    {
        public static FMOD.Studio.System StudioSystem => new();

        public static FMOD.Studio.EventInstance CreateInstance(string path) => FMOD.Studio.Playback.Create(path);

        public static void PlayOneShot(string path)
        {
            FMOD.Studio.EventInstance instance = CreateInstance(path);
            FMOD.Studio.Playback.live[instance.handle].oneShot = true;
            instance.start();
        }
    }
}
