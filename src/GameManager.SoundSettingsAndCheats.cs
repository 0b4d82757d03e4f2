/*
 * Plays music, UI sounds and world sounds at the profile's volumes, and holds the reset and quit
 * dialogs and the developer cheats. Three sources sit on the manager itself: looping music, UI
 * one-shots and a looping UI source. World sounds go through an AudioSource field the caller owns
 * and passes by ref; EnsureSource makes it on first use and registers it in m_sfxSources.
 * RefreshVolumeLevels reapplies the profile's volumes to all of these. InitSound must run before
 * any play or volume call, since those use the three sources without null checks.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Sound, settings dialogs and the developer cheats.
/// </summary>
public partial class GameManager : MonoBehaviour
{
	AudioSource m_musicSource;
	AudioSource m_uiSource;
	AudioSource m_uiLoopSource;
	/// <summary>
	/// The world's sound sources, each with the factor on the effects volume of the loop it plays.
	/// </summary>
	Dictionary<AudioSource, float> m_sfxSources = new Dictionary<AudioSource, float>();
	IngameAssets m_ingameAssets;

	IngameAssets ingameAssets
	{
		get
		{
			// A failed load leaves the field null, so the load is tried again on every access.
			if (m_ingameAssets == null)
				m_ingameAssets = Resources.Load("IngameAssets") as IngameAssets;
			return m_ingameAssets;
		}
	}

	SoundObject IngameSound(Func<IngameAssets, SoundObject> pick)
	{
		// While the assets are missing, the picker is never called and callers get null, which the
		// play methods ignore.
		return ingameAssets ? pick(ingameAssets) : null;
	}

	void InitSound()
	{
		m_musicSource = gameObject.AddComponent<AudioSource>();
		m_musicSource.loop = true;
		m_uiSource = gameObject.AddComponent<AudioSource>();
		m_uiLoopSource = gameObject.AddComponent<AudioSource>();
		m_uiLoopSource.loop = true;
		RefreshVolumeLevels();
	}

	//-----------------------------------------------------------------------------
	// music
	//-----------------------------------------------------------------------------

	public void PlaySoundtrack(AudioClip clip)
	{
		// Asking for the track that is already playing does nothing, so it doesn't restart from
		// its beginning.
		if (clip == null || (m_musicSource.clip == clip && m_musicSource.isPlaying))
			return;
		m_musicSource.clip = clip;
		m_musicSource.volume = m_profile.intensityMusic;
		m_musicSource.Play();
	}

	/// <summary>
	/// The chapter's soundtrack for the zone's difficulty, its boost version while boosting.
	/// </summary>
	void PlayZoneSoundtrack(bool boost)
	{
		LevelData ld = GetLevelData();
		if (ld == null || m_currentMapZone == null)
			return;
		switch (m_currentMapZone.difficulty)
		{
		case MapZoneDifficulty.Easy:
			PlaySoundtrack(boost ? ld.m_soundtrackBoost : ld.m_soundtrack);
			break;
		case MapZoneDifficulty.Hard:
			PlaySoundtrack(boost ? ld.m_soundtrackBoostHard : ld.m_soundtrackHard);
			break;
		// Every difficulty other than Easy and Hard uses the Normal tracks.
		default:
			PlaySoundtrack(boost ? ld.m_soundtrackBoostNormal : ld.m_soundtrackNormal);
			break;
		}
	}

	public void RefreshVolumeLevels()
	{
		m_musicSource.volume = m_profile.intensityMusic;
		m_uiSource.volume = m_profile.volumeSfx;
		m_uiLoopSource.volume = m_profile.volumeSfx;
		// The keys are copied because removing destroyed sources while enumerating the dictionary
		// itself would throw. A looping source gets volumeSfx times its stored factor and any
		// other source gets volumeSfx alone; with volumeSfx 0.8, a loop stored at 0.5 plays at
		// 0.4.
		foreach (AudioSource s in new List<AudioSource>(m_sfxSources.Keys))
		{
			if (s == null)
				m_sfxSources.Remove(s);
			else
				s.volume = m_profile.volumeSfx * (s.loop ? m_sfxSources[s] : 1f);
		}
	}

	/// <summary>
	/// A sample of the new effects volume.
	/// </summary>
	public void NotifySFXVolumeAdjusted()
	{
		MapMenuAssets assets = menuSystem.EnsureMapMenuAssets();
		PlayUISound(assets ? assets.m_soundSFXAdjust : null);
	}

	//-----------------------------------------------------------------------------
	// effects
	//-----------------------------------------------------------------------------

	public void PlayUISound(SoundObject so)
	{
		if (so == null)
			return;
		// A SoundObject with no start clip plays nothing.
		AudioClip clip = so.GetRandomStartSound();
		if (clip != null)
			m_uiSource.PlayOneShot(clip, so.m_volumeStart);
	}

	public void PlayUISoundLoop(SoundObject so)
	{
		if (so == null || so.m_loopSound == null)
			return;
		m_uiLoopSource.clip = so.m_loopSound;
		m_uiLoopSource.Play();
	}

	public void StopUISoundLoop()
	{
		m_uiLoopSource.Stop();
	}

	public void PlayUISoundEnd(SoundObject so)
	{
		StopUISoundLoop();
		if (so != null && so.m_endSound != null)
			m_uiSource.PlayOneShot(so.m_endSound, so.m_volumeEnd);
	}

	/// <summary>
	/// Makes the source of a sound in the world once, at the given transform (the listener's place when none).
	/// </summary>
	void EnsureSource(SoundObject so, ref AudioSource source, string name, Transform t)
	{
		// The source is made only once and then reused, so its min and max distance come from the
		// first sound played through it.
		if (source != null)
			return;
		GameObject go = new GameObject(name);
		// Without a transform the source hangs under the manager's own object.
		go.transform.parent = t != null ? t : transform;
		go.transform.localPosition = Vector3.zero;
		source = go.AddComponent<AudioSource>();
		source.playOnAwake = false;
		source.minDistance = so.m_minDist;
		source.maxDistance = so.m_maxDist;
		source.volume = m_profile.volumeSfx;
		// Registering with factor 1 brings the source under RefreshVolumeLevels; PlayLoopSound
		// overwrites the factor for loops.
		m_sfxSources[source] = 1f;
	}

	/// <summary>
	/// The pitch's y is a random spread in octaves around its x.
	/// </summary>
	static float Pitch(Vector2 pitch)
	{
		// With x 1 and y 0.5 the pitch falls between 2^-0.5 ≈ 0.71 and 2^0.5 ≈ 1.41.
		return pitch.x * Mathf.Pow(2f, UnityEngine.Random.Range(-pitch.y, pitch.y));
	}

	public void PlayOneShot(SoundObject so, ref AudioSource source, string name, Transform t)
	{
		if (so == null)
			return;
		EnsureSource(so, ref source, name, t);
		AudioClip clip = so.GetRandomStartSound(source.clip);
		if (clip == null)
			return;
		// Storing the clip means the next call hands it back to GetRandomStartSound.
		source.clip = clip;
		source.pitch = Pitch(so.m_pitchStart);
		source.PlayOneShot(clip, so.m_volumeStart);
	}

	public void PlayLoopSound(SoundObject so, ref AudioSource source, string name, Transform t)
	{
		if (so == null || so.m_loopSound == null)
			return;
		EnsureSource(so, ref source, name, t);
		source.clip = so.m_loopSound;
		source.loop = true;
		source.pitch = Pitch(so.m_pitchLoop);
		source.volume = m_profile.volumeSfx * so.m_volumeLoop;
		// The loop's volume factor is kept so a later volume change preserves the loop's level
		// relative to other effects.
		m_sfxSources[source] = so.m_volumeLoop;
		source.Play();
	}

	public void PlayEndSound(SoundObject so, ref AudioSource source, string name, Transform t)
	{
		if (so == null)
			return;
		EnsureSource(so, ref source, name, t);
		// The loop is stopped and cleared even when there is no end sound, so this always silences
		// a running loop.
		source.Stop();
		source.loop = false;
		if (so.m_endSound == null)
			return;
		source.pitch = Pitch(so.m_pitchEnd);
		source.PlayOneShot(so.m_endSound, so.m_volumeEnd);
	}

	//-----------------------------------------------------------------------------
	// dialogs
	//-----------------------------------------------------------------------------

	/// <summary>
	/// Yes wipes the profile and stats and starts over at the main menu; no returns to the settings.
	/// </summary>
	public void ConfirmResetGame(bool yes)
	{
		if (!yes)
		{
			SetPendingGameStateWithDefaultFade(GameState.Settings);
			return;
		}
		m_profile.ResetAll();
		// Chapter 1 is unlocked again after the wipe so the game can be started; the volumes are
		// reapplied from the reset profile.
		UnlockChapter(1);
		m_profile.SaveProfile();
		RefreshVolumeLevels();
		NotifyGotoMainMenu();
	}

	public void ConfirmQuitGame(bool yes)
	{
		if (yes)
		{
			m_profile.SaveProfile();
			Application.Quit();
		}
		else
		{
			SetPendingGameStateWithDefaultFade(PopPreviousGameState());
		}
	}

	public void NotifyResetProfile()
	{
		// A fresh Profile object replaces the old one outright; the same unlock, save and volume
		// steps as a full reset follow.
		m_profile = new Profile();
		UnlockChapter(1);
		m_profile.SaveProfile();
		RefreshVolumeLevels();
	}

	public void NotifyResetStats()
	{
		m_profile.ResetStats();
		m_profile.SaveProfile();
	}

	//-----------------------------------------------------------------------------
	// developer cheats
	//-----------------------------------------------------------------------------

	public void ToggleGodMode()
	{
		Character ch = GetCharacter();
		if (ch)
			ch.m_godMode = !ch.m_godMode;
	}

	public void ToggleHyperSpeed()
	{
		// Any scale above 1, including an endless speed, goes back to 1; otherwise it jumps to 3.
		Time.timeScale = Time.timeScale > 1f ? 1f : 3f;
	}

	public void ToggleHyperSlowSpeed()
	{
		Time.timeScale = Time.timeScale < 1f ? 1f : 0.25f;
	}

	public void NotifyFreezeGame()
	{
		// From any nonzero scale, including 3 or 0.25, this freezes; from frozen it returns to 1.
		Time.timeScale = Time.timeScale == 0f ? 1f : 0f;
	}

	public void ToggleBoost()
	{
		if (m_session.m_crystalBoostActive)
			EndCrystalBoost();
		else
			StartCrystalBoost();
	}

	/// <summary>
	/// The boost-platform turbo, which runs on top of a crystal boost.
	/// </summary>
	public void ToggleTurboBoost()
	{
		Character ch = GetCharacter();
		if (ch == null)
			return;
		// When turbo is already running it is ended; otherwise a crystal boost is started first if
		// none is active, and only then is the platform boost applied.
		if (ch.isTurboBoostActive)
		{
			ch.NotifyCrystalBoostEnded();
			return;
		}
		if (!m_session.m_crystalBoostActive)
			StartCrystalBoost();
		ch.SetBoostPlatform(5f);
	}

	public void ToggleReverseGravity()
	{
		NotifyToggleGravity(true);
	}

	public void CheatKill()
	{
		Character ch = GetCharacter();
		// An already dead or missing character is left alone, so death handling never runs twice.
		if (ch == null || ch.isDead)
			return;
		// Hitpoints are zeroed before the death notice so the death handling finds none left.
		m_session.m_hitpoints = 0;
		NotifyCharacterDied(ch);
	}
}
