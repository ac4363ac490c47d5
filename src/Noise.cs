/*
 * Defines the noise signature, point and frequency to value, and two noise kinds.
 */
using UnityEngine;

public delegate float NoiseMethod(Vector3 point, float frequency);

public enum NoiseMethodType {
	Value,
	Perlin
}
