/*
 * Tests the camera feed through the Player's scenes. With a GStreamer test pipeline in CAMERA,
 * once local ports 12345 and 12346 accept connections, camera images must show on song select and
 * in play. With the test's own listeners on those ports, the scene's receivers must read
 * length-prefixed images and drop the connection when the scene changes. Launchers missing their
 * script or Python must start nothing.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class CameraTests
{
    /// <summary>
    /// Probes a port with one loopback connect, which the using closes at once; a refused
    /// connection gives false.
    /// </summary>
    static bool Accepts(int port)
    {
        try { using var client = new TcpClient("127.0.0.1", port); return true; }
        catch (SocketException) { return false; }
    }

    /// <summary>
    /// Runs step until done holds or 20 seconds pass, then asserts done once more, so a hang fails
    /// the test instead of blocking it.
    /// </summary>
    static void Until(Func<bool> done, Action step)
    {
        var clock = Stopwatch.StartNew();
        while (!done() && clock.Elapsed.TotalSeconds < 20) step();
        Assert.True(done());
    }

    /// <summary>
    /// Null while the named object's renderer has no sprite; otherwise the sprite's rect as width x
    /// height, such as "320x240".
    /// </summary>
    static string Shown(string name) => GameObject.Find(name).GetComponent<SpriteRenderer>().sprite is Sprite s ? $"{s.rect.width}x{s.rect.height}" : null;

    [Fact]
    public void CameraFeedShowsOnSongSelectAndGamePlay()
    {
        // Cleared in the finally so the pipeline doesn't carry into later tests.
        Environment.SetEnvironmentVariable("CAMERA", "videotestsrc is-live=true ! videoconvert ! appsink");
        try
        {
            using (var game = new Game("InitialMenu"))
            {
                // The sleeps between frames give whatever opens the ports real time to start.
                Until(() => Accepts(12345) && Accepts(12346), () => { game.Frames(1); Thread.Sleep(100); });
                game.Tap(KeyCode.Space);
                Until(() => Shown("Thumbnail") != null && Shown("camImage") != null, () => game.Frames(1));
                Assert.Equal(("320x240", "320x240"), (Shown("Thumbnail"), Shown("camImage")));
                game.Tap(KeyCode.Return);
                // Return enters play, whose RawImage must show a frame of the same size.
                Assert.Equal("320x240", Shown("RawImage"));
            }
            // Runs after Dispose: both ports must stop accepting once the game has quit.
            Until(() => !Accepts(12345) && !Accepts(12346), () => Thread.Sleep(100));
        }
        finally { Environment.SetEnvironmentVariable("CAMERA", null); }
    }

    [Fact]
    public async Task ReceiversWaitForFramesTakeALengthSplitAcrossReadsAndCloseWithTheirScene()
    {
        // The test is the listening side here, so the game's receivers connect to these.
        var servers = new[] { new TcpListener(IPAddress.Loopback, 12345), new TcpListener(IPAddress.Loopback, 12346) };
        foreach (var server in servers) server.Start();
        // Empty until accepted, so the finally has nothing to dispose if Game fails to start.
        TcpClient[] clients = [];
        try
        {
            // The stand-in scripts send nothing yet: the frames go on.
            using var game = await Task.Run(() => new Game("SongSelect")).WaitAsync(TimeSpan.FromSeconds(5));
            // One accept per port, blocking until that receiver connects.
            clients = servers.Select(server => server.AcceptTcpClient()).ToArray();
            var streams = clients.Select(client => client.GetStream()).ToArray();

            byte[] frame = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAMAAAACCAIAAAASFvFNAAAAD0lEQVQIHWNkgAFGBhgAAAAyAAOhUcu5AAAAAElFTkSuQmCC");
            // Each message is a 4-byte length in the machine's byte order, followed by the frame
            // bytes.
            byte[] message = BitConverter.GetBytes(frame.Length).Concat(frame).ToArray();
            var sending = Task.Run(() =>
            {
                foreach (var stream in streams)
                {
                    // The first write carries only half of the length prefix, and the 300 ms pause
                    // lets it arrive on its own, so the receiver has to finish the prefix across
                    // reads.
                    stream.Write(message, 0, 2);
                    Thread.Sleep(300);
                    stream.Write(message, 2, message.Length - 2);
                    // Shutting the send side ends each stream after its one message.
                    stream.Socket.Shutdown(SocketShutdown.Send);
                }
            });
            Until(() => sending.IsCompleted, () => { game.Frames(1); Thread.Sleep(20); });
            // Two more frames give the last frame time to show before the sizes are read.
            game.Frames(2);
            Assert.Equal(("3x2", "3x2"), (Shown("Thumbnail"), Shown("camImage")));

            game.Tap(KeyCode.Return);
            // With the timeout, Read throws after 5 seconds instead of hanging if the connection
            // stays open; a return of 0 means the game side closed it.
            streams[1].ReadTimeout = 5000;
            Assert.Equal(0, streams[1].Read(new byte[1]));
        }
        finally
        {
            foreach (var server in servers) server.Stop();
            foreach (var client in clients) client.Dispose();
        }
    }

    [Fact]
    public void LaunchersWithoutTheirScriptOrPythonStartNothing()
    {
        // The scene holds one launcher pointed at a script that doesn't exist; its private static
        // pythonProcess, read by reflection, must stay null.
        Engine.RegisterScene("MissingScript", () => new GameObject("PythonLauncher").AddComponent<PythonLauncher>().scriptFileName = "missing.py");
        using (new Game("MissingScript"))
            Assert.Null(typeof(PythonLauncher).GetField("pythonProcess", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null));

        string home = Environment.GetEnvironmentVariable("HOME");
        // With HOME moved to a temp folder, InitialMenu's launchers are expected to fail to start
        // Python.
        Environment.SetEnvironmentVariable("HOME", Path.Combine(Path.GetTempPath(), "no-python"));
        try
        {
            var game = new Game("InitialMenu");
            // The game is disposed before the log is read, so output from quitting is included.
            game.Dispose();
            // Splitting on the message and subtracting one counts its occurrences: two in the log
            // give three parts, so exactly two launches must fail.
            Assert.Equal(2, game.Log.Split("❌ Python 실행 실패").Length - 1);
            Assert.DoesNotContain("InvalidOperationException", game.Log);
        }
        finally { Environment.SetEnvironmentVariable("HOME", home); }
    }
}
