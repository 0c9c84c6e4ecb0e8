// The host's input and output: turns typed commands into touches, drags, button presses, the back key and dialog
// answers, as Unity's event system and the device would, and prints what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;

/// <summary>
/// Every command acts through the scene's own components (the InputManager's pointer handlers, a
/// Button's onClick, a Toggle's isOn) rather than through the game's internal state, so each
/// reaches the game only by a route a player could also use.
/// </summary>
public static class Commands
{
    /// <summary>
    /// Run returns this text for any first word it does not know, and Program prints it once at
    /// start.
    /// </summary>
    public const string Help = "Commands: tap, drag <pixels>, wait <seconds>, press <name>, toggle <name>, back, answer <button>, screen, quit";

    /// <summary>Runs one command line; returns what it prints.</summary>
    public static string Run(string line)
    {
        // The split stops after the first space, so everything after the command word stays one
        // argument; "press My Button" gives the argument "My Button".
        string[] words = line.Trim().Split(' ', 2);
        string arg = words.Length > 1 ? words[1].Trim() : "";
        switch (words[0])
        {
            case "":       return "";
            case "tap":    return Tap();
            // Parsing with the invariant culture reads "0.5" the same whatever the machine's
            // locale.
            case "drag":   return Drag(float.Parse(arg, CultureInfo.InvariantCulture));
            case "wait":   SceneLoop.Run(float.Parse(arg, CultureInfo.InvariantCulture)); return "";
            case "press":  return Press(arg);
            case "toggle": return Toggle(arg);
            case "back":   SceneLoop.PressKey(KeyCode.Escape); SceneLoop.Step(); return "";
            // Answer reports whether an open dialog had that button; only a false result produces
            // text.
            case "answer": return NPBinding.UI.Answer(arg) ? "" : "No open dialog has the button " + arg;
            case "screen": return Screen();
            default:       return Help;
        }
    }

    /// <summary>A touch and release: pointer down on the touch panel.</summary>
    public static string Tap()
    {
        InputManager touch = TouchPanel();
        if (touch == null) return "The touch panel is hidden or covered by a screen";
        // A tap sends only the pointer-down event, at x 300, the middle of the 600 px wide touch
        // panel GameScene builds.
        Send(() => touch.OnPointerDown(Pointer(300)));
        return "";
    }

    /// <summary>A touch that slides sideways by that many pixels over several frames, then lifts.</summary>
    public static string Drag(float pixels)
    {
        InputManager touch = TouchPanel();
        if (touch == null) return "The touch panel is hidden or covered by a screen";
        const float x = 300;
        Send(() => touch.OnPointerDown(Pointer(x)));
        Send(() => touch.OnBeginDrag(Pointer(x)));
        // One step per 20 px, at least 2: a drag of 50 gives ceil(2.5) = 3 steps, and a drag of 10
        // gives 2; Abs makes a left drag of -50 take as many steps as a right one.
        int steps = Math.Max(2, (int)Math.Ceiling(Math.Abs(pixels) / 20));
        for (int i = 1; i < steps; i++)
        {
            SceneLoop.Step();
            // For 50 px the loop sends x 316.7 and 333.3, and the release below lands on 350; each
            // value is declared inside the loop, so each lambda keeps its own.
            float at = x + pixels * i / steps;
            Send(() => touch.OnDrag(Pointer(at)));
        }
        // A last frame passes before the release, so the final OnDrag is not followed straight
        // away by OnEndDrag.
        SceneLoop.Step();
        Send(() => touch.OnEndDrag(Pointer(x + pixels)));
        return "";
    }

    /// <summary>Presses the shown button with that object name, where its CanvasGroups let it.</summary>
    public static string Press(string name)
    {
        // Only active objects count, and if several shown buttons share the name, the first in
        // SceneLoop.Objects order is pressed.
        Button button = Shown<Button>().FirstOrDefault(b => b.name == name);
        if (button == null) return name + " is not shown";
        if (!Interactable(button.transform)) return name + " is not interactable";
        // The listeners are invoked directly, so the Button's own interactable flag is not
        // consulted; only the CanvasGroups checked above can block the press.
        Send(button.onClick.Invoke);
        return "";
    }

    public static string Toggle(string name)
    {
        Toggle toggle = Shown<Toggle>().FirstOrDefault(t => t.name == name);
        if (toggle == null) return name + " is not shown";
        if (!Interactable(toggle.transform)) return name + " is not interactable";
        // Setting isOn to a new value makes the Toggle raise onValueChanged, just as a click
        // would.
        Send(() => toggle.isOn = !toggle.isOn);
        return "";
    }

    public static string Screen()
    {
        Ui_Manager ui = GameObject.FindWithTag("Ui_Manager").GetComponent<Ui_Manager>();
        StringBuilder screen = new StringBuilder();
        // The panels are found by reflection: any public field of Ui_Manager whose type has a
        // thisPanel field, which matches every Gui class.
        foreach (FieldInfo f in typeof(Ui_Manager).GetFields().Where(f => f.FieldType.GetField("thisPanel") != null))
        {
            GameObject panel = (GameObject)f.FieldType.GetField("thisPanel").GetValue(f.GetValue(ui));
            // A panel that is active but faded to alpha 0 is left out, as is one that is inactive.
            if (!panel.activeInHierarchy || panel.GetComponent<CanvasGroup>().alpha == 0) continue;
            screen.Append("[" + panel.name + "]");
            // GetComponentsInChildren includes the panel's own Transform first, hence Skip(1); by
            // default it also leaves out inactive children, so hidden items are not listed.
            foreach (Transform item in panel.GetComponentsInChildren<Transform>().Skip(1)) screen.Append(" " + Describe(item));
            screen.AppendLine();
        }
        if (Time.timeScale == 0) screen.AppendLine("Paused");

        PlayerMovement ball = ui.playerMovement;
        if (ball != null)
        {
            screen.AppendLine($"Ball: {ball.myColor.colorString}, z {ball.transform.position.z:0.0}, angle {Angle(ball.mesh.transform.position):0}"
                              + (ball.mesh.activeSelf ? "" : ", burst"));
        }
        // Only active chunks are listed, nearest first by z.
        foreach (Obstacle chunk in ui.level_Manager.chunks.Where(c => c.gameObject.activeInHierarchy).OrderBy(c => c.transform.position.z))
        {
            // Slab chunks are described by each slab's sideways offset, ring chunks by each part's
            // angle.
            bool slabs = chunk.GetComponent<Effect_Move>() != null;
            IEnumerable<string> parts = chunk.transform.GetChild(0).GetComponentsInChildren<MeshRenderer>()
                .Select(p => p.name + (slabs ? $" x {p.transform.localPosition.x:0.0}" : $"@{Angle(p.transform.position):0}"));
            // The first three children of a chunk are its ring and its two triggers, so children
            // from index 3 on are the coins and pickups; taken ones are inactive and drop out.
            IEnumerable<string> pickups = Enumerable.Range(3, chunk.transform.childCount - 3).Select(chunk.transform.GetChild)
                .Where(t => t.gameObject.activeSelf).Select(t => $"{(t.CompareTag("Consumable") ? "coin" : t.name)}@{Angle(t.position):0} z {t.position.z:0}");
            screen.AppendLine($"Ring z {chunk.transform.position.z:0} ({chunk.name}): {string.Join(", ", parts)}; {string.Join(", ", pickups)}");
        }
        screen.AppendLine($"Score {ui.Score}, coins this run {ui.Consumables}, coins saved {PlayerPrefs_Saves.LoadConsumables()}, best {PlayerPrefs_Saves.LoadBestScore()}");
        screen.AppendLine("Music heard: " + MusicHeard(ui.audio_Manager) + (AudioListener.volume == 0 ? "; sound effects off" : ""));
        screen.AppendLine("Banner: " + (ui.admob_Manager.bannerShown ? "shown" : "hidden"));
        if (NPBinding.UI.OpenTitle != null) screen.AppendLine($"Dialog: {NPBinding.UI.OpenTitle} [{string.Join("] [", NPBinding.UI.OpenButtons)}]");
        // TrimEnd drops the newline left by the last AppendLine.
        return screen.ToString().TrimEnd();
    }

    /// <summary>The music track heard and its volume, or "none".</summary>
    public static string MusicHeard(Audio_Manager audio)
    {
        // The light track is checked before the intense one, and the first audible one is
        // reported.
        foreach ((string name, AudioSource source) in new[] { ("light", audio.LightMusic_Audio), ("intense", audio.IntenseMusic_Audio) })
        {
            // The heard volume is the source volume times the listener volume unless the source
            // ignores the listener: 0.6 × 1 gives "light (0.60)", while a listener volume of 0
            // gives 0 and the track is not counted.
            float volume = source.volume * (source.ignoreListenerVolume ? 1 : AudioListener.volume);
            // The 0.001 floor treats a track faded to near silence as not heard.
            if (source.isPlaying && volume > 0.001f) return $"{name} ({volume:0.00})";
        }
        return "none";
    }

    private static string Describe(Transform item)
    {
        string name = item.name;
        // The checks run in order, so an object with both a Button and a Text is shown as a
        // button.
        if (item.GetComponent<Button>() != null) return "[" + name + (Interactable(item) ? "]" : ", greyed]");
        if (item.GetComponent<Toggle>() != null) return name + (item.GetComponent<Toggle>().isOn ? ": on" : ": off");
        if (item.GetComponent<Text>() != null) return name + ": \"" + item.GetComponent<Text>().text + "\"";
        return name;
    }

    // Degrees round the tube's axis, 0 at the bottom where the ball starts, rising as a drag to the right turns it.
    private static float Angle(Vector3 p) => MathF.Round(MathF.Atan2(p.x, -p.y) * Mathf.Rad2Deg + 360) % 360;

    /// <summary>
    /// Walks from the item up through every parent; any CanvasGroup on the way that is not
    /// interactable or is below half alpha blocks it.
    /// </summary>
    private static bool Interactable(Transform item)
    {
        for (Transform t = item; t != null; t = t.parent)
        {
            CanvasGroup group = t.gameObject.GetComponent<CanvasGroup>();
            // Half alpha is the cut-off, so a screen still fading, say at alpha 0.4, counts as not
            // interactable.
            if (group != null && (!group.interactable || group.alpha < 0.5f)) return false;
        }
        return true;
    }

    // The touch panel lies under the screens, whose full-screen backgrounds take the touches even while faded out.
    private static InputManager TouchPanel() =>
        Shown<Image>().Any(i => i.GetComponent<CanvasGroup>() != null && i.GetComponent<Button>() == null) ? null : Shown<InputManager>().FirstOrDefault();

    /// <summary>
    /// An object contributes only the first component of that type it has, and only while it is
    /// active in the hierarchy.
    /// </summary>
    private static IEnumerable<T> Shown<T>() where T : Component =>
        SceneLoop.Objects.Where(go => go.activeInHierarchy).Select(go => go.GetComponent<T>()).Where(c => c != null);

    /// <summary>
    /// Only x varies between events; y 500 is the vertical middle of the 1000 px tall touch panel.
    /// </summary>
    private static PointerEventData Pointer(float x) => new PointerEventData { pointerId = 0, position = new Vector2(x, 500) };

    // Unity's event system logs an exception of a handler and goes on.
    private static void Send(Action handler)
    {
        // The error goes to standard error and the command still returns normally, so the command
        // loop keeps running.
        try { handler(); }
        catch (Exception e) { Console.Error.WriteLine(e); }
    }
}
