/*
 * Holds the clips, volumes, pitch ranges and distance range for a sound made of start, loop and
 * end parts, and hands them out with randomness applied. A start clip is picked at random from a
 * list, optionally steering away from a clip to avoid. Each pitch getter draws a new random pitch
 * per call.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundObject : ScriptableObject
{
	// Individual sounds that are chosen randomly as the start audio
	public List <AudioClip> m_startSounds;
	
	public AudioClip m_loopSound;
	
	public AudioClip m_endSound;
	
	[HideInInspector] public float m_volumeStart = 1.0f;
	[HideInInspector] public float m_volumeLoop = 1.0f;
	[HideInInspector] public float m_volumeEnd = 1.0f;
	
	/// <summary>
	/// x is the base pitch and y the spread in octaves: the result is x times 2 to a random power
	/// in [-y, y], so (1, 1) gives 0.5 to 2 and the default (1, 0) always gives 1.
	/// </summary>
	public Vector2 m_pitchStart = Vector2.right;
	public Vector2 m_pitchLoop = Vector2.right;
	public Vector2 m_pitchEnd = Vector2.right;

	public float m_minDist = 1.0f;
	public float m_maxDist = 30.0f;

	internal AudioClip GetRandomStartSound()
	{
		// A null or empty list gives null, and a single entry is returned without a random draw.
		if (m_startSounds == null || m_startSounds.Count == 0)
			return null;
		else if (m_startSounds.Count == 1)
			return m_startSounds[0];
		
		return m_startSounds[Random.Range(0, m_startSounds.Count)];
	}

	internal AudioClip GetRandomStartSound(AudioClip clipToAvoid)
	{
		if (m_startSounds == null || m_startSounds.Count == 0)
			return null;
		else if (m_startSounds.Count == 1)
			return m_startSounds[0];
		
		int i = Random.Range(0, m_startSounds.Count);
		if (m_startSounds[i] != clipToAvoid)
			return m_startSounds[i];
			
		// If the pick equals clipToAvoid, the next entry is taken, wrapping to index 0; if the
		// list holds the same clip twice, it can still come back.
		i = (i + 1) % (m_startSounds.Count);
		return m_startSounds[i];
	}


	internal AudioClip GetRandomEndSound()
	{
		return m_endSound;
	}

	internal float GetStartVolume()
	{
		return m_volumeStart;
	}
	
	internal float GetLoopVolume()
	{
		return m_volumeLoop;
	}
	
	internal float GetEndVolume()
	{
		return m_volumeEnd;
	}
	
	internal float GetStartPitch()
	{
		return m_pitchStart.x * Mathf.Pow(2.0f, Random.Range(-m_pitchStart.y, m_pitchStart.y));
	}
	
	internal float GetLoopPitch()
	{
		return m_pitchLoop.x * Mathf.Pow(2.0f, Random.Range(-m_pitchLoop.y, m_pitchLoop.y));
	}
	
	internal float GetEndPitch()
	{
		return m_pitchEnd.x * Mathf.Pow(2.0f, Random.Range(-m_pitchEnd.y, m_pitchEnd.y));
	}

	public override string ToString()
	{
		string t = base.ToString();
		t += ", start sounds: ";
		
		foreach (var v in m_startSounds)
		{
			t += v + ", ";
		}
		
		t += ", loop sound: " + m_loopSound;
		t += ", end sound: " + m_endSound;
		return t;
	}

	internal bool HasStartSound ()
	{
		if (m_startSounds == null || m_startSounds.Count == 0)
			return false;
		
		// True only if at least one entry is non-null, so a list of null clips counts as having no
		// start sound.
		bool hasSound = false;
		foreach (var v in m_startSounds)
		{
			if (v != null)
			{
				hasSound = true;
				break;
			}
		}
		return hasSound;
	}
}
