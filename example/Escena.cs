// The host's part, which Unity does for the game: the scene as the inspector set it (art is blank placeholders),
// typed commands turned into input, frames run, and the screen printed as text.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Owns the scene between commands, and a drag stays held until the next command releases it.
/// </summary>
public class Escena
{
    public const int frames = 120; // two seconds on the frame clock: the game's waits and slides are done
    static readonly Vector2 board = new Vector2(400f, 440f); // where the mouse is on a tile: no button there
    /// <summary>
    /// Where the mouse presses, drags and releases on the table when turning the view.
    /// </summary>
    static readonly Vector2 table = new Vector2(400f, 240f);
    public readonly principal game;
    readonly GameObject mesa;
    readonly Dictionary<string, GameObject> shown = new Dictionary<string, GameObject>();
    readonly HashSet<int> lifted = new HashSet<int>(); // tiles that a hint lifted since the last screen
    /// <summary>
    /// Set only by a drag, so the next Do of any kind first lets the button up.
    /// </summary>
    bool dragging;

    public Escena(string prefsFile, string[] files)
    {
        Engine.Reset();
        PlayerPrefs.Open(prefsFile);
        principal.metido = principal.puedo_rotar = false; // as in a new run
        // These fields are static, so a second Escena in the same process would otherwise start
        // with the first one's values.
        principal.num_clicks = 0;
        new GameObject("niveles").AddComponent<niveles>();
        GameObject camera = new GameObject("Main Camera");
        camera.AddComponent<AudioSource>();
        // principal sits on the camera, so game.transform is the camera that ScreenText prints
        // first.
        game = camera.AddComponent<principal>();
        camera.transform.position = new Vector3(0f, 30f, 20f);
        camera.transform.eulerAngles = new Vector3(60f, 180f, 0f);
        GameObject trapo = new GameObject("trapo");
        trapo.transform.position = camera.transform.position;
        trapo.transform.eulerAngles = camera.transform.eulerAngles;
        game.trapo = trapo.transform;
        game.tile = Drawn("tile");
        game.tile.active = false; // a prefab: not in the scene itself
        game.tile.AddComponent<mitile>();
        mesa = Drawn("mesa");
        mesa.AddComponent<mesa>();
        game.mesa = mesa.transform;
        game.excelent = Shown("excelent").transform;
        game.fxhome = Shown("fxhome");
        game.fxcongratulation = Shown("fxcongratulation");
        game.logo = Shown("logo");
        game.estrellitas = Shown("estrellitas");
        game.fx1 = Shown("fx1");
        game.fx2 = Shown("fx2");
        // fxhome and logo stay active, which is why the home screen names them.
        game.fxcongratulation.active = game.estrellitas.active = game.fx1.active = game.fx2.active = false;
        game.explosion1 = Emitter("explosion1").gameObject;
        game.explosion2 = Emitter("explosion2").gameObject;
        game.fx = Emitter("fx");
        game.fx.gameObject.AddComponent<AudioSource>().clip = new AudioClip { name = "music" };
        game.juego = new GameObject("juego");
        game.click = new AudioClip { name = "click" };
        game.click2 = new AudioClip { name = "click2" };
        game.tlin = new AudioClip { name = "tlin" };
        game.win = new AudioClip { name = "win" };
        game.myFont = new Font();
        game.mat_base = new Material();
        game.mbajo1 = new Material();
        game.mbajo2 = new Material();
        game.mbajo3 = new Material();
        game.textosop = new string[4];
        game.mate1 = new Material[42];
        game.mate2 = new Material[42];
        game.mate3 = new Material[42];
        game.fichas = new GameObject[144];
        // w is one longer than the tile count because tile i is found at w[i + 1].
        game.tiles = new int[76];
        game.f = new int[4400];
        game.w = new int[145];
        game.undof = new int[144];
        game.undoh = new int[144];
        game.hints = new GameObject[2];
        game.f_click = new GameObject[2];
        game.extremos_fichas = new GameObject[4];
        game.files = files;
    }

    // an object with a renderer, and a child with one (the tile's and the table's base)
    static GameObject Drawn(string name)
    {
        GameObject o = new GameObject(name);
        o.AddComponent<Renderer>().sharedMaterial = new Material();
        GameObject under = new GameObject(name + " base");
        under.AddComponent<Renderer>();
        under.transform.parent = o.transform;
        return o;
    }

    // an effect that the screen names while it is shown
    GameObject Shown(string name)
    {
        GameObject o = new GameObject(name);
        o.AddComponent<Renderer>().sharedMaterial = new Material();
        // Registered by name, so ScreenText lists it whenever it is active.
        return shown[name] = o;
    }

    ParticleEmitter Emitter(string name)
    {
        // An emitter is listed only while it is active and emitting.
        return (shown[name] = new GameObject(name)).AddComponent<ParticleEmitter>();
    }

    public void Frames(int count)
    {
        // Stops early once the game has quit, so no frames run after esc.
        for (int i = 0; i < count && !Application.quitting; i++)
        {
            Engine.Step();
            // Collected on every frame because a lift can end before the screen is read; a null
            // tile gives null, which is not greater than 1.
            lifted.UnionWith(Enumerable.Range(0, 144).Where(t => game.fichas[t]?.transform.localScale.x > 1f));
        }
    }

    // One typed command: click TEXT, tile N, drag DX DY, esc, send NAME. False when it is none of these.
    public bool Do(string command)
    {
        // Any command, even an unknown or empty one, releases a held drag first.
        if (dragging)
            Mouse(EventType.MouseUp, table, mesa, "OnMouseUp");
        dragging = false;
        // Split into at most two parts, so the rest keeps its spaces and "click Play Next Layout"
        // matches the whole button text.
        string[] words = command.Trim().Split(' ', 2);
        string rest = words.Length > 1 ? words[1] : "";
        switch (words[0])
        {
            case "click":
                // Takes the last matching button drawn, skipping any whose centre is off screen;
                // no match gives a default whose text is null.
                var button = GUI.drawn.LastOrDefault(d => d.kind == "button" && d.text == rest && OnScreen(d.rect));
                if (button.text == null)
                    return false;
                Engine.Queue(new Event { type = EventType.MouseDown, mousePosition = button.rect.center });
                Engine.Queue(new Event { type = EventType.MouseUp, mousePosition = button.rect.center });
                Engine.Step();
                return true;
            case "tile":
                if (!int.TryParse(rest, out int n) || n < 0 || n >= 144)
                    return false;
                // A removed or not yet made tile gets no message, but the mouse events still reach
                // OnGUI and the command counts.
                GameObject tile = game.fichas[n] != null && game.fichas[n].active ? game.fichas[n] : null;
                // The mouse is over a tile, where no button lies, so only the tile reacts.
                Mouse(EventType.MouseDown, board, tile, "OnMouseDown");
                Mouse(EventType.MouseUp, board, tile, "OnMouseUp");
                return true;
            case "drag":
                string[] d = rest.Split(' ');
                // Takes exactly two numbers; anything else is not a drag.
                if (d.Length != 2 || !float.TryParse(d[0], out float dx) || !float.TryParse(d[1], out float dy))
                    return false;
                Mouse(EventType.MouseDown, table, mesa, "OnMouseDown");
                Engine.Queue(new Event { type = EventType.MouseDrag, mousePosition = table, delta = new Vector2(dx, dy) });
                Engine.Step();
                // The button stays down after this, and the next Do lets it up.
                return dragging = true;
            case "esc":
                Input.Press(KeyCode.Escape);
                return true;
            case "send":
                game.gameObject.SendMessage(rest);
                return rest != "";
        }
        return false;
    }

    // as Unity does for the object under the mouse: the message to it, and the event to OnGUI
    static void Mouse(EventType type, Vector2 position, GameObject under, string message)
    {
        Engine.Queue(new Event { type = type, mousePosition = position });
        // The object gets its message at once; the queued event reaches OnGUI only at the Step
        // that follows.
        under?.SendMessage(message);
        Engine.Step();
    }

    /// <summary>
    /// Judged by the centre, so a button half off the screen still counts.
    /// </summary>
    static bool OnScreen(Rect r)
    {
        Vector2 c = r.center;
        return c.x >= 0f && c.x < Screen.width && c.y >= 0f && c.y < Screen.height;
    }

    // The screen as text: camera and table, the GUI, the objects shown, the tiles, and what was heard or printed.
    public string ScreenText()
    {
        var text = new System.Text.StringBuilder();
        text.AppendLine($"camera {game.transform.position}  table {mesa.transform.position}");
        // Empty texts are left out, and so are controls that have slid off screen.
        foreach (var d in GUI.drawn.Where(d => d.text != "" && OnScreen(d.rect)))
            text.AppendLine(d.kind == "button" ? $"[{d.text}]" : d.text.Replace("\n", " "));
        text.AppendLine("shown: " + string.Join(" ", shown.Where(s => s.Value.active &&
            (s.Value.particleEmitter == null || s.Value.particleEmitter.emit)).Select(s => s.Key)));
        text.AppendLine("tiles: " + string.Join(" ", Enumerable.Range(0, 144)
            .Where(i => game.fichas[i] != null && game.fichas[i].active).Select(Tile)));
        foreach (string line in Engine.log)
            text.AppendLine(line);
        // Log and lifts are cleared, so each screen shows only what happened since the last one.
        Engine.log.Clear();
        lifted.Clear();
        return text.ToString();
    }

    // a tile as index:face, read from its material, then g for grey, * for selected, ^ when a hint lifted it
    string Tile(int i)
    {
        GameObject tile = game.fichas[i];
        Material m = tile.renderer.sharedMaterial;
        Material[][] shades = { game.mate1, game.mate2, game.mate3 };
        // Shade 0 is mate1, 1 is mate2 and 2 is mate3, and the face is counted from 1: mate2[4]
        // prints as 5g and mate3[0] as 1*. A material in none of them prints as ?.
        int s = Array.FindIndex(shades, faces => Array.IndexOf(faces, m) >= 0);
        string face = s < 0 ? "?" : Array.IndexOf(shades[s], m) + 1 + new[] { "", "g", "*" }[s];
        return $"{i}:{face}{(lifted.Contains(i) ? "^" : "")}";
    }
}
