using System;
using System.Diagnostics;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

public class CameraTests
{
    static bool Accepts(int port)
    {
        try { using var client = new TcpClient("127.0.0.1", port); return true; }
        catch (SocketException) { return false; }
    }

    static void Until(Func<bool> done, Action step)
    {
        var clock = Stopwatch.StartNew();
        while (!done() && clock.Elapsed.TotalSeconds < 20) step();
        Assert.True(done());
    }

    static string Shown(string name) => GameObject.Find(name).GetComponent<SpriteRenderer>().sprite is Sprite s ? $"{s.rect.width}x{s.rect.height}" : null;

    [Fact]
    public void CameraFeedShowsOnSongSelectAndGamePlay()
    {
        Environment.SetEnvironmentVariable("CAMERA", "videotestsrc is-live=true ! videoconvert ! appsink");
        try
        {
            using (var game = new Game("InitialMenu"))
            {
                Until(() => Accepts(12345) && Accepts(12346), () => { game.Frames(1); Thread.Sleep(100); });
                game.Tap(KeyCode.Space);
                Until(() => Shown("Thumbnail") != null && Shown("camImage") != null, () => game.Frames(1));
                Assert.Equal(("320x240", "320x240"), (Shown("Thumbnail"), Shown("camImage")));
                game.Tap(KeyCode.Return);
                Assert.Equal("320x240", Shown("RawImage"));
            }
            Until(() => !Accepts(12345) && !Accepts(12346), () => Thread.Sleep(100));
        }
        finally { Environment.SetEnvironmentVariable("CAMERA", null); }
    }

    [Fact]
    public void LauncherWithoutItsScriptStartsNothing()
    {
        Engine.RegisterScene("MissingScript", () => new GameObject("PythonLauncher").AddComponent<PythonLauncher>().scriptFileName = "missing.py");
        using var game = new Game("MissingScript");
        Assert.Null(typeof(PythonLauncher).GetField("pythonProcess", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null));
    }
}
