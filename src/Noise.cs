/*
 * Defines the noise signature, point and frequency to value, and two noise kinds, and holds the
 * Perlin noise and the octave sum that Planet samples.
 */
using UnityEngine;

public delegate float NoiseMethod(Vector3 point, float frequency);

public enum NoiseMethodType {
	Value,
	Perlin
}

public static class Noise {

	/// <summary>
	/// 3-D gradient noise of point * frequency: smooth, about -1 to 1, and 0 on the integer lattice.
	/// </summary>
	public static float Perlin3D(Vector3 point, float frequency) {
		point = point * frequency;
		int x = (int)System.Math.Floor(point.x);
		int y = (int)System.Math.Floor(point.y);
		int z = (int)System.Math.Floor(point.z);
		float tx = point.x - x, ty = point.y - y, tz = point.z - z;
		float sx = Smooth(tx), sy = Smooth(ty), sz = Smooth(tz);

		float y0z0 = Lerp(Gradient(x, y, z, tx, ty, tz), Gradient(x + 1, y, z, tx - 1, ty, tz), sx);
		float y1z0 = Lerp(Gradient(x, y + 1, z, tx, ty - 1, tz), Gradient(x + 1, y + 1, z, tx - 1, ty - 1, tz), sx);
		float y0z1 = Lerp(Gradient(x, y, z + 1, tx, ty, tz - 1), Gradient(x + 1, y, z + 1, tx - 1, ty, tz - 1), sx);
		float y1z1 = Lerp(Gradient(x, y + 1, z + 1, tx, ty - 1, tz - 1), Gradient(x + 1, y + 1, z + 1, tx - 1, ty - 1, tz - 1), sx);

		// The gradients are 1.414 long and unit-gradient noise stays within 0.866, so this scale
		// keeps the result within -1 to 1.
		return Lerp(Lerp(y0z0, y1z0, sy), Lerp(y0z1, y1z1, sy), sz) * 0.8165f;
	}

	/// <summary>
	/// Octaves of method, the frequency multiplied by lacunarity and the amplitude by persistence
	/// from one to the next, divided by the sum of the amplitudes so it keeps the method's range.
	/// </summary>
	public static float Sum(NoiseMethod method, Vector3 point, float frequency, int octaves, float lacunarity, float persistence) {
		float sum = method(point, frequency);
		float amplitude = 1f;
		float range = 1f;
		for (int o = 1; o < octaves; o++) {
			frequency *= lacunarity;
			amplitude *= persistence;
			range += amplitude;
			sum += method(point, frequency) * amplitude;
		}
		return sum / range;
	}

	// Dot product of the offset from a lattice corner with one of the twelve cube-edge gradients,
	// picked by a hash of the corner.
	private static float Gradient(int x, int y, int z, float tx, float ty, float tz) {
		int hash = x * 73856093 ^ y * 19349663 ^ z * 83492791;
		hash = (hash ^ (hash >> 13)) * 1274126177;
		hash = (hash ^ (hash >> 16)) & 15;
		float u = hash < 8 ? tx : ty;
		float v = hash < 4 ? ty : (hash == 12 || hash == 14 ? tx : tz);
		return ((hash & 1) == 0 ? u : -u) + ((hash & 2) == 0 ? v : -v);
	}

	private static float Smooth(float t) {
		return t * t * t * (t * (t * 6f - 15f) + 10f);
	}

	private static float Lerp(float a, float b, float t) {
		return a + (b - a) * t;
	}
}
