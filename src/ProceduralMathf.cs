/*
 * Deterministic pseudo-random values driven by a float input.
 */
using UnityEngine;

public static class ProceduralMathf
{	
	public static float SeededRandom(float min, float max,float t)
	{
		// The same t always gives the same result.
		float value = Mathf.Abs(Mathf.Sin(t * 321.32f))%1;
		float range = max-min;
		value *= range;
		value += min;

		return value;
	}
	
}
