/*
 * Static pseudo-random generator shared by all callers. Setting seed fills a 250-entry table. Each
 * draw replaces the current entry with its XOR against the entry 103 places further on, wrapping
 * around, then advances cyclically. value, valueInt and Range all derive from a draw with its sign
 * bit cleared.
 */
using System;
using UnityEngine;

public class SimpleRandom
{
	public static float value
	{
		get
		{
			int x = randomPositive();
			return x / (int.MaxValue + 1.0f);
		}
	}

	public static int valueInt
	{
		get
		{
			int x = randomPositive();
			return x;
		}
	}
	
	static int count = 0;
	public static int seed
	{
		set
		{
			Init(value);
			count = 0;
		}
	}

	internal static int Range (int min, int maxExclusive)
	{
		var a = Mathf.Min(min, maxExclusive);
		var b = Mathf.Max(min, maxExclusive);
		// Bounds given in reverse are swapped. Range(2, 5) yields 2, 3 or 4 from the draw modulo
		// 3.
		int x = randomPositive() % (b - a) + a;
		return x;
	}

	internal static float Range (float min, float max)
	{
		float t = value;
		var a = Mathf.Min(min, max);
		var b = Mathf.Max(min, max);
		return a + t * (b - a);
	}

	static int[] r250_buffer = new int[250];
	static int r250_index = 0;

	static void Init(int seed)
	{
		int k = 246267631;
		int num = 250;
		int i = seed;
		while (num-- > 0)
		{
			r250_buffer[num] = i;
			i = i << 7 ^ ((i >> 25) + k);
			k = (k << 7) ^ ((k >> 25) + 246267631);
		}
		r250_index = 0;
	}

	static int random()
	{
		int i = r250_index;
		int j = i - 147;
		if(j < 0) j = i + 103;
		int num = r250_buffer[j] ^ r250_buffer[i];
		r250_buffer[i] = num;
		i = i != 249 ? i + 1 : 0;
		r250_index = i;
		count ++;
		return num;
	}

	static int randomPositive()
	{
		return random() & int.MaxValue;
	}
}
