// The console start: it does the engine's part for the scripts in src/. It lays out the scenes, runs frames
// of a fixed 1/60 s, feeds keyboard, mouse and clock from the commands on standard input, one a line, and
// prints what the screen shows after each.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// Runs the engine stubs from the console. Boot resets the engine, registers the scenes, loads
/// scene 0, runs one frame and prints the screen. Main then passes each input line to Run until
/// input ends or a frame sets Engine.quit. Run turns a command into input state, such as GUI.click,
/// held keys or the mouse, and steps frames at 60 per second. Screen then prints the result.
/// </summary>
public static class Launcher
{
    static void Main()
    {
        Console.Write(Boot());
        string line;
        // ReadLine returns null at end of input, which ends the loop just as a quit does.
        while (!Engine.quit && (line = Console.ReadLine()) != null)
            Console.Write(Run(line));
    }

    // Loads scene 0 and shows its first frame.
    public static string Boot()
    {
        Engine.Reset();
        Scenes.Register();
        Engine.Load(0);
        Frames(1);
        return Screen();
    }

    public static string Run(string line)
    {
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0)
            return "";
        StringBuilder o = new StringBuilder("> " + line.Trim() + "\n");
        switch (w[0])
        {
        case "click":
            string text = string.Join(" ", w.Skip(1));
            // The words are rejoined with single spaces, so extra spaces in the command still
            // match. FindLast picks the latest button drawn with that exact text.
            GUI.Record b = GUI.drawn.FindLast(d => d.kind == "Button" && d.text == text);
            if (b == null)
            {
                o.Append("no button \"" + text + "\"\n");
                break;
            }
            // Clicks the rect's centre, so GUI.Button's Contains check returns true for it. A rect
            // at (100, 50) sized 200×40 is clicked at (200, 70).
            GUI.click = new Vector2(b.rect.x + b.rect.width / 2, b.rect.y + b.rect.height / 2);
            Frames(1);
            break;
        case "hold":
            // A name that is not a KeyCode member gets "Arrow" appended, so "Up" can mean UpArrow.
            KeyCode key = (KeyCode) Enum.Parse(typeof(KeyCode), Enum.IsDefined(typeof(KeyCode), w[1]) ? w[1] : w[1] + "Arrow");
            Input.keysHeld.Add(key);
            Frames(Count(w[2]));
            Input.keysHeld.Remove(key);
            break;
        case "aim":
            // Aims at the world point (X, 1, Z) as the camera sees it.
            Input.mousePosition = Camera.main.WorldToScreenPoint(new Vector3(Number(w[1]), 1, Number(w[2])));
            Input.mouseHeld = true;
            // The mouse is held for at least one frame, then released for one more frame so the
            // release is seen.
            Frames(Math.Max(1, Count(w[3])));
            Input.mouseHeld = false;
            Frames(1);
            break;
        case "wait":
            Frames(Count(w[1]));
            break;
        case "gizmos":
            Engine.selected = w.Length > 1 ? Engine.objects.FirstOrDefault(g => g.name == w[1]) : null;
            Frames(1);
            foreach (string g in Gizmos.drawn)
                o.Append("gizmo " + g + "\n");
            break;
        default:
            o.Append("commands: click TEXT, hold KEY SECONDS, aim X Z SECONDS, wait SECONDS, gizmos [NAME]\n");
            return o.ToString();
        }
        return o + Screen();
    }

    /// <summary>
    /// The invariant culture makes "1.5" parse the same in any locale.
    /// </summary>
    static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    /// <summary>
    /// Seconds become frames at 60 per second, so "0.5" gives 30 frames.
    /// </summary>
    static int Count(string seconds) { return (int) Math.Round(Number(seconds) * 60); }

    static void Frames(int n)
    {
        // Stops early once a frame sets quit.
        for (int i = 0; i < n && !Engine.quit; i++)
            Engine.Frame();
    }

    // The loaded scene, the GUI's labels, buttons and boxes, the active objects and the sounds played
    // since the last print.
    public static string Screen()
    {
        StringBuilder o = new StringBuilder();
        o.AppendFormat(CultureInfo.InvariantCulture, "scene {0} ({1}) at {2:F2} s\n", Engine.SceneName(Application.loadedLevel), Application.loadedLevel, Time.time);
        foreach (GUI.Record d in GUI.drawn)
        {
            if (d.kind == "Box")
                o.AppendFormat(CultureInfo.InvariantCulture, "  box alpha {0:F2}\n", d.color.a);
            else if (d.kind != "Texture")
                o.Append("  " + d.kind.ToLower() + " \"" + string.Join(" ", d.text.Split((char[]) null, StringSplitOptions.RemoveEmptyEntries)) + "\"\n");
        }
        foreach (GameObject g in Engine.objects.Where(g => g.active))
            o.Append("  " + g.name + " " + g.transform.position + "\n");
        foreach (string s in AudioSource.played)
            o.Append("  sound " + s + "\n");
        // Clearing the list makes each sound print only once.
        AudioSource.played.Clear();
        if (Engine.quit)
            o.Append("quit\n");
        return o.ToString();
    }
}
