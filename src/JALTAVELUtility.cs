/*
 * Static helpers shared across the game: formatting for distances, times, credits and names, plus
 * vector and spline math, decibel conversion and Unix timestamps, plus scene and debug-drawing
 * utilities. The methods are independent, except that FormatCredits relies on a lazily built
 * number format and EvaluateSpline builds on EvaluateHermite.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Globalization;

public class JALTAVELUtility
{
	static NumberFormatInfo s_numberFormat;
	
	/// <summary>
	/// Formats the distance into 123.4m
	/// </summary>
	/// <returns>The distance1.</returns>
	/// <param name="distance">Distance.</param>
	internal static string FormatDistance1 (float distance)
	{
		return string.Format("{0:0.0}", distance);
	}
	
	/// <summary>
	/// Formats the distance into 123m
	/// </summary>
	/// <returns>The distance2.</returns>
	/// <param name="distance">Distance.</param>
	internal static string FormatDistance2 (float distance)
	{
		// The cast truncates, so 12.9 shows as 12.
		return string.Format("{0:0}", (int)distance);
	}

	/// <summary>
	/// Formats the time.
	/// </summary>
	/// <returns>The time1.</returns>
	/// <param name="origTime">Orig time.</param>
	internal static string FormatTime1 (float origTime)
	{
		// Example: 75.5 s gives 1 minute, 15 seconds and 50 hundredths, shown as 1:15.50. Minutes
		// are not padded.
		if(origTime < 0) return "--:--:--";
		var time = origTime;
		var minutes = (int)Mathf.Floor (time / 60f);
		time -= minutes * 60f;
		var seconds = (int)Mathf.Floor (time);
		time -= seconds;
		var cents = (int)Mathf.Floor (time * 100f);
		
		var res = string.Format ("{0:0}:{1:00}.{2:00}", minutes, seconds, cents);
		return res;
	}

	/// <summary>
	/// Formats the time.
	/// </summary>
	/// <returns>The time2.</returns>
	/// <param name="origTime">Orig time.</param>
	internal static string FormatTime2 (float origTime)
	{
		// Example: 90061 s splits into 1 day, 1 hour, 1 minute and 1 second, shown as 01:01:01:01.
		if(origTime < 0) return "--:--:--:--";
		var time = origTime;
		var days = (int)Mathf.Floor (time / 86400f);
		time -= days * 86400f;
		var hours = (int)Mathf.Floor (time/3600f);
		time -= hours * 3600f;
		var minutes = (int)Mathf.Floor (time / 60f);
		time -= minutes * 60f;
		var seconds = (int)Mathf.Floor (time);
		
		var res = string.Format ("{0:00}:{1:00}:{2:00}:{3:00}", days, hours, minutes, seconds);
		return res;
	}

	/// <summary>
	/// Formats the time.
	/// </summary>
	/// <returns>The time3.</returns>
	/// <param name="origTime">Orig time.</param>
	internal static string FormatTime3 (float origTime)
	{
		// Minutes are not wrapped into hours, so 3725 s shows as 62:05.
		if(origTime < 0) return "--:--:--:--";
		var time = origTime;
		var minutes = (int)Mathf.Floor (time / 60f);
		time -= minutes * 60f;
		var seconds = (int)Mathf.Floor (time);
		
		var res = string.Format ("{0:00}:{1:00}", minutes, seconds);
		return res;
	}
	
	/// <summary>
	/// Formats the time.
	/// </summary>
	/// <returns>The time2.</returns>
	/// <param name="origTime">Orig time.</param>
	internal static string FormatTime2 (TimeSpan span)
	{
		var origTime = (float)span.TotalSeconds;
		return FormatTime2 (origTime);
	}
	
	internal static Vector3 ReplaceNormalVector(Vector3 vel, Vector3 up, float upVel, float clampSide)
	{
		// side step in relation to up
		var inNormal = Vector3.Dot(up, vel) * up;
		// With up (0,1,0) and vel (3,5,4), the (0,5,0) part is removed. The sideways (3,0,4), of
		// length 5, is clamped to 2.5, giving (1.5,0,2), and upVel 2 makes the result (1.5,2,2).
		var dirVec = Vector3.ClampMagnitude(vel - inNormal, clampSide);
		
		// new up step calc
		var newUpVec = up * upVel;
		
		// final force
		return newUpVec + dirVec;
	}

	/// <summary>
	/// Returns the point on the infinite line through a and b whose z equals depth, so k may fall
	/// outside 0 to 1. With a.z 0, b.z 10 and depth 5, the result is the midpoint.
	/// </summary>
	internal static Vector3 IntersectWithZPlane (Vector3 a, Vector3 b, int depth)
	{
		var da = depth - a.z;
		var db = b.z - a.z;
		if(Mathf.Abs(db) < 0.0001f)
		{
			Debug.LogWarning("Almost linear line...");
			return a;
		}
		float k = da / db;
		return a + (b - a) * k;
	}
	
	static void EnsureNumberFormat ()
	{
		// Invariant culture with a space as the thousands separator and no decimals, so
		// FormatCredits(1234567) gives 1 234 567.
		if(s_numberFormat == null) {
			s_numberFormat = CultureInfo.InvariantCulture.NumberFormat.Clone() as NumberFormatInfo;
			s_numberFormat.NumberGroupSeparator = " ";
			s_numberFormat.NumberDecimalDigits = 0;
		}
	}

	internal static string FormatCredits (int p)
	{
		EnsureNumberFormat ();
		return p.ToString("n", s_numberFormat);
	}

	public static float ConvertDecibelsToIntensity(float db)
	{
		return Mathf.Pow(10, db / 20);
	}

	public static float ConvertIntensityToDecibels(float intensity)
	{
		// The cutoff agrees with the formula, since 20·log10(0.0001) is -80, and it keeps zero or
		// negative input away from Log10.
		if(intensity < 0.0001f) return -80f;
		return 20 * Mathf.Log10(intensity);
	}

	public static string GetFullName(Transform t)
	{
		if(t.parent)
		{
			return GetFullName(t.parent) + "/" + t.name;
		}
		return t.name;
	}

	/// <summary>
	/// Cubic Hermite basis: t = 0 gives p0 and t = 1 gives p1, with m0 and m1 as the end tangents.
	/// </summary>
	public static Vector3 EvaluateHermite(Vector3 p0, Vector3 m0, Vector3 p1, Vector3 m1, float t)
	{
		var t2 = t * t;
		var t3 = t2 * t;
		return  (2 * t3 - 3 * t2 + 1) * p0 + (t3 - 2 * t2 + t) * m0 + (- 2 * t3 + 3 * t2) * p1 + (t3 - t2) * m1;
	}

	internal static Vector3 EvaluateSpline (List<Vector3> controlPoints, float alpha)
	{
		var len = controlPoints.Count;
		if(len == 0) return Vector3.zero;
		if(len == 1) return controlPoints[0];

		// alpha spans all len - 1 segments. With 5 points, alpha 0.6 gives segment 2 at t 0.4, and
		// alpha 1 is clamped to segment 3 at t 1, the last point.
		var floatIdx = (len - 1) * alpha;
		var splineIdx = (int)Mathf.Floor(floatIdx);
		var t = floatIdx - splineIdx;
		if(splineIdx > len - 2)
		{
			splineIdx = len - 2;
			t = 1;
		}
		var a = controlPoints[splineIdx];
		var b = controlPoints[splineIdx + 1];
		var isLast = splineIdx == len - 2;
		var q = isLast ? b : controlPoints[splineIdx + 2];
		var isFirst = splineIdx == 0;
		var p = isFirst ? a : controlPoints[splineIdx - 1];

		// Interior tangents are half the difference between the neighbours on each side,
		// Catmull-Rom style. On the first and last segments the outer tangent is the segment's own
		// chord.
		Vector3 ta = Vector3.zero, tb = Vector3.zero;
		if(splineIdx == 0)
		{
			ta = b - a;
			tb = 0.5f * (q - a);
		}
		else if(isLast)
		{
			ta = 0.5f * (b - p);
			tb = b - a;
		}
		else
		{
			ta = 0.5f * (b - p);
			tb = 0.5f * (q - a);
		}

		return EvaluateHermite(a, ta, b, tb, t);
	}

	internal static int GetTimeStamp ()
	{
		// Seconds since the Unix epoch in UTC, truncated to an int. TimestampToDate adds such a
		// count back onto the epoch.
		var span = DateTime.UtcNow - new DateTime(1970, 1, 1);
		var result = (int)span.TotalSeconds;
		return result;
	}

	internal static DateTime TimestampToDate (int p)
	{
		return new DateTime(1970,1,1) + new TimeSpan(0,0,p);
	}

	/// <summary>
	/// Keeps the first and last words and as many middle words, in order, as fit, stopping at the
	/// first one that does not; the decrement of availLen reserves the space before the last word.
	/// Names of one or two words are cut hard. Example with maxLen 13: "one two three four" leaves
	/// 5 characters, "two" fits, "three" does not, giving "one two four".
	/// </summary>
	internal static string FormatName (string name, int maxLen)
	{
		if(name.Length <= maxLen) return name;
		var tokens = name.Split(' ');
		if(tokens.Length <= 2) return name.Substring(0, maxLen);
		
		var availLen = maxLen;
		var resName = tokens[0] + " ";
		var c = tokens.Length;
		availLen -= tokens[0].Length;
		availLen -= tokens[c - 1].Length;
		availLen --;
		for(int i = 1; i < c - 1; i ++)
		{
			if(availLen >= tokens[i].Length + 1)
			{
				resName = resName + tokens[i] + " ";
				availLen -= tokens[i].Length + 1;
			}
			else break;
		}
		resName += tokens[c - 1];
		
		if(resName.Length > maxLen) return resName.Substring(0, maxLen);
		return resName;
	}
	
	internal static void DebugDrawCross (Vector3 pos, float scale, Color color)
	{
		Debug.DrawLine(pos + Vector3.right * scale, pos - Vector3.right * scale, color); 
		Debug.DrawLine(pos + Vector3.up * scale, pos - Vector3.up * scale, color); 
		Debug.DrawLine(pos + Vector3.forward * scale, pos - Vector3.forward * scale, color); 
	}
	
	internal static void DebugDrawCross (Vector3 pos, float scale, Color color, float duration)
	{
		Debug.DrawLine(pos + Vector3.right * scale, pos - Vector3.right * scale, color, duration); 
		Debug.DrawLine(pos + Vector3.up * scale, pos - Vector3.up * scale, color, duration); 
		Debug.DrawLine(pos + Vector3.forward * scale, pos - Vector3.forward * scale, color, duration); 
	}

	public static string GetISODate ()
	{
		return DateTime.Now.ToString ("yyyyMMdd");
	}

	public static List<T> FindInScene<T>() where T : Component
	{
		// FindObjectsOfTypeAll also returns inactive objects. Only those whose GameObject has no
		// hide flags are kept.
		var allObjects = Resources.FindObjectsOfTypeAll(typeof(T)) as T[];
		var results = new List<T>();
		foreach(var o in allObjects) {
			if(o.gameObject.hideFlags == 0) results.Add(o);
		}
		return results;
	}

// Yeah, not very pretty :(
	public static void SetActiveSafe (GameObject gameObject, bool enabled)
	{
		// An object is active in the hierarchy only if all its ancestors are, so every parent is
		// activated first, then the object and all its descendants. Disabling touches only the
		// object itself.
		if(enabled)
		{
			var t = gameObject.transform.parent;
			while(t != null)
			{
				t.gameObject.SetActive(true);
				t = t.parent;
			}
			SetActiveTrueRecursively(gameObject);
		}
		else gameObject.SetActive(false);
	}

	public static void SetActiveTrueRecursively(GameObject gameObject) 
	{
		gameObject.SetActive(true);
		var t = gameObject.transform;
		foreach(Transform child in t)
		{
			SetActiveTrueRecursively(child.gameObject);
		}
	}
}
