/*
 * One test a job of ../shared/jobs.md, through the scene that the start builds and its frames,
 * with input given as a player gives it; then the noise rules the planet rests on.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine's scene, clock and input are one for the whole process, so the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// xUnit makes a new instance for every Fact, so each test gets its own output writer and game.
/// Each test starts from its own Begin or Play call.
/// </summary>
public class GameTests
{
    /// <summary>
    /// Collects all console output, including the "sound:" lines that LastSound and the Contains
    /// checks search.
    /// </summary>
    private readonly StringWriter m_output = new StringWriter();
    private GameManager m_game;

    /// <summary>
    /// A new scene after its first frame, with the random generator seeded so each run is the same.
    /// </summary>
    private void Begin(int seed)
    {
        // Output is redirected before Build, so lines written while the scene is built and during
        // its first frame are captured too.
        Console.SetOut(m_output);
        m_game = Program.Build();
        Program.Frame();
        // The seed is set after Build and the first Frame, so any randomness they use is not fixed
        // by it. Only later frames draw from the seeded sequence.
        UnityEngine.Random.seed = seed;
    }

    private void Run(params string[] commands)
    {
        foreach (string command in commands)
        {
            // Every command must return true. The command text is the assertion's message, so a
            // failure names the command that was refused.
            Assert.True(Program.Command(command), command);
        }
    }

    private void Play(int seed)
    {
        Begin(seed);
        // In TheShipBreaksUpAndTheAstronautLands the run is Loaded 10.5 seconds after the click,
        // breaking up by 14.2 and landing at 19.7. Waiting 23.2 seconds therefore ends after the
        // landing, and the next line checks that play has begun.
        Run("click 512 384", "wait 23.2");
        Assert.Equal(GameManager.STATE.GamePlay, m_game.State);
    }

    private string LastSound()
    {
        // The match is trimmed so a trailing '\r' from a "\r\n" line break does not spoil
        // equality. Last throws if no sound line was written.
        return m_output.ToString().Split('\n').Last(l => l.StartsWith("sound:")).Trim();
    }

    private static List<GameObject> Active(string name)
    {
        // This is a prefix match, so "Piece" finds "Piece 0" and "Green" finds "Green Plant".
        // Deactivated objects are left out.
        return Engine.objects.Where(o => o.activeSelf && o.name.StartsWith(name)).ToList();
    }

    private Planet PlanetScript
    {
        get { return m_game.m_planet.GetComponent<Planet>(); }
    }

    private Transform Astronaut
    {
        // Index 0 throws when no astronaut is active, so use this only while one is in the scene.
        get { return Active("Astronaut")[0].transform; }
    }

    /// <summary>
    /// The command at the pixel that shows the planet's collider in the direction of a planet-local point.
    /// </summary>
    private string At(string command, Vector3 local)
    {
        Transform planet = m_game.m_planet.transform;
        // Normalizing puts the point on the unit sphere around the planet's centre, turned into
        // world space. Subtracting (0,0,-5) gives its position relative to (0,0,-5), which is used
        // as the camera.
        Vector3 seen = planet.position + planet.rotation * Vector3.Normalize(local) - new Vector3(0, 0, -5);
        // 384 / tan(30°) ≈ 665 pixels per unit at depth 1, a 60° vertical view over 768 rows,
        // divided by depth. Unrotated at the origin, local (1,0,0) gives seen (1,0,5), a scale of
        // about 133, and pixel x ≈ 645.
        float scale = 384 / MathF.Tan(MathF.PI / 6) / seen.z;
        // InvariantCulture keeps '.' as the decimal mark, and F0 rounds each coordinate to a whole
        // pixel.
        return string.Format(CultureInfo.InvariantCulture, "{0} {1:F0} {2:F0}", command, 512 + seen.x * scale, 384 + seen.y * scale);
    }

    [Fact]
    public void StartShowsTheMenu()
    {
        Begin(1);
        Run("wait 1");
        Assert.Equal(GameManager.STATE.Menu, m_game.State);
        Assert.Contains("sound: Main Camera plays menu music", m_output.ToString());
        Assert.True(m_game.m_shipParticles.isPlaying);
        // The star field's texture offset follows Time.time to within 1e-3, so it scrolls one unit
        // per second.
        Assert.Equal(Time.time, m_game.m_starFieldPlane.material.mainTextureOffset.x, 1e-3);
        Assert.True(m_game.m_menuPlane.enabled);
    }

    [Fact]
    public void ClickStartsARun()
    {
        Begin(3);
        Run("click 512 384");
        // The state changes on the click itself, before any wait.
        Assert.Equal(GameManager.STATE.MenuTransitionOut, m_game.State);
        Run("wait 2.5");
        // After 2.5 seconds the ship is near x 10; by 7.6 seconds it is back near 0.
        Assert.Equal(10, m_game.m_ship.transform.position.x, 0.5);
        Run("wait 2.6");
        Assert.Equal(GameManager.STATE.Loading, m_game.State);
        Assert.False(m_game.m_menuPlane.enabled);
        Assert.Contains("sound: Main Camera plays game track 1", m_output.ToString());
        Run("wait 2.5");
        Assert.Equal(0, m_game.m_ship.transform.position.x, 0.5);
        Run("wait 1.6");
        Assert.Equal(GameManager.STATE.Loaded, m_game.State);
        Assert.InRange(Active("Piece").Count, 1, 5);
        Assert.InRange(Active("Green Plant").Count, 2, 3);
        Assert.Single(Active("Astronaut"));
        Assert.Equal(4, Active("Alien").Count);
    }

    [Fact]
    public void TheShipBreaksUpAndTheAstronautLands()
    {
        Begin(3);
        Run("click 512 384", "wait 10.5");
        Assert.Equal(GameManager.STATE.Loaded, m_game.State);
        Assert.True(m_game.m_dialogQuad.renderer.enabled);
        Assert.Equal("now what", m_game.m_dialogQuad.renderer.material.mainTexture.name);
        // The shaken ship's x axis is sampled, and 0.1 seconds later it must point differently,
        // which shows the rotation changes from frame to frame.
        Vector3 shaken = m_game.m_shakeyShip.rotation * new Vector3(1, 0, 0);
        Run("wait 0.1");
        Assert.NotEqual(shaken.x, (m_game.m_shakeyShip.rotation * new Vector3(1, 0, 0)).x);

        Run("wait 3.6");
        Assert.Equal(GameManager.STATE.ShipBreakingUp, m_game.State);
        Assert.False(m_game.m_dialogQuad.renderer.enabled);
        Assert.False(m_game.m_shipParticles.isPlaying);
        Assert.True(m_game.m_breakingShipParticles.isPlaying);
        Vector3 breaking = m_game.m_breakingShip.transform.position;
        Run("wait 3.5");
        Assert.False(m_game.m_breakingShipParticles.isPlaying);
        // Over 3.5 seconds the breaking ship must move more than 0.5 units.
        Assert.True(Vector3.Distance(breaking, m_game.m_breakingShip.transform.position) > 0.5f);

        Run("wait 2");
        Assert.Equal(GameManager.STATE.AstronautLanding, m_game.State);
        // Midway through the landing the planet sits below its resting height of 0, which it
        // reaches once play begins.
        Assert.InRange(m_game.m_planet.transform.position.y, -2.9f, -0.1f);
        Run("wait 4");
        Assert.Equal(GameManager.STATE.GamePlay, m_game.State);
        Assert.Equal(0, m_game.m_planet.transform.position.y, 1e-3);
        Assert.Equal("sound: Main Camera plays game track 0", LastSound());
        Assert.Equal(1, m_game.audio.volume);
        // GUI.drawn lists one "missing piece i" per active piece, in index order from 0.
        Assert.Equal(Enumerable.Range(0, Active("Piece").Count).Select(i => "missing piece " + i), GUI.drawn.Select(t => t.name));
    }

    [Fact]
    public void ThePlanetIsShapedAndPlantedByItsNoise()
    {
        // Each seed is paired with the planet type it yields, so all four types are covered.
        foreach ((int seed, int type) in new[] { (1, 0), (0, 1), (9, 2), (8, 3) })
        {
            Begin(seed);
            Run("click 512 384", "wait 9.1");
            Assert.Equal(type, PlanetScript.m_planetType);
            Mesh mesh = m_game.m_planet.GetComponent<MeshFilter>().mesh;
            Vector3[] vertices = mesh.vertices;
            Color[] colours = mesh.colors;
            float[] radii = vertices.Select(v => Vector3.Magnitude(v)).ToArray();
            // These are the indices of the lowest and highest vertices. The next line requires at
            // least 0.05 of relief between them.
            int low = Array.IndexOf(radii, radii.Min()), high = Array.IndexOf(radii, radii.Max());
            Assert.True(radii[high] - radii[low] > 0.05f);
            for (int i = 0; i < vertices.Length; i++)
            {
                // Each vertex's radius equals GetHeight in its own direction, so the mesh lies on
                // the height surface.
                Assert.Equal(radii[i], PlanetScript.GetHeight(vertices[i]), 1e-4);
                // The colour moves from the lowest vertex's to the highest's with the radius.
                float t = (radii[i] - radii[low]) / (radii[high] - radii[low]);
                Assert.NotEqual(colours[low].g, colours[high].g);
                // For example, if the lowest vertex's green is 0.2 and the highest's is 0.8, a
                // vertex halfway up (t 0.5) must have green 0.5.
                Assert.Equal(colours[low].g + (colours[high].g - colours[low].g) * t, colours[i].g, 1e-3);
            }

            List<GameObject> green = Active("Green Plant"), purple = Active("Purple Plant");
            // Only type 0 has green plants, two or three of them. Only type 1 has purple plants,
            // also two or three, and types 2 and 3 have neither.
            Assert.InRange(green.Count, type == 0 ? 2 : 0, type == 0 ? 3 : 0);
            Assert.InRange(purple.Count, type == 1 ? 2 : 0, type == 1 ? 3 : 0);
            foreach (GameObject go in Active("Astronaut").Concat(Active("Alien")).Concat(green).Concat(purple))
            {
                // The astronaut, aliens and plants stand exactly on the surface.
                Assert.Equal(PlanetScript.GetHeight(go.transform.localPosition), Vector3.Magnitude(go.transform.localPosition), 1e-4);
            }
            foreach (GameObject piece in Active("Piece"))
            {
                // Pieces float 0.05 above the surface.
                Assert.Equal(PlanetScript.GetHeight(piece.transform.localPosition) + 0.05f, Vector3.Magnitude(piece.transform.localPosition), 1e-4);
            }
        }
    }

    [Fact]
    public void ADragOrASwipeTurnsThePlanet()
    {
        Play(2);
        Vector3 standing = Astronaut.localPosition;
        // A release 40 pixels from the press turns the planet 40 degrees and does not walk.
        Run("drag 600 384 560 384", "wait 0.5");
        // The turn is measured as the angle between the planet's rotated x axis and the world x
        // axis.
        Assert.Equal(40, Vector3.Angle(m_game.m_planet.transform.rotation * new Vector3(1, 0, 0), new Vector3(1, 0, 0)), 1.0);
        Assert.Equal(0, Vector3.Angle(standing, Astronaut.localPosition), 1.0);
        // A swipe over the same 40 pixels adds another 40 degrees with no wait, for 80 in all.
        Run("swipe 600 384 560 384");
        Assert.Equal(80, Vector3.Angle(m_game.m_planet.transform.rotation * new Vector3(1, 0, 0), new Vector3(1, 0, 0)), 1.0);
    }

    [Fact]
    public void AClickOrATapOnThePlanetWalksTheAstronautThere()
    {
        Play(2);
        Vector3 target = new Vector3(0.8f, 0.3f, -0.5f);
        // Within 0.5 seconds the astronaut must stand within 2.5 degrees of the clicked direction.
        Run(At("click", target), "wait 0.5");
        Assert.True(Vector3.Angle(target, Astronaut.localPosition) < 2.5f);

        Vector3 standing = Astronaut.localPosition;
        // At depth 5 the unit sphere spans about 133 pixels around (512, 384), so (100, 100)
        // misses the planet and the astronaut stays put.
        Run("click 100 100", "wait 0.5");
        Assert.Equal(0, Vector3.Angle(standing, Astronaut.localPosition), 1.0);

        target = new Vector3(-0.6f, 0.5f, -0.6f);
        Run(At("tap", target), "wait 0.5");
        Assert.True(Vector3.Angle(target, Astronaut.localPosition) < 2.5f);
        Assert.Equal(GameManager.STATE.GamePlay, m_game.State);
    }

    [Fact]
    public void WalkingToAPieceCollectsIt()
    {
        Play(9);
        // The click targets the piece's own direction, which walks the astronaut onto it.
        Run(At("click", Active("Piece 0")[0].transform.localPosition), "wait 0.5");
        Assert.Empty(Active("Piece 0"));
        Assert.Contains("sound: Main Camera plays once collect", m_output.ToString());
        Assert.Equal(GameManager.STATE.GamePlay, m_game.State);
        Assert.Equal(new[] { "found piece 0", "missing piece 1", "missing piece 2" }, GUI.drawn.Select(t => t.name));
    }

    [Fact]
    public void AliensPatrolChaseAndEatTheAstronaut()
    {
        Play(2);
        Alien[] aliens = Active("Alien").Select(o => o.GetComponent<Alien>()).ToArray();
        // The patrol end points are copied before any time passes.
        Vector3[] ends = aliens.Select(a => a.m_end).ToArray();
        Run("wait 1");
        for (int i = 0; i < aliens.Length; i++)
        {
            // After one second, each alien's start points where its end did before.
            Assert.Equal(0, Vector3.Angle(ends[i], aliens[i].m_start), 1e-3);
        }

        // The third alien patrols in the plane x 0; the astronaut stands 6 degrees off its path.
        Run(At("click", new Vector3(0.1f, -0.38f, -0.92f)), "wait 1.5");
        Assert.Equal(GameManager.STATE.Eaten, m_game.State);
        // The third alien has left the plane x 0 toward the astronaut, who is on the positive x
        // side.
        Assert.True(aliens[2].transform.localPosition.x > 0.01f);
        Assert.Contains("sound: Main Camera plays alien eat (loop)", m_output.ToString());

        Run("wait 2.5");
        Assert.Equal(GameManager.STATE.EatenLost, m_game.State);
        Assert.True(m_game.m_loseQuad.renderer.enabled);
        Run("tap 512 384");
        Assert.Equal(GameManager.STATE.Menu, m_game.State);
        Assert.False(m_game.m_loseQuad.renderer.enabled);
        // Returning to the menu deactivates the pieces, plants, aliens and astronaut.
        Assert.Empty(Active("Piece").Concat(Active("Green")).Concat(Active("Alien")).Concat(Active("Astronaut")));
        Assert.Equal("sound: Main Camera plays menu music (loop)", LastSound());
    }

    [Fact]
    public void FindingAllPiecesTakesOffToTheNextPlanet()
    {
        // With seed 42, collecting piece 0 completes the set and begins take-off.
        Play(42);
        Run(At("click", Active("Piece 0")[0].transform.localPosition), "wait 0.2");
        Assert.Equal(GameManager.STATE.TakingOff, m_game.State);
        Assert.True(m_game.m_tinyShipParticles.isPlaying);
        Run("wait 2");
        // The small ship rises more than one unit above the astronaut and stays directly above it
        // in x.
        Assert.True(m_game.m_tinyShip.position.y > Astronaut.position.y + 1);
        Assert.Equal(Astronaut.position.x, m_game.m_tinyShip.position.x, 1e-3);
        Assert.True(m_game.m_planet.transform.position.y < -1);

        Run("wait 2");
        Assert.Equal(GameManager.STATE.Loading, m_game.State);
        Assert.Empty(Active("Astronaut"));
        Run("wait 5.2");
        Assert.Equal(GameManager.STATE.Loaded, m_game.State);
        // The planet that follows opens with a dialog texture whose name starts with "dialog ".
        Assert.StartsWith("dialog ", m_game.m_dialogQuad.renderer.material.mainTexture.name);
    }

    [Fact]
    public void TheDebugSphereBounces()
    {
        Begin(1);
        Run("wait 1.3");
        // The debug sphere's height is ten times |sin(time)|.
        Assert.Equal(MathF.Abs(MathF.Sin(Time.time)) * 10, m_game.m_debugSphere.transform.position.y, 1e-4);
    }

    [Fact]
    public void NoiseStaysInRangeAndIsZeroOnTheLattice()
    {
        // Planet's four presets: frequency, octaves, lacunarity, persistence.
        (float, int, float, float)[] presets = { (1f, 6, 2f, 0.5f), (1f, 4, 4f, 0.5f), (1f, 6, 2f, 0.25f), (0.75f, 3, 3f, 0.2f) };
        // The fixed seed gives the same 2000 points per preset on every run.
        System.Random random = new System.Random(5);
        foreach ((float frequency, int octaves, float lacunarity, float persistence) in presets)
        {
            for (int i = 0; i < 2000; i++)
            {
                // Each coordinate is drawn from [-100, 100).
                Vector3 point = new Vector3((float)random.NextDouble() * 200 - 100, (float)random.NextDouble() * 200 - 100, (float)random.NextDouble() * 200 - 100);
                float noise = Noise.Sum(Noise.Perlin3D, point, frequency, octaves, lacunarity, persistence);
                Assert.InRange(noise, -1f, 1f);
                // A second call with the same input must give the identical value.
                Assert.Equal(noise, Noise.Sum(Noise.Perlin3D, point, frequency, octaves, lacunarity, persistence));
            }
        }
        // With frequency 1, integer coordinates are lattice points, where the noise is 0.
        Assert.Equal(0, Noise.Perlin3D(new Vector3(3, -7, 12), 1));
        // With frequency 2 this point scales to (3, -4, 1), which is also a lattice point.
        Assert.Equal(0, Noise.Perlin3D(new Vector3(1.5f, -2, 0.5f), 2));
    }
}
