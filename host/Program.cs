/*
 * Points Application.dataPath at the Game_Data folder, attaches a pad when --pad is given, and
 * registers and loads FinalScene. It then reads standard input one command per line. The loop ends
 * on quit, at the end of input, or once Engine.QuitRequested is set; a line that fails to parse
 * falls through to the unknown-command message.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using InControl;
using JulienFoucher;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The start: does the engine's part. Loads FinalScene and runs it, one command a line from standard input.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Application.dataPath = DataPath();
        InputDevice pad = null;
        // The pad is in InputManager before the scene is loaded, and FinalScene.Build checks for
        // devices to set the player's rumble.
        if (args.Contains("--pad")) InputManager.AttachDevice(pad = new InputDevice("Pad"));
        SceneManager.AddScene(FinalScene.Name, FinalScene.Build);
        Engine.Load(FinalScene.Name);

        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            string argument = words.Length > 1 ? words[1] : "";
            switch (words[0].ToLower())
            {
                case "press": WithKey(argument, Input.Press); break;
                case "release": WithKey(argument, Input.Release); break;
                // A tap holds the key for exactly one Engine.Step.
                case "tap": WithKey(argument, key => { Input.Press(key); Engine.Step(); Input.Release(key); }); break;
                // Numbers are parsed with the invariant culture, so 0.5 reads the same on any
                // locale; a bad number falls to the unknown-command branch.
                case "wait" when float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds): Engine.Run(seconds); break;
                // Without a pad, with an unknown control name, or with a missing or bad value,
                // this case fails and the line is reported as unknown. A value set here is read
                // from the next frame on.
                case "pad" when pad != null && pad.GetControl(argument) != null && words.Length > 2
                    && float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out var value):
                    pad.GetControl(argument).Set(value); break;
                case "show": foreach (var go in Engine.Live().Where(g => g.name.Contains(argument))) Console.WriteLine(Describe(go)); break;
                case "quit": return;
                default: Console.WriteLine($"unknown command: {line}"); break;
            }
        }
    }

    /// <summary>The data folder: host/Game_Data, found above the running program.</summary>
    static string DataPath()
    {
        // Walks up from the program's folder to the first folder holding Game_Data; if none does,
        // it falls back to host/Game_Data under the working folder.
        for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            if (Directory.Exists(Path.Combine(dir.FullName, "Game_Data"))) return Path.Combine(dir.FullName, "Game_Data");
        return Path.Combine(Directory.GetCurrentDirectory(), "host", "Game_Data");
    }

    static void WithKey(string name, Action<KeyCode> act)
    {
        // Numeric names are refused because Enum.TryParse accepts any integer string, whether or
        // not it names a member.
        if (Enum.TryParse<KeyCode>(name, true, out var key) && !int.TryParse(name, out _)) act(key);
        else Console.WriteLine($"unknown key: {name}");
    }

    /// <summary>One line: what a player would see of the object.</summary>
    public static string Describe(GameObject go)
    {
        var s = new StringBuilder($"{go.name} at ({go.transform.position.x:0.00}, {go.transform.position.y:0.00})");
        if (go.transform.localScale != Vector3.one) s.Append($" scale={go.transform.localScale}");
        // GetComponentsInChildren also returns the children's components; the filter keeps only
        // this object's own.
        foreach (var c in go.GetComponentsInChildren<Component>().Where(c => c.gameObject == go))
        {
            switch (c)
            {
                case SpriteRenderer r:
                    s.Append($" sprite={r.sprite?.name ?? "none"} color={r.color}{(r.flipX ? " flipped" : "")}"); break;
                case TMP_Text t: s.Append($" text=\"{t.text.Replace("\n", "\\n")}\""); break;
                case Slider sl: s.Append($" slider={sl.value:0.##}"); break;
                case Toggle tg: s.Append($" toggle={(tg.isOn ? "on" : "off")}"); break;
                case Image i: s.Append(i.enabled ? $" image={i.color}" : " image=hidden"); break;
                case CanvasGroup g: s.Append($" alpha={g.alpha:0.##}"); break;
                case Animator a when a.lastTrigger != null: s.Append($" trigger={a.lastTrigger}"); break;
                case ParticleSystem p when p.isPlaying: s.Append(" particles=playing"); break;
                case SpriteTrail trail when trail.TrailEnabled: s.Append(" trail=on"); break;
                // Enabled solid colliders print nothing. A disabled collider prints off even if it
                // is a trigger, as the kill plane does.
                case Collider2D col when !col.enabled || col.isTrigger: s.Append(col.enabled ? " collider=trigger" : " collider=off"); break;
                case Rigidbody2D b: s.Append($" velocity={b.velocity}"); break;
            }
        }
        return s.ToString();
    }
}
