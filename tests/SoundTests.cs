/*
 * Checks that the zone music swaps between the level's normal and boost soundtracks with
 * ToggleBoost, and that a looping world sound follows the effects volume and ends with its end
 * clip.
 */
using UnityEngine;
using Xunit;

public class SoundTests
{
	[Fact]
	public void TheZoneSoundtrackFollowsTheBoostAndWorldSoundsLoopAndEndAtTheEffectsVolume()
	{
		ChapterScene scene;
		GameManager gm = ZoneTests.StartZone(out scene);
		AudioSource music = gm.GetComponents<AudioSource>()[0];
		scene.level.m_soundtrack = new AudioClip { name = "easy" };
		scene.level.m_soundtrackBoost = new AudioClip { name = "easy boost" };
		gm.ToggleBoost();
		Assert.Equal("easy boost", music.clip.name);
		gm.ToggleBoost();
		Assert.Equal("easy", music.clip.name);
		Assert.True(music.isPlaying);

		SoundObject crane = ScriptableObject.CreateInstance<SoundObject>();
		crane.m_loopSound = new AudioClip { name = "loop" };
		crane.m_endSound = new AudioClip { name = "end" };
		crane.m_volumeLoop = 0.5f;
		AudioSource source = null;
		// PlayLoopSound fills the passed-in source and parents it to the given transform.
		gm.PlayLoopSound(crane, ref source, "Crane", scene.character.transform);
		Assert.True(source.loop && source.isPlaying);
		Assert.Same(scene.character.transform, source.transform.parent);
		gm.m_profile.volumeSfxRaw = 3;
		gm.RefreshVolumeLevels();
		// The expected 0.15 is 3/10 times the loop's 0.5 volume, read after RefreshVolumeLevels.
		Assert.Equal(0.15f, source.volume, 3);
		gm.PlayEndSound(crane, ref source, "Crane", null);
		Assert.False(source.isPlaying);
		Assert.Equal("end", source.lastPlayed.name);
	}
}
