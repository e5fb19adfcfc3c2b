/*
 * Drives each job of the game with scripted keys, clicks and frame steps, then checks objects,
 * FMOD instances, time scale and log lines. Game.Chart supplies the notes, and the judging test
 * picks them by time so that each judged note lies well clear of the one before.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>One test for each job of the game, through the Player's scenes.</summary>
public class JobTests
{
    static KeyCode Key(int lane) => new[] { KeyCode.D, KeyCode.F, KeyCode.J, KeyCode.K }[lane];

    [Fact]
    public void TitlePromptFadesInAndOutAndAnyKeyGoesToSongSelect()
    {
        using var game = new Game("InitialMenu");
        var prompt = GameObject.Find("Prompt").GetComponent<TextMeshProUGUI>();
        float start = prompt.alpha;
        // Alpha must rise from about 0.5 to 1.3 seconds, then be below 1 at about 1.6 seconds as
        // the prompt fades out again.
        game.Frames(5, 0.1f);
        float risen = prompt.alpha;
        game.Frames(8, 0.1f);
        Assert.True(start < risen && risen < prompt.alpha, $"{start} {risen} {prompt.alpha}");
        game.Frames(3, 0.1f);
        Assert.True(prompt.alpha < 1);

        game.Tap(KeyCode.Space);
        Assert.Equal("SongSelect", game.Scene);
    }

    [Fact]
    public void SongWheelTurnsAndReturnPlaysTheSongInSlotThree()
    {
        using var game = new Game("SongSelect");
        var select = Object.FindObjectOfType<SelectSong>();
        Transform circle = Game.Get<GameObject>(select, "Circle").transform;
        // songOrderID maps a slot to a child of the wheel, and the cover is that point's last
        // child.
        string Cover(int slot)
        {
            Transform point = circle.GetChild(Game.Get<int[]>(select, "songOrderID")[slot]);
            return point.GetChild(point.childCount - 1).gameObject.GetComponent<SpriteRenderer>().sprite.name;
        }
        Assert.Equal(1, Game.Playing("event:/Songs/Track3"));

        game.Tap(KeyCode.D);
        game.Tap(KeyCode.A);
        game.Tap(KeyCode.Return);
        // 25 frames of 50 ms give the wheel 1.25 seconds to settle before its angle is read.
        game.Frames(25, 0.05f);
        // Later A taps each turn the wheel back 30 degrees and move the preview one track up, so
        // 30 degrees and Track2 here match the D alone.
        Assert.Equal(30, circle.rotation.eulerAngles.z, 3);
        Assert.Equal(("Track9", "Track5"), (Cover(0), Cover(6)));
        Assert.Equal((0, 1), (Game.Playing("event:/Songs/Track3"), Game.Playing("event:/Songs/Track2")));

        game.Tap(KeyCode.A);
        game.Frames(25, 0.05f);
        game.Tap(KeyCode.A);
        game.Frames(25, 0.05f);
        // Two A taps from 30 degrees go 30 to 0 to 330, with the preview moving Track2, Track3,
        // Track4.
        Assert.Equal(330, circle.rotation.eulerAngles.z, 3);
        Assert.Equal(1, Game.Playing("event:/Songs/Track4"));

        // While the menu is open, D and Return don't leave the scene; once it is closed, Return
        // starts play with index 4, the song on the wheel.
        game.Tap(KeyCode.Escape);
        game.Tap(KeyCode.D);
        game.Tap(KeyCode.Return);
        Assert.Equal("SongSelect", game.Scene);
        game.Tap(KeyCode.Escape);
        game.Tap(KeyCode.Return);
        Assert.Equal(("GamePlay", 4), (game.Scene, SelectedSongData.SelectedSongIndex));
        game.Frames(1);
        Assert.Equal(1, Game.Playing("event:/Songs/Track4"));
    }

    [Fact]
    public void SongSelectMenuPausesTheWheelAndItsButtonsLeaveOrQuit()
    {
        using var game = new Game("SongSelect");
        game.Tap(KeyCode.Escape);
        Assert.NotNull(GameObject.Find("MainMenu"));
        Assert.NotNull(GameObject.Find("QuitGame"));
        // Opening the menu freezes time and pauses the preview; closing it undoes both.
        Assert.Equal(0, Time.timeScale);
        Assert.Contains("🔊 event:/Songs/Track3 ⏸ pause", game.Log);

        game.Tap(KeyCode.Escape);
        Assert.Null(GameObject.Find("MainMenu"));
        Assert.Equal(1, Time.timeScale);
        Assert.Contains("🔊 event:/Songs/Track3 ⏯ resume", game.Log);

        game.Tap(KeyCode.Escape);
        game.Type("click MainMenu");
        // Leaving through MainMenu must restore the time scale; a key then returns to song select
        // for the quit check.
        Assert.Equal(("InitialMenu", 1f), (game.Scene, Time.timeScale));
        game.Tap(KeyCode.Return);
        game.Tap(KeyCode.Escape);
        game.Type("click QuitGame");
        Assert.False(Engine.Running);
    }

    [Fact]
    public void PlayPlaysTheChosenSongWithAChartThatFitsItAndMovesNotesToTheLine()
    {
        using var game = new Game("GamePlay", song: 5);
        Assert.Equal(1, Game.Playing("event:/Songs/Track5"));
        var chart = Game.Chart();
        Assert.NotEmpty(chart);
        // Being equal to its sorted copy means the chart is in hit order.
        Assert.Equal(chart.OrderBy(n => n.hit), chart);
        Assert.True(chart.Last().hit < AudioManager.Instance.GetMusicLength() - 2000);
        // Within a lane, the next note may not start before a long note's end or within 200 ms of
        // a short note's hit; after a short note at 1000, the next one starts at 1200 or later.
        foreach (var lane in chart.GroupBy(n => n.lane))
            foreach (var (before, after) in lane.Zip(lane.Skip(1)))
                Assert.True(after.hit >= (before.end > 0 ? before.end : before.hit + 200), $"{before} {after}");

        // A note past 3000 ms, so that its spawn time 2000 ms earlier lies after the start.
        float hit = chart.First(n => n.hit > 3000).hit;
        game.MusicTo(hit - 2001);
        Assert.Null(Game.Note(hit));
        game.MusicTo(hit - 2000);
        // Notes spawn exactly 2000 ms before their hit at y 6 and reach the line at y -4, covering
        // 10 units in 2 seconds.
        Assert.Equal(6, Game.Note(hit).transform.position.y, 3);
        game.MusicTo(hit);
        Assert.Equal(-4, Game.Note(hit).transform.position.y, 3);
    }

    [Fact]
    public void KeysJudgeTheNoteInTheirLaneByTimingAndLightTheLane()
    {
        using var game = new Game("GamePlay", song: 9);
        var chart = Game.Chart();
        int Count(string text) => game.Log.Split(text).Length - 1;
        // Each lane's Coolbomb sits at x = lane - 2, from -2 for lane 0 to 1 for lane 3; Single
        // requires exactly one.
        GameObject Coolbomb(int lane) => Engine.Live().Single(g => g.name == "Coolbomb(Clone)" && g.transform.position.x == lane - 2);

        // Perfect, after a press in another lane and a press that the lane's earlier note, 200 ms or more off, passes on.
        var perfect = chart.First(n => n.end == 0 && n.hit > 4000 && chart.Any(m => m.lane == n.lane && m.hit < n.hit && n.hit - m.hit < 5000));
        // A lane with no note within 150 ms of the perfect one, so a press there judges nothing.
        int otherLane = Enumerable.Range(0, 4).First(l => l != perfect.lane && !chart.Any(m => m.lane == l && System.Math.Abs(m.hit - perfect.hit) < 150));
        var earlier = chart.Last(n => n.lane == perfect.lane && n.hit < perfect.hit);
        game.MusicTo(perfect.hit);
        game.Tap(Key(otherLane));
        Assert.Equal(0, Count("Perfect!") + Count("Good!") + Count("Miss!"));
        game.Tap(Key(perfect.lane));
        Assert.Equal(1, Count("🎯 Perfect!"));
        Assert.Null(Game.Note(perfect.hit));
        Assert.NotNull(Game.Note(earlier.hit));
        Assert.Contains("playlarge", Coolbomb(perfect.lane).GetComponent<Animator>().triggers);

        // Judged notes are chosen at least 500 ms apart, keeping each press clear of the note
        // before.
        var good = chart.First(n => n.end == 0 && n.hit > perfect.hit + 500);
        // A press 75 ms late rates Good and removes the note; a press 120 ms late, below, rates
        // Miss and leaves it.
        game.MusicTo(good.hit + 75);
        game.Tap(Key(good.lane));
        Assert.Equal(1, Count("🟡 Good!"));
        Assert.Null(Game.Note(good.hit));
        Assert.Contains("playsmall", Coolbomb(good.lane).GetComponent<Animator>().triggers);

        var miss = chart.First(n => n.end == 0 && n.hit > good.hit + 500);
        game.MusicTo(miss.hit + 120);
        game.Tap(Key(miss.lane));
        Assert.Equal(1, Count("🔴 Miss!"));
        Assert.NotNull(Game.Note(miss.hit));

        // A long note let go well before its end is no success: it stays, as a missed note does.
        var early = chart.First(n => n.end > 0 && n.hit > miss.hit + 500);
        game.MusicTo(early.hit);
        // Unlike Tap, Press and Release keep the key down across the MusicTo steps in between.
        Engine.Press(Key(early.lane));
        game.MusicTo(early.hit + 200);
        Engine.Release(Key(early.lane));
        game.MusicTo(early.end);
        Assert.NotNull(Game.Note(early.hit));
        Assert.Equal(0, Count("롱노트 종료 성공!"));

        var hold = chart.First(n => n.end > 0 && n.hit > early.end + 500);
        game.MusicTo(hold.hit);
        Engine.Press(Key(hold.lane));
        game.Frames(1, 0);
        // While the key is held, a lane glow sits at the lane's x, lane - 2.
        Assert.Equal(hold.lane - 2, GameObject.Find("TrackGlow(Clone)").transform.position.x);
        game.MusicTo(hold.end);
        // Reaching the end isn't enough: the long note stays until the key is let go.
        Assert.NotNull(Game.Note(hold.hit));
        Engine.Release(Key(hold.lane));
        game.Frames(1, 0);
        Assert.Null(Game.Note(hold.hit));
        Assert.Contains("롱노트 종료 성공!", game.Log);
        Assert.Null(GameObject.Find("TrackGlow(Clone)"));
    }

    [Fact]
    public void PauseMenuFreezesTheSongAndResumesThreeSecondsAfterClosing()
    {
        using var game = new Game("GamePlay");
        game.Frames(10, 0.1f);
        game.Tap(KeyCode.Escape);
        Assert.NotNull(GameObject.Find("Restart"));
        Assert.NotNull(GameObject.Find("MusicSelect"));
        Assert.Equal(0, Time.timeScale);
        float paused = Game.Music;
        game.Frames(10, 0.1f);
        Assert.Equal(paused, Game.Music);

        game.Tap(KeyCode.Escape);
        Assert.Null(GameObject.Find("Restart"));
        // After the menu closes, a countdown keeps time frozen: still 0 at 2.9 seconds and running
        // again by 3.1.
        game.Frames(29, 0.1f);
        Assert.Equal((0f, paused), (Time.timeScale, Game.Music));
        game.Frames(2, 0.1f);
        Assert.Equal(1, Time.timeScale);
        Assert.True(Game.Music > paused);

        AudioManager before = AudioManager.Instance;
        game.Tap(KeyCode.Escape);
        game.Type("click Restart");
        Assert.Equal(("GamePlay", 1f), (game.Scene, Time.timeScale));
        // Restart reloads play with a new AudioManager and a time scale of 1.
        Assert.NotSame(before, AudioManager.Instance);
        game.Tap(KeyCode.Escape);
        game.Type("click MusicSelect");
        Assert.Equal("SongSelect", game.Scene);
    }

    [Fact]
    public void SongsEndGoesBackToSongSelect()
    {
        using var game = new Game("GamePlay", song: 0);
        int length = AudioManager.Instance.GetMusicLength();
        float last = 0;
        // Steps 100 ms at a time until the scene leaves play, with the length as a guard; last
        // holds the music time read before the final step.
        while (game.Scene == "GamePlay" && last < length)
        {
            last = Game.Music;
            game.Frames(1, 0.1f);
        }
        // That last reading must fall 200 to 300 ms short of the length, and the end must stop the
        // song.
        Assert.InRange(last, length - 300, length - 200);
        Assert.Contains("🔊 event:/Songs/Track0 ⏹ stop", game.Log);
    }

    [Fact]
    public void PlaySfxPlaysItsEvent()
    {
        using var game = new Game("GamePlay");
        AudioManager.Instance.PlaySFX(SFX.Metronome);
        Assert.Equal(1, Game.Playing("event:/Metronome"));
    }

    [Fact]
    public void DropdownSampleShowsAnErrorUntilThePlaceholderDropdownIsPicked()
    {
        using var game = new Game("DropdownSample");
        var text = GameObject.Find("Text").GetComponent<TextMeshProUGUI>();
        game.Type("click Button");
        // With no pick yet, the placeholder dropdown's value still counts as no selection.
        Assert.Equal("Error: Please make a selection", text.text);
        game.Type("pick DropdownWithoutPlaceholder 1");
        game.Type("pick DropdownWithPlaceholder 2");
        game.Type("click Button");
        Assert.Equal("Selected values:\n1 - 2", text.text);
    }
}
