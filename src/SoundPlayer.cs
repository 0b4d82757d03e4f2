using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Plays the sounds in m_sounds by index, keeping one reusable AudioSource per index.
/// </summary>
public class SoundPlayer : JALTAVELMonoBehaviour {
	
	// Sounds to be played back
	public List <SoundObject> m_sounds;
	
	// The source transform to be used by the sound
	public Transform m_sourceTransform;
	
	// If true, sound will be played automatically
	public bool m_autoPlay;
	
	protected List <AudioSource> m_audioSource = new List<AudioSource>();

	// Called when enabled
	public void OnEnable()
	{
		// The list must not be empty here: Random.Range(0, 0) returns 0, which GetSoundObject
		// rejects.
		if (m_autoPlay)
			PlaySound(Random.Range(0, m_sounds.Count));
	}
	
	// Returns either the attached source transform or our transform
	protected Transform GetTransform()
	{
		 return (m_sourceTransform != null) ? m_sourceTransform : transform;
	}
	
	protected SoundObject GetSoundObject(int index)
	{
		if (m_sounds == null || index < 0 || index >= m_sounds.Count)
		{
			Debug.LogError("No sounds or index out of range", this);
			return null;
		}
			
		SoundObject so = m_sounds[index];
		// Pads the source list so m_audioSource[index] is valid for any accepted index.
		while (m_audioSource.Count <= index)
			m_audioSource.Add(null);
		
		return so;
	}
	
	// Plays the sound by its index
	public void PlaySound(int index)
	{
		SoundObject so = GetSoundObject(index);
		if (so == null)
			return;
		
		// The source is passed by ref so the gameManager can create or reuse it. It is stored back
		// afterwards.
		AudioSource source = m_audioSource[index];
		// Tries start, then loop, then end, and plays only the first clip that exists.
		if (so.HasStartSound())
		{
			gameManager.PlayOneShot(so, ref source, "SoundPlayer" + index, GetTransform());
		}
		else if (so.m_loopSound != null)
			gameManager.PlayLoopSound(so, ref source, "SoundPlayer" + index, GetTransform());
		else if (so.m_endSound != null)
			gameManager.PlayEndSound(so, ref source,"SoundPlayer" + index, GetTransform());
		else
			Debug.LogError ("No sound to play!", so);
		
		m_audioSource[index] = source;
	}
	
	// Effectively, just calls gameManager.PlayLoopSound
	public void PlayLoopSound(int index)
	{
		SoundObject so = GetSoundObject(index);
		if (so == null)
			return;
		
		AudioSource source = m_audioSource[index];
		gameManager.PlayLoopSound(so, ref source,"SoundPlayer" + index, GetTransform());
		m_audioSource[index] = source;
	}
	
	public void PlayEndSound(int index)
	{
		SoundObject so = GetSoundObject(index);
		if (so == null)
			return;
		
		AudioSource source = m_audioSource[index];
		gameManager.PlayEndSound(so, ref source, "SoundPlayer" + index, GetTransform());
		m_audioSource[index] = source;
	}
}
