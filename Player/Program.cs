using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The Player: runs the game's frames in real time, about 60 a second, and stands in for the window with this
/// console. Each line typed is applied at the next frame; the end of input quits as closing the window does.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Scenes.Play(args.Length > 0 ? args[0] : "InitialMenu");
        SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine($"== {scene.name} ==");

        var lines = new ConcurrentQueue<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) lines.Enqueue(line);
            lines.Enqueue(null);
        }) { IsBackground = true }.Start();

        var clock = Stopwatch.StartNew();
        double last = 0;
        while (Engine.Running)
        {
            while (lines.TryDequeue(out string line))
                if (line == null) Application.Quit();
                else Command(line);
            double now = clock.Elapsed.TotalSeconds;
            Engine.Step((float)(now - last));
            last = now;
            Thread.Sleep(Math.Max(0, 16 - (int)((clock.Elapsed.TotalSeconds - now) * 1000)));
        }
    }

    /// <summary>A key name taps it, +Name holds it, -Name lets it go; click NAME, pick NAME N and look.</summary>
    public static void Command(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        GameObject target = words.Length > 1 ? GameObject.Find(words[1]) : null;
        switch (words[0].ToLowerInvariant())
        {
            case "look":
                Look();
                return;
            case "click" when target?.GetComponent<Button>() is Button button:
                button.onClick.Invoke();
                return;
            case "pick" when target?.GetComponent<TMP_Dropdown>() is TMP_Dropdown dropdown && words.Length == 3 && int.TryParse(words[2], out int value):
                dropdown.value = value;
                return;
        }
        string name = words[0].TrimStart('+', '-');
        KeyCode? key = Enum.GetValues<KeyCode>().Where(k => k.ToString().Equals(name, StringComparison.OrdinalIgnoreCase)).Cast<KeyCode?>().FirstOrDefault();
        if (words.Length > 1 || key == null) Console.WriteLine("? " + line);
        else if (words[0][0] == '+') Engine.Press(key.Value);
        else if (words[0][0] == '-') Engine.Release(key.Value);
        else Engine.Tap(key.Value);
    }

    /// <summary>The screen: one line for each active object that shows something.</summary>
    public static void Look()
    {
        foreach (GameObject g in Engine.Live().Where(g => g.activeInHierarchy))
        {
            var shown = g.GetComponent<SpriteRenderer>() is SpriteRenderer s && s.enabled && s.sprite != null
                ? $"{("sprite " + s.sprite.name).Trim()} {s.sprite.rect.width}x{s.sprite.rect.height} alpha {s.color.a:0.##} order {s.sortingOrder}" : "";
            if (g.GetComponent<TextMeshProUGUI>() is TextMeshProUGUI text)
                shown += $" text \"{text.text.Replace("\n", " ")}\" alpha {text.alpha:0.##}";
            if (g.GetComponent<Image>() is Image image)
                shown += $" image alpha {image.color.a:0.##}";
            if (g.GetComponent<Animator>() is Animator animator && animator.triggers.Count > 0)
                shown += " triggers " + string.Join(",", animator.triggers);
            if (shown != "")
                Console.WriteLine($"{g.name} x {g.transform.position.x:0.##} y {g.transform.position.y:0.##} z {g.transform.rotation.eulerAngles.z:0.#}°: {shown.Trim()}");
        }
    }
}
