// The start: Unity's part. Builds the scenes, runs the frame loop, turns typed lines into taps, drags and keys, prints the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MasterServerKit;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Host
{
    public static MasterServer master;
    static readonly HashSet<GameObject> held = new HashSet<GameObject>();

    /// <summary>Settings: --prefs FILE, --master on|off, --game-version V, --room N, --property NAME=VALUE (repeatable).</summary>
    public static void Setup(string[] args)
    {
        var properties = new Dictionary<string, string>();
        string masterOn = "on";
        float gameVersion = 1.17f;
        int room = 20;
        // Steps through the arguments in name and value pairs, and the `i + 1 < args.Length` test
        // drops an odd trailing word unread. For example, `--room 5 --prefs` sets room to 5 and
        // never reads `--prefs`.
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            switch (args[i])
            {
                case "--prefs": PlayerPrefs.path = args[i + 1]; break;
                case "--master": masterOn = args[i + 1]; break;
                case "--game-version": gameVersion = F(args[i + 1]); break;
                case "--room": room = int.Parse(args[i + 1]); break;
                // `Split('=', 2)` keeps every later '=' in the value, so `a=b=c` stores key `a`
                // with value `b=c`. The setting must contain '=', since `p[1]` is read at once.
                case "--property": string[] p = args[i + 1].Split('=', 2); properties[p[0]] = p[1]; break;
                // An unknown setting name stops setup before any master server or scene is
                // started.
                default: throw new ArgumentException("unknown setting " + args[i]);
            }
        }
        // Only the exact word "on" starts the master server; any other value leaves `master` null,
        // and `Show` then leaves out the player count.
        if (masterOn == "on")
        {
            master = new MasterServer(MasterServer.DefaultPort, 7777, room, properties);
            master.Start();
        }
        // `Scenes.Setup` has to come before `LoadScene`, because it registers the `Client_Start`
        // builder that the load looks up.
        Scenes.Setup(gameVersion);
        SceneManager.LoadScene("Client_Start");
        // Steps one frame so the start scene is already running before the first typed line is
        // carried out.
        Engine.Step();
    }

    /// <summary>
    /// Parses with the invariant culture, so "0.5" reads the same whatever the machine's locale is.
    /// </summary>
    static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    /// <summary>
    /// A pointer position is the object's own position plus the typed offset. With the Joystick at
    /// (200, 200), `drag Joystick 30 -10` presses at (230, 190).
    /// </summary>
    static PointerEventData Pointer(GameObject go, float x, float y) =>
        new PointerEventData { position = (Vector2)go.transform.position + new Vector2(x, y) };

    /// <summary>Carries out one typed line; false once the game has quit.</summary>
    public static bool Execute(string line)
    {
        // Splits into at most three words, command, target and rest, so `type` keeps spaces in its
        // text and `drag` gets "x y" as one word to split later.
        string[] w = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0 || w[0].StartsWith("#")) return true;
        // For `wait` and `key` the second word is a number or key name, not an object, so only the
        // other commands look it up by name.
        GameObject target = w.Length > 1 && w[0] != "wait" && w[0] != "key" ? GameObject.Find(w[1]) : null;
        // Only these five commands need a target; `show`, `property` and the rest go on with a
        // null target.
        if (w.Length > 1 && target == null && new[] { "tap", "drag", "release", "type", "slide" }.Contains(w[0]))
        {
            Console.WriteLine("> nothing active is named " + w[1]);
            return true;
        }
        switch (w[0])
        {
            case "tap":
                // A Button gets its click only while interactable. Any other object gets pointer
                // down, then one frame, then pointer up, so its handlers see the press held for
                // that frame.
                if (target.GetComponent<Button>() is Button b) { if (b.interactable) b.onClick.Invoke(); }
                else
                {
                    foreach (var h in target.GetComponents<IPointerDownHandler>()) h.OnPointerDown(Pointer(target, 0, 0));
                    Engine.Step();
                    foreach (var h in target.GetComponents<IPointerUpHandler>()) h.OnPointerUp(Pointer(target, 0, 0));
                }
                break;
            case "drag":
                string[] xy = w[2].Split(' ');
                PointerEventData ped = Pointer(target, F(xy[0]), F(xy[1]));
                // `held.Add` is false for a target that is already held, so the first `drag`
                // presses and drags, and later ones only drag until `release`.
                if (held.Add(target)) foreach (var h in target.GetComponents<IPointerDownHandler>()) h.OnPointerDown(ped);
                foreach (var h in target.GetComponents<IDragHandler>()) h.OnDrag(ped);
                break;
            case "release":
                // Sends pointer up even to a target that was never dragged.
                held.Remove(target);
                foreach (var h in target.GetComponents<IPointerUpHandler>()) h.OnPointerUp(Pointer(target, 0, 0));
                break;
            // `type` with no text clears the field.
            case "type": target.GetComponent<InputField>().text = w.Length > 2 ? w[2] : ""; break;
            case "slide": target.GetComponent<Slider>().value = F(w[2]); break;
            case "key": Engine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1])); break;
            case "pause": Engine.Broadcast("OnApplicationPause", true); break;
            case "resume": Engine.Broadcast("OnApplicationPause", false); break;
            // `wait` advances time by the given seconds rather than one frame, and it ends the
            // session if the game asked to quit meanwhile.
            case "wait": Engine.Run(F(w[1])); return !Engine.quitRequested || Quit();
            case "show": Show(); return true;
            case "property": Property(w[1], w.Length > 2 ? w[2] : ""); return true;
            case "quit": return Quit();
            default: Console.WriteLine("> unknown command " + w[0]); return true;
        }
        Engine.Step();
        // `Quit` returns false, so this yields true while the game runs and false, after
        // broadcasting the quit, once it has asked to stop.
        return !Engine.quitRequested || Quit();
    }

    static bool Quit()
    {
        Engine.Broadcast("OnApplicationQuit");
        return false;
    }

    /// <summary>Asks the master server for a property through DatabaseClientAddon, as int when the default is a number.</summary>
    static void Property(string name, string defaultValue)
    {
        // A new addon is registered for every `property` line. A numeric default asks for an int:
        // `property Level 3` prints the int, `property Motd hi` prints the string. The 0.1 s run
        // leaves time for the callback to print.
        var addon = new DatabaseClientAddon();
        ClientAPI.AddAddon(addon);
        if (int.TryParse(defaultValue, out int number)) addon.GetIntProperty(name, v => Console.WriteLine("> property " + name + " = " + v), number);
        else addon.GetStringProperty(name, v => Console.WriteLine("> property " + name + " = " + v), defaultValue);
        Engine.Run(0.1f);
    }

    /// <summary>
    /// Walks from the object up to the root. Any CanvasGroup with alpha 0 on the way hides it, and
    /// so does an ancestor whose height is 0 or less; the object's own height is not checked. The
    /// lobby's SkinMenuMask, built with height 0, hides every skin control under it this way.
    /// </summary>
    static bool Visible(GameObject go)
    {
        for (Transform t = go.transform; t != null; t = t.parent)
            if (t.GetComponent<CanvasGroup>() is CanvasGroup g && g.alpha <= 0 || t != go.transform && t is RectTransform r && r.sizeDelta.y <= 0) return false;
        return true;
    }

    /// <summary>
    /// Needs the `PlayerPos` and `BorderPos` children that `Scenes.Ship` builds. A green channel
    /// below 1 shows the red flash. The radar note depends on PlayerPos's layer: "Invisible"
    /// reports the BorderPos marker, "Radar" reports the ship itself, and any other layer adds
    /// nothing.
    /// </summary>
    static string Look(GameObject go)
    {
        SpriteRenderer r = go.GetComponent<SpriteRenderer>();
        return " facing " + go.transform.eulerAngles.z.ToString("0") + " skin " + (r.sprite?.name ?? "none")
            + (r.color.g < 1 ? " flashing red" : "") + (r.color.a < 1 ? " faded" : "") + (r.enabled ? "" : " hidden")
            + (go.transform.Cast<Transform>().FirstOrDefault(t => t.name == "PlayerPos")?.gameObject.layer == LayerMask.NameToLayer("Invisible")
                ? " (on radar: marker at " + (Vector2)go.transform.Cast<Transform>().First(t => t.name == "BorderPos").position + ")"
                : go.transform.Cast<Transform>().First(t => t.name == "PlayerPos").gameObject.layer == LayerMask.NameToLayer("Radar") ? " (on radar: itself)" : "");
    }

    public static void Show()
    {
        Console.WriteLine("== scene " + SceneManager.GetActiveScene().name + " at " + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + " s");
        foreach (Window d in WindowManager.openWindows) Console.WriteLine("dialog " + d.name + ": " + (d.title != null ? d.title + ": " : "") + d.text);
        List<GameObject> shown = Engine.SceneObjects.Where(Visible).ToList();
        // The field summary appears only when a ship with Health, the player, is visible.
        if (shown.Any(g => g.GetComponent<Health>() != null))
            Console.WriteLine("field: " + shown.Count(g => g.CompareTag("Bullet")) + " bullets, " + shown.Count(g => g.CompareTag("Pickup")) + " pickups, "
                + shown.Count(g => g.GetComponent<ExplosionScript>() != null || g.GetComponent<ExplosionScript2>() != null) + " explosions"
                + (master != null ? "; master server: " + master.numPlayers + " players in the game" : ""));
        foreach (GameObject go in shown)
        {
            // Prints texts that have content and are not transparent, with the font size when it
            // is not 14. Ship labels, whose parent carries UIFixTransform, also get their
            // position.
            if (go.GetComponent<Text>() is Text t && !string.IsNullOrEmpty(t.text) && t.color.a > 0)
                Console.WriteLine("text " + go.name + ": " + t.text.Replace("\n", " / ") + (t.fontSize != 14 ? " [size " + t.fontSize + "]" : "")
                    + (go.transform.parent?.GetComponent<UIFixTransform>() != null ? " at " + (Vector2)go.transform.position : ""));
            // Skips sliders under UIFixTransform, since those are ship health bars and the player
            // and bot lines already report them.
            if (go.GetComponent<Slider>() is Slider s && go.transform.parent?.GetComponent<UIFixTransform>() == null) Console.WriteLine("slider " + go.name + ": " + s.value);
            if (go.GetComponent<VirtualJoystick>() != null || go.GetComponent<AbilityButtonTriggers>() != null)
                Console.WriteLine("control " + go.name + " at " + (Vector2)go.transform.position + (go.transform.childCount > 0 ? " knob " + ((RectTransform)go.transform.GetChild(0)).anchoredPosition : ""));
            if (go.GetComponent<Health>() is Health h)
                Console.WriteLine("player " + go.GetComponent<Name>()._name + " at " + (Vector2)go.transform.position + " health " + h.currentHealth + "/" + h.maxHealth + " bar " + h.healthBar.value + " score " + go.GetComponent<PlayerController>().score + Look(go));
            if (go.GetComponent<BotHealth>() is BotHealth bh)
                Console.WriteLine("bot " + go.GetComponent<Name>()._name + " at " + (Vector2)go.transform.position + " health " + bh.currentHealth + "/" + bh.maxHealth + " bar " + bh.healthBar.value + " score " + go.GetComponent<BotController>().score + Look(go));
        }
    }
}

public static class Program
{
    /// <summary>
    /// Reads commands until input ends or a command quits. If input runs out first, `quit` is run
    /// so OnApplicationQuit is still broadcast.
    /// </summary>
    public static int Main(string[] args)
    {
        Host.Setup(args);
        string line;
        while ((line = Console.ReadLine()) != null)
            if (!Host.Execute(line)) return 0;
        Host.Execute("quit");
        return 0;
    }
}
