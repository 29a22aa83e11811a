// The host's input and output: turns typed lines into clicks and mouse drags on the engine
// stand-in, runs frames, and prints what a person would see.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Host
{
    /// <summary>
    /// A drag is spread over this many frames, each moving the pointer by a fifth of the distance.
    /// With "left" on a 1080-wide screen that is -72 px a frame, ending at x 180 from a start of
    /// 540.
    /// </summary>
    const int SwipeFrames = 5;
    /// <summary>
    /// The "path: text" lines printed last time. PrintChanges prints only lines missing from this
    /// set, so unchanged texts are not repeated.
    /// </summary>
    HashSet<string> shown = new HashSet<string>();
    /// <summary>
    /// The scene name printed last. It starts null, so the first PrintChanges always prints the
    /// scene.
    /// </summary>
    string shownScene;

    /// <summary>Registers the scenes, builds the first one and runs its first frame.</summary>
    public Host(string firstScene = Scenes.Main)
    {
        Scenes.Register();
        Engine.LoadScene(firstScene);
        Engine.Frame();
        PrintChanges();
    }

    /// <summary>
    /// With the fixed 1080x1920 screen this is (540, 960).
    /// </summary>
    static Vector3 Centre => new Vector3(Screen.width / 2f, Screen.height / 2f, 0);

    /// <summary>Runs one typed command; false once the host should end.</summary>
    public bool Execute(string line)
    {
        // Splitting into at most two parts keeps paths with spaces whole, so "click Start Game
        // Button" gives the argument "Start Game Button".
        var parts = line.Trim().Split(' ', 2);
        var argument = parts.Length > 1 ? parts[1].Trim() : "";
        switch (parts[0])
        {
            case "": return true;
            case "quit": return false;
            case "click":
                // The argument is a path under the canvas. A missing canvas, child or Button all
                // end as null and print the message instead of clicking.
                var target = GameObject.Find("Canvas")?.transform.Find(argument)?.GetComponent<Button>();
                if (target == null) { Engine.Out.WriteLine("no button at " + argument); return true; }
                target.onClick.Invoke();
                // One frame lets scene requests, deferred destroys and timers set off by the
                // listeners take effect before the changes are printed.
                Engine.Frame();
                break;
            case "left": Drag(-1f / 3); Release(); break;
            case "right": Drag(1f / 3); Release(); break;
            // Unlike left and right, drag leaves the button pressed until a later "release". The
            // fraction is parsed with a dot for decimals whatever the machine's culture.
            case "drag": Drag(float.Parse(argument, CultureInfo.InvariantCulture)); break;
            case "release": Release(); break;
            case "wait": Engine.Run(float.Parse(argument, CultureInfo.InvariantCulture)); break;
            // Returns before PrintChanges, so the shown set is left as it was and the next command
            // still reports changes against the earlier print.
            case "screen": PrintScreen(); return true;
            default: Engine.Out.WriteLine("commands: click <path>, left, right, drag <fraction>, release, wait <seconds>, screen, quit"); return true;
        }
        PrintChanges();
        // The Quit path sets QuitRequested, which ends the host loop after the changes are
        // printed.
        return !Engine.QuitRequested;
    }

    /// <summary>Presses on the card's picture and moves the pointer that fraction of the screen width over a few frames.</summary>
    static void Drag(float fraction)
    {
        // The press lands at the centre in a frame of its own. The engine clears the down flag at
        // the end of each frame, so the scripts see the button go down exactly once.
        Engine.SetMouse(Centre);
        Engine.Press();
        Engine.Frame();
        for (int i = 1; i <= SwipeFrames; i++)
        {
            // Each step is measured from the centre, not from the last step: step i of 5 places
            // the pointer at i/5 of the full offset.
            Engine.SetMouse(new Vector3(Centre.x + fraction * UnityEngine.Screen.width * i / SwipeFrames, Centre.y, 0));
            Engine.Frame();
        }
    }

    static void Release()
    {
        // The up flag lasts for this one frame only.
        Engine.Release();
        Engine.Frame();
    }

    /// <summary>Every active, non-empty Text under the canvas, as "path: text".</summary>
    static List<string> Texts()
    {
        var texts = new List<string>();
        var canvas = GameObject.Find("Canvas");
        if (canvas != null) Walk(canvas.transform, "", (t, path) =>
        {
            var text = t.GetComponent<Text>();
            // Newlines are escaped so each text stays on one output line and can be compared as
            // one set entry.
            if (text != null && !string.IsNullOrEmpty(text.text)) texts.Add(path + ": " + text.text.Replace("\n", "\\n"));
        });
        return texts;
    }

    static void Walk(Transform t, string path, Action<Transform, string> visit)
    {
        for (int i = 0; i < t.childCount; i++)
        {
            var child = t.GetChild(i);
            // An inactive child is skipped with its whole subtree. Only its own active flag is
            // checked, which is enough because its parents were already passed.
            if (!child.gameObject.activeSelf) continue;
            // Paths join names with "/", for example "ScoreBar/Score", matching the paths the
            // click command takes.
            var childPath = path + child.gameObject.name;
            visit(child, childPath);
            Walk(child, childPath + "/", visit);
        }
    }

    void PrintChanges()
    {
        // The assignment inside the call records the new scene, so it prints once per change.
        if (Engine.ActiveScene != shownScene) Engine.Out.WriteLine("scene: " + (shownScene = Engine.ActiveScene));
        var texts = Texts();
        foreach (var text in texts.Where(t => !shown.Contains(t))) Engine.Out.WriteLine("  " + text);
        // The set is replaced rather than extended, so a text that disappears and later returns is
        // printed again.
        shown = new HashSet<string>(texts);
    }

    void PrintScreen()
    {
        var output = Engine.Out;
        output.WriteLine("scene: " + Engine.ActiveScene);
        var canvas = GameObject.Find("Canvas");
        if (canvas == null) return;
        foreach (var text in Texts()) output.WriteLine("text " + text);
        // The four faction bars come first, then the two score bars, each reported with its fill
        // to two decimals, its percent text and its fill colour.
        foreach (var bar in Scenes.Factions.Select(f => "ResourceBar/" + f).Concat(new[] { "ScoreBar/Population", "ScoreBar/Political" }))
        {
            var fill = canvas.transform.Find(bar + "/Icon/Fill").GetComponent<Image>();
            output.WriteLine("bar " + bar + ": fill " + fill.fillAmount.ToString("0.00", CultureInfo.InvariantCulture)
                + " " + canvas.transform.Find(bar + "/Percent").GetComponent<Text>().text + " " + fill.color);
        }
        output.WriteLine("flags: " + string.Join(", ", canvas.GetComponent<Animator>().FlagsOn));
        foreach (var faction in Scenes.Factions)
            foreach (var marker in new[] { "TipLeft", "TipRight", "Trend" })
            {
                var dot = canvas.transform.Find("ResourceBar/" + faction + "/" + marker);
                // The scene builds every marker at y 181. A marker below 135 is reported as
                // raised, with the name of the sprite it shows.
                if (((RectTransform)dot).anchoredPosition.y < 135)
                    output.WriteLine("raised " + faction + " " + marker + " " + dot.GetComponent<Image>().sprite?.name);
            }
        var queue = canvas.transform.Find("Queue");
        if (queue.childCount > 0)
        {
            var front = queue.GetChild(queue.childCount - 1);
            output.WriteLine("front card " + front.gameObject.name + ": background "
                + front.Find("Card Pivot/Card Scaler/Card Image/Background")?.GetComponent<Image>().color);
        }
    }
}
