/*
 * The start: does the engine's part for the game's scripts. It builds the scene they expect, with
 * blank named placeholders for art and sound, then runs frames of 1/60 s and feeds them the mouse
 * and touch input of the commands it reads from standard input, one a line, until the input ends.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// Build sets m_game and m_state, and Frame and Show read them, so Build must run before any
/// Command; Main does this before it reads the first line.
/// </summary>
public static class Program
{
    /// <summary>
    /// A frame lasts 1/60 s, so "wait 1" runs Math.Round(1 / FrameTime) = 60 frames, and "wait
    /// 0.005" rounds 0.3 down to no frames at all.
    /// </summary>
    private const float FrameTime = 1.0f / 60;
    /// <summary>
    /// A drag or swipe takes DragFrames moves plus a press frame and a release frame, which is 12
    /// frames or 0.2 s of game time.
    /// </summary>
    private const int DragFrames = 10;
    private const string Usage = "usage: wait S | click X Y | drag X1 Y1 X2 Y2 | tap X Y | swipe X1 Y1 X2 Y2 | show";

    /// <summary>
    /// m_state holds the last state printed; Frame compares the game's state against it so that
    /// only changes are reported.
    /// </summary>
    private static GameManager m_game;
    private static GameManager.STATE m_state;

    public static void Main()
    {
        // The invariant culture makes the {1:F2} times in Frame and Show print with a dot as the
        // decimal separator, whatever the machine's settings.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Build();
        string line;
        // ReadLine gives null only at the end of input, which ends the program; an empty line is
        // not null and goes to Command, which rejects it.
        while ((line = Console.ReadLine()) != null)
        {
            if (!Command(line))
            {
                Console.WriteLine(Usage);
            }
        }
    }

    /// <summary>
    /// Builds the scene anew: the camera with the game manager, the planet, the ships, particles,
    /// quads and planes, and the prefabs, kept inactive.
    /// </summary>
    public static GameManager Build()
    {
        // Reset empties Engine.objects and sets the clock and input back first, so a second Build
        // replaces the scene instead of adding to it.
        Engine.Reset();
        // The camera keeps its identity rotation, so ScreenPointToRay casts rays along +z from z =
        // -5.
        GameObject camera = Make("Main Camera", new Vector3(0, 0, -5), null);
        camera.AddComponent<Camera>().fieldOfView = 60;
        camera.AddComponent<AudioSource>();
        GameManager game = camera.AddComponent<GameManager>();

        game.m_planet = Make("Planet", new Vector3(0, -3, -0.3f), null);
        game.m_planet.AddComponent<MeshFilter>().mesh = Sphere(16, 24);
        game.m_planet.AddComponent<MeshRenderer>();
        // Radius 1 matches the unit sphere mesh; it is the only SphereCollider Build adds, and
        // Physics.Raycast tests nothing else.
        game.m_planet.AddComponent<SphereCollider>().radius = 1;
        game.m_planet.AddComponent<Planet>();

        game.m_ship = Make("Ship", new Vector3(0, 4, 10.75f), null);
        game.m_ship.AddComponent<AudioSource>().clip = new AudioClip("ship engine");
        game.m_ship.AddComponent<Ship>();
        // Make sets the world position before the parent, and the parent setter keeps it, so the
        // shakey ship gets local position (0, 0, 0) under the ship; its 270° turn about z is set
        // afterwards as a local rotation.
        game.m_shakeyShip = Make("Shakey Ship", game.m_ship.transform.position, game.m_ship.transform).transform;
        game.m_shakeyShip.localRotation = Quaternion.AngleAxis(270, new Vector3(0, 0, 1));
        // The particles sit at the ship's position as its child, so moving the ship carries them
        // along.
        game.m_shipParticles = Make("Ship Particles", game.m_ship.transform.position, game.m_ship.transform).AddComponent<ParticleSystem>();
        game.m_breakingShip = Make("Breaking Ship", new Vector3(-1, -1, 0), null);
        game.m_breakingShipParticles = Make("Breaking Ship Particles", new Vector3(-1, -1, 0), game.m_breakingShip.transform).AddComponent<ParticleSystem>();
        game.m_tinyShip = Make("Tiny Ship", new Vector3(100, 100, 100), null).transform;
        game.m_tinyShipParticles = Make("Tiny Ship Particles", new Vector3(100, 100, 100), game.m_tinyShip).AddComponent<ParticleSystem>();

        game.m_dialogQuad = Quad("Dialog Quad");
        game.m_loseQuad = Quad("Lose Quad");
        game.m_menuPlane = Make("Menu Plane", new Vector3(0, 0, -3), null).AddComponent<MeshRenderer>();
        game.m_starFieldPlane = Make("Star Field Plane", new Vector3(0, 0, 20), null).AddComponent<MeshRenderer>();
        game.m_debugSphere = Make("Debug Sphere", new Vector3(3, 0, 5), null);
        game.m_debugSphere.AddComponent<Bounce>();

        game.m_nowWhatTexture = new Texture("now what");
        // Named "dialog 0" to "dialog 2"; the two loops below give five names each in the same
        // way.
        game.m_dialogTextures = Textures("dialog", 3);
        game.m_missingPieceTextures = Textures("missing piece", 5);
        game.m_foundPieceTextures = Textures("found piece", 5);
        game.m_menuMusic = new AudioClip("menu music");
        game.m_gameMusic = new AudioClip[] { new AudioClip("game track 0"), new AudioClip("game track 1") };
        game.m_alienEatSound = new AudioClip("alien eat");
        game.m_collectSound = new AudioClip("collect");

        // With a count of 1 the prefab keeps the bare name "Astronaut"; it is inactive, so
        // Engine.Frame never runs its Astronaut behaviour, while copies made by Instantiate are
        // active.
        game.m_astronautPrefab = Prefabs("Astronaut", 1)[0];
        game.m_astronautPrefab.AddComponent<Astronaut>();
        game.m_alienPrefab = Prefabs("Alien", 1)[0];
        game.m_alienPrefab.AddComponent<Alien>();
        game.m_pieceModels = Prefabs("Piece", 5);
        game.m_greenPlants = Prefabs("Green Plant", 2);
        game.m_purplePlants = Prefabs("Purple Plant", 2);

        m_game = game;
        // Seeding m_state with the starting state keeps Frame from reporting it as a change in the
        // first frame.
        m_state = game.State;
        return game;
    }

    /// <summary>
    /// Runs one frame and prints a change of the game's state.
    /// </summary>
    public static void Frame()
    {
        // The state is read after the frame's Update and OnGUI, so a change in the first frame
        // prints "at 0.02 s", 1/60 rounded.
        Engine.Frame(FrameTime);
        if (m_game.State != m_state)
        {
            m_state = m_game.State;
            Console.WriteLine("state {0} at {1:F2} s", m_state, Time.time);
        }
    }

    /// <summary>
    /// Carries out one command line; false, with nothing done, for a line it can't read.
    /// </summary>
    public static bool Command(string line)
    {
        // Only spaces separate words, and RemoveEmptyEntries lets them repeat: "click  10   20"
        // gives three words.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // n takes every word after the first; Math.Max keeps its length at 0 for an empty line.
        float[] n = new float[Math.Max(words.Length - 1, 0)];
        for (int i = 0; i < n.Length; i++)
        {
            // One unreadable number rejects the whole line before any frame runs, so nothing is
            // done in part.
            if (!float.TryParse(words[i + 1], NumberStyles.Float, CultureInfo.InvariantCulture, out n[i]))
            {
                return false;
            }
        }
        // The key is the command word with the argument count appended: "click 10 20" gives
        // "click2", while "click 10" gives "click1" and falls to default. Matching is
        // case-sensitive, and an empty line gives "" and is rejected.
        switch (words.Length == 0 ? "" : words[0] + n.Length)
        {
            case "wait1":
                // A zero or negative S, or one under half a frame, runs no frames.
                for (int i = (int)Math.Round(n[0] / FrameTime); i > 0; i--)
                {
                    Frame();
                }
                break;
            case "click2":
                // A click or tap presses and releases at one point with no moves, so it takes two
                // frames.
                Press(false, n[0], n[1], n[0], n[1], 0);
                break;
            case "drag4":
                Press(false, n[0], n[1], n[2], n[3], DragFrames);
                break;
            case "tap2":
                Press(true, n[0], n[1], n[0], n[1], 0);
                break;
            case "swipe4":
                Press(true, n[0], n[1], n[2], n[3], DragFrames);
                break;
            case "show0":
                Show();
                break;
            default:
                return false;
        }
        return true;
    }

    /// <summary>
    /// A press at the first point, moves over the given number of frames, and a release at the
    /// second, with the mouse or with one touch.
    /// </summary>
    private static void Press(bool touch, float x1, float y1, float x2, float y2, int moves)
    {
        Feed(touch, TouchPhase.Began, x1, y1, 0, 0);
        // With moves 0 the loop is skipped. Otherwise move i lands i/moves of the way along: "drag
        // 0 0 100 50" passes (10, 5), (20, 10) and on to (100, 50), each with delta (10, 5), so
        // the last move already sits on the release point.
        for (int i = 1; i <= moves; i++)
        {
            Feed(touch, TouchPhase.Moved, x1 + (x2 - x1) * i / moves, y1 + (y2 - y1) * i / moves, (x2 - x1) / moves, (y2 - y1) / moves);
        }
        Feed(touch, TouchPhase.Ended, x2, y2, 0, 0);
        // Touches persist between frames; clearing them keeps the ended touch from being seen
        // again in later frames, for example during a wait.
        Input.touches = new Touch[0];
    }

    /// <summary>
    /// Sets the input for one phase and runs exactly one frame. The mouse path ignores dx and dy;
    /// mouseHeld is true from Began through Moved and false at Ended, and Input.NextFrame in
    /// Engine.Frame turns this into GetMouseButtonDown in the press frame and GetMouseButtonUp in
    /// the release frame. The mouse position stays at the release point afterwards.
    /// </summary>
    private static void Feed(bool touch, TouchPhase phase, float x, float y, float dx, float dy)
    {
        if (touch)
        {
            Input.touches = new Touch[] { new Touch { phase = phase, position = new Vector2(x, y), deltaPosition = new Vector2(dx, dy), tapCount = 1 } };
        }
        else
        {
            Input.mouseHeld = phase != TouchPhase.Ended;
            Input.mousePosition = new Vector3(x, y, 0);
        }
        Frame();
    }

    /// <summary>
    /// Runs no frame. It lists active objects in creation order, which skips the inactive prefabs;
    /// GetComponent&lt;Renderer&gt; also finds a MeshRenderer; the texture named is the material's
    /// "_MainTex" entry; and the drawn line shows what OnGUI drew in the last frame, which is empty
    /// before the first.
    /// </summary>
    private static void Show()
    {
        Console.WriteLine("state {0} at {1:F2} s", m_game.State, Time.time);
        foreach (GameObject go in Engine.objects.Where(o => o.activeSelf))
        {
            string line = "  " + go.name + " " + go.transform.position;
            Renderer renderer = go.GetComponent<Renderer>();
            if (renderer != null)
            {
                line += renderer.enabled ? " on" : " off";
                line += renderer.material.mainTexture != null ? " showing " + renderer.material.mainTexture.name : "";
            }
            ParticleSystem particles = go.GetComponent<ParticleSystem>();
            if (particles != null)
            {
                line += particles.isPlaying ? " particles playing" : " particles stopped";
            }
            Console.WriteLine(line);
        }
        Console.WriteLine("drawn: " + string.Join(", ", GUI.drawn.Select(t => t.name)));
    }

    private static GameObject Make(string name, Vector3 position, Transform parent)
    {
        GameObject go = new GameObject(name);
        go.transform.position = position;
        go.transform.parent = parent;
        return go;
    }

    /// <summary>
    /// The renderer starts disabled, so Show reports the quad as "off" until something enables it;
    /// callers reach the object through the returned MeshFilter.
    /// </summary>
    private static MeshFilter Quad(string name)
    {
        GameObject quad = Make(name, new Vector3(0, 0, -4), null);
        quad.AddComponent<MeshRenderer>().enabled = false;
        return quad.AddComponent<MeshFilter>();
    }

    private static Texture[] Textures(string name, int count)
    {
        return Enumerable.Range(0, count).Select(i => new Texture(name + " " + i)).ToArray();
    }

    /// <summary>
    /// Several prefabs get an index suffix ("Piece 0" to "Piece 4"), while a single one keeps the
    /// bare name. All are inactive, so neither Engine.Frame nor Physics.Raycast sees them.
    /// </summary>
    private static GameObject[] Prefabs(string name, int count)
    {
        GameObject[] prefabs = new GameObject[count];
        for (int i = 0; i < count; i++)
        {
            prefabs[i] = new GameObject(count == 1 ? name : name + " " + i);
            prefabs[i].SetActive(false);
        }
        return prefabs;
    }

    /// <summary>
    /// The vertices of a unit sphere in rings from pole to pole.
    /// </summary>
    private static Mesh Sphere(int rings, int segments)
    {
        Mesh mesh = new Mesh();
        // i / segments is integer division, giving the ring 0..rings at polar angle ring·π/rings;
        // i % segments gives the segment, at segment·2π/segments round the y axis. Sphere(16, 24)
        // makes 17 × 24 = 408 vertices, and ring 0 is 24 copies of the pole (0, 1, 0). Only
        // vertices are set, with no triangles.
        mesh.vertices = Enumerable.Range(0, (rings + 1) * segments).Select(i => new Vector3(
            MathF.Sin(i / segments * MathF.PI / rings) * MathF.Cos(i % segments * 2 * MathF.PI / segments),
            MathF.Cos(i / segments * MathF.PI / rings),
            MathF.Sin(i / segments * MathF.PI / rings) * MathF.Sin(i % segments * 2 * MathF.PI / segments))).ToArray();
        return mesh;
    }
}
