/*
 * Deforms a sphere mesh into a random planetoid and colours its vertices by height. Start fills
 * four preset noise and colour settings, seeds the random generator and calls Generate. Generate
 * picks a preset, copies it into settings and records the current time as a noise offset, then
 * pushes each vertex in or out by summed Perlin noise. GetHeight repeats that sampling with the
 * same settings and offset, so it only matches the mesh after Generate has run.
 */
using UnityEngine;
using static Noise;
using System;

public enum PlanetType {
	Planet,
	AlienPlanet,
	Moon,
	Asteroid
}

public class Planet : MonoBehaviour {


	/// <summary>
	/// One preset: noise parameters passed to Noise.Sum, a radius scale for the noise, and the
	/// colours for the lowest and highest terrain.
	/// </summary>
	private struct PlanetoidSettings {
		public float chance;

		public float frequency;

        // How many iterations in the noise function
        public int octaves;

        // Control the "noisyness" of the noise
		public float lacunarity;

        public float persistence;

        // Changes the height of the mountains/depths of dips
		public float offset;

		public Color lowColour;
		public Color highColour;
	}



	/// <summary>
	/// Copy of the chosen preset; because it is a struct, later edits to planetoids leave it
	/// unchanged.
	/// </summary>
	private PlanetoidSettings settings;

	/// <summary>
	/// Game time at the last Generate, added to every sample point so each generation reads a
	/// different region of the noise.
	/// </summary>
	private float m_generationTime;
    public int m_planetType;

	public float m_frequency = 3f;

	private PlanetoidSettings[] planetoids = new PlanetoidSettings[4];

	public int m_octaves = 6;

	public float m_lacunarity = 2f;

	public float m_persistence = 0.5f;

	public float m_offsetScale = 1f;

	public Color m_low = Color.gray;
	public Color m_high = Color.blue;



	void Start()
	{
		this.planetoids[0].chance = 0.4f;
		this.planetoids[2].chance = 0.7f;
		this.planetoids[1].chance = 0.9f;
		this.planetoids[3].chance = 1f;
		this.planetoids[0].frequency = 1f;
        this.planetoids[0].octaves = 6;
        this.planetoids[0].lacunarity = 2f;
		this.planetoids[0].persistence = 0.5f;
        this.planetoids[0].offset = 0.25f;
        this.planetoids[0].lowColour = new Color(198f / 255, 225f / 255, 104f / 255);
        this.planetoids[0].highColour = new Color(20f / 255, 99f / 255, 37f / 255);
        this.planetoids[2].frequency = 1f;
        this.planetoids[2].octaves = 4;
        this.planetoids[2].lacunarity = 4f;
        this.planetoids[2].persistence = 0.5f;
        this.planetoids[2].offset = 0.15f;
        this.planetoids[2].lowColour = new Color(51f / 255, 51f / 255, 51f / 255);
        this.planetoids[2].highColour = new Color(0.5f, 0.5f, 0.5f);
        this.planetoids[1].frequency = 1f;
        this.planetoids[1].octaves = 6;
        this.planetoids[1].lacunarity = 2f;
        this.planetoids[1].persistence = 0.25f;
        this.planetoids[1].offset = 0.2f;
        this.planetoids[1].lowColour = new Color(90f / 255f, 6f / 255, 88f / 255);
        this.planetoids[1].highColour = new Color(100f / 255, 81f / 255, 200f / 255);
        this.planetoids[3].frequency = 3f / 4;
        this.planetoids[3].octaves = 3;
        this.planetoids[3].lacunarity = 3f;
        this.planetoids[3].persistence = 0.2f;
        this.planetoids[3].offset = 1f;
        this.planetoids[3].lowColour = new Color(58f / 255, 62f / 255, 24f / 255);
        this.planetoids[3].highColour = new Color(101f / 255, 85f / 255, 51f / 255);
        // Seeding from real time makes each run produce a different planet.
        UnityEngine.Random.seed = (int)((Time.realtimeSinceStartup * 5000f));
        this.Generate();
    }

	/// <summary>
	/// Returns the surface radius along a direction, e.g. noise 0.4 with offset 0.25 gives 1 + 0.1
	/// = 1.1.
	/// </summary>
	public float GetHeight(Vector3 position) {
		Vector3 point = Vector3.Normalize(position);
		Vector3 offset = new Vector3(m_generationTime, m_generationTime, m_generationTime);
		float noise = Noise.Sum(new NoiseMethod(Noise.Perlin3D), point + offset,
			settings.frequency, settings.octaves, settings.lacunarity, settings.persistence);

		return Vector3.Magnitude(point * (1f + noise* settings.offset));
	}

	public void Generate() {
		// Each chance is a running total, so the preset with the lowest chance above the roll is picked.
		float roll = UnityEngine.Random.value;
		m_planetType = planetoids.Length - 1;
		for (int p = 0; p < planetoids.Length; p++) {
			if (roll < planetoids[p].chance && planetoids[p].chance < planetoids[m_planetType].chance) {
				m_planetType = p;
			}
		}
		this.settings = this.planetoids[m_planetType];
		m_generationTime = Time.time;

        // Both mesh and vertices hand back copies, so the results are written back below.
        Mesh mesh = this.gameObject.GetComponent<MeshFilter>().mesh;
		Vector3[] vertices = mesh.vertices;

		Color[] colours = new Color[vertices.Length];

		Vector3 offset = new Vector3(m_generationTime, m_generationTime, m_generationTime);

		for (int i = 0; i < vertices.Length; i++) {
			// Normalising discards the original radius, so the result depends only on direction.
			Vector3 point = Vector3.Normalize(vertices[i]);

			float noise = Noise.Sum(new NoiseMethod(Noise.Perlin3D), point + offset, settings.frequency, settings.octaves,
				settings.lacunarity, settings.persistence);

			//Adds the offset between the min and max values for the sum of the noise function to offset the magnitude.
			point *= (1f + noise * settings.offset);

			// Noise of -1 gives lowColour, 0 the midpoint and 1 highColour.
			colours[i] = Color.Lerp(settings.lowColour, settings.highColour, 
				noise * 0.5f + 0.5f);

			vertices[i] = point;
		}

		mesh.colors = colours;
		mesh.vertices = vertices;
		// Bounds are refreshed so culling uses the deformed extent.
		mesh.RecalculateBounds();
	}
}
