using System;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The host's part, in Unity's place: starts the leaderboard server, builds and registers the scenes,
/// loads LevelSelectScene, then plays the commands read from standard input, one a line.
/// </summary>
public static class Program
{
    private const float FrameTime = 1f / 60f;
    private static LeaderboardServer server;

    public static void Main()
    {
        Start();
        string line;
        while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
        {
            Execute(line);
        }
        server.Dispose();
    }

    /// <summary>A fresh run: a new leaderboard server, the scenes registered, LevelSelectScene loaded.</summary>
    public static void Start()
    {
        server?.Dispose();
        server = new LeaderboardServer("YOUR_SECRET_KEY");
        EngineHost.Reset();
        Scenes.ServerUrl = server.Url;
        Scenes.Register();
        SceneManager.LoadScene("LevelSelectScene");
        EngineHost.Frame(0f);
    }

    public static void Execute(string line)
    {
        string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        string command = words.Length > 0 ? words[0] : "";
        string argument = words.Length > 1 ? string.Join(" ", words.Skip(1)) : "";
        switch (command)
        {
            case "wait":
                int frames = (int)Math.Round(float.Parse(argument, CultureInfo.InvariantCulture) / FrameTime);
                for (int i = 0; i < frames && !EngineHost.QuitRequested; i++) EngineHost.Frame(FrameTime);
                break;
            case "tap":
                EngineHost.Click();
                break;
            case "click":
                Button button = EngineHost.Live().Select(g => g.GetComponent<Button>())
                    .FirstOrDefault(b => b != null && (b.name == argument || b.GetComponentInChildren<TMP_Text>()?.text == argument));
                if (button == null) Console.WriteLine($"No active button '{argument}'.");
                else EngineHost.Press(button);
                break;
            case "type":
                TMP_InputField field = Find<TMP_InputField>(words.Length > 1 ? words[1] : "");
                if (field != null) field.text = words.Length > 2 ? words[2] : "";
                break;
            case "drag":
                ScrollRect scroll = Find<ScrollRect>(words.Length > 1 ? words[1] : "");
                if (scroll != null) EngineHost.Drag(scroll, float.Parse(words.Length > 2 ? words[2] : "0", CultureInfo.InvariantCulture));
                break;
            case "show":
                Show();
                break;
            case "":
                break;
            default:
                Console.WriteLine($"Unknown command '{command}'. Commands: wait S, tap, click NAME, type NAME TEXT, drag NAME DY, show.");
                break;
        }
    }

    private static T Find<T>(string name) where T : Component
    {
        T found = EngineHost.Live().Where(g => g.name == name).Select(g => g.GetComponent<T>()).FirstOrDefault(c => c != null);
        if (found == null) Console.WriteLine($"No active {typeof(T).Name} '{name}'.");
        return found;
    }

    private static void Show()
    {
        Console.WriteLine($"scene: {SceneManager.GetActiveScene().name}, time scale: {Time.timeScale.ToString(CultureInfo.InvariantCulture)}");
        Console.WriteLine("prefs: " + string.Join(", ", EngineHost.Prefs.Select(p => $"{p.Key}={p.Value}")));
        foreach (GameObject go in EngineHost.Live().Where(g => g.transform.parent == null)) Show(go, go.name);
    }

    /// <summary>A line for an active object, then its active children in their order.</summary>
    private static void Show(GameObject go, string path)
    {
        string line = path + " " + (go.transform is RectTransform rect ? $"at {rect.anchoredPosition} size {rect.rect.size}" : $"at {go.transform.position}");
        if (go.transform.eulerAngles.z != 0) line += $" rotation {go.transform.eulerAngles.z.ToString("0.#", CultureInfo.InvariantCulture)}";
        foreach (Component c in go.GetComponents<Component>())
        {
            switch (c)
            {
                case TMP_Text text: line += $" text \"{text.text.Replace("\n", "\\n")}\""; break;
                case TMP_InputField input: line += $" input \"{input.text}\""; break;
                case Image image: line += $" alpha {image.color.a.ToString("0.##", CultureInfo.InvariantCulture)}"; break;
                case Button b: line += b.interactable ? " button" : " button (locked)"; break;
                case Slider slider: line += $" value {slider.value.ToString("0.##", CultureInfo.InvariantCulture)}"; break;
                case SpriteRenderer sprite: line += $" sprite {sprite.size}"; break;
                case AudioSource audio when audio.isPlaying: line += $" playing {audio.clip.name} volume {audio.volume.ToString("0.##", CultureInfo.InvariantCulture)}"; break;
                case ParticleSystem particles: line += $" rate {particles.emission.rateOverTime.constant.ToString("0.##", CultureInfo.InvariantCulture)}"; break;
                case GridLayoutGroup grid: line += grid.enabled ? " grid" : " grid (paused)"; break;
            }
        }
        Console.WriteLine(line);
        foreach (Transform child in go.transform)
        {
            if (child.gameObject.activeInHierarchy) Show(child.gameObject, path + "/" + child.name);
        }
    }
}
