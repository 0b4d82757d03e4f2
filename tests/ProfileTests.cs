/*
 * Checks that Profile survives a save and SelectAndLoadProfile, merges another copy, resets at two
 * levels, and reads files written byte by byte in older formats. Run.Fresh gives each test an
 * empty data folder, so no file from another test is found.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class ProfileTests
{
	[Fact]
	public void TheProfileIsSavedLoadedMergedAndReset()
	{
		Run.Fresh();
		Profile p = new Profile();
		p.crystals = 120;
		p.keys = 2;
		p.IncreaseStat(Stat.JUMP, 5);
		ZoneState zs = p.GetZoneState(1, 2, 0);
		zs.level = ZoneStateLevel.Completed;
		zs.time = 30;
		p.SetZoneState(zs);
		p.SaveProfile();

		Profile loaded = Profile.SelectAndLoadProfile();
		Assert.Equal(120, loaded.crystals);
		Assert.Equal(2, loaded.keys);
		Assert.Equal(5, loaded.GetStat(Stat.JUMP));
		Assert.Equal(30, loaded.GetZoneState(1, 2, 0).time);

		// another copy with more crystals and a faster time merges into this one
		Profile other = new Profile();
		other.crystals = 500;
		ZoneState ozs = other.GetZoneState(1, 2, 0);
		ozs.level = ZoneStateLevel.VisibleAndUnlocked;
		ozs.time = 20;
		other.SetZoneState(ozs);
		// The merge is expected to keep the larger crystal count (500 over 120), the keys the
		// other copy lacks, the higher level (Completed over VisibleAndUnlocked) and the faster
		// time (20 over 30).
		loaded.MergeFrom(other);
		Assert.Equal(500, loaded.crystals);
		Assert.Equal(2, loaded.keys);
		Assert.Equal(ZoneStateLevel.Completed, loaded.GetZoneState(1, 2, 0).level);
		Assert.Equal(20, loaded.GetZoneState(1, 2, 0).time);

		// ResetStats clears stats only; ResetAll also zeroes crystals, returns to the first
		// character and hides zones.
		loaded.ResetStats();
		Assert.Equal(0, loaded.GetStat(Stat.JUMP));
		Assert.Equal(500, loaded.crystals);
		loaded.ResetAll();
		Assert.Equal(0, loaded.crystals);
		Assert.Equal("CHARACTER_1", loaded.activeCharacter);
		Assert.Equal(ZoneStateLevel.Hidden, loaded.GetZoneState(1, 2, 0).level);
	}

	[Fact]
	public void AVersion15SaveKeepsItsChapterUnlocksAndVolumes()
	{
		Run.Fresh();
		using (BinaryWriter w = new BinaryWriter(File.Create(Path.Combine(Application.persistentDataPath, "profile.dat"))))
		{
			// version, crystals, items, shields, magnet timer, boost starter and saviour, markers, zones
			foreach (int i in new[] { 15, 40, 0, 1 })
				w.Write(i);
			w.Write(0f);
			foreach (int i in new[] { 0, 0, 0, 0 })
				w.Write(i);
			// chapter unlock flags, the first one extra; then the music and effects volumes
			w.Write(3);
			foreach (bool b in new[] { true, true, true })
				w.Write(b);
			w.Write(3);
			w.Write(4);
		}
		Profile p = Profile.SelectAndLoadProfile();
		Assert.Equal(40, p.crystals);
		Assert.True(p.IsChapterUnlocked(1));
		Assert.True(p.IsChapterUnlocked(2));
		Assert.Equal(4, p.volumeSfxRaw);
	}

	[Fact]
	public void AFirstVersionSaveIsReadAndABrokenOneGivesANewProfile()
	{
		Run.Fresh();
		using (BinaryWriter w = new BinaryWriter(File.Create(Path.Combine(Application.persistentDataPath, "profile.dat"))))
		{
			// A version-1 file holds just the version and the crystal count.
			w.Write(1);
			w.Write(75);
		}
		Profile p = Profile.SelectAndLoadProfile();
		Assert.Equal(75, p.crystals);
		Assert.True(Profile.allowProfileReloading);

		// An unreadable local_profile.dat does not replace profile.dat, which still gives 75
		// crystals; only with profile.dat deleted is a new profile made, with 0 crystals.
		File.WriteAllBytes(Path.Combine(Application.persistentDataPath, "local_profile.dat"), new byte[] { 51, 0 });
		p = Profile.SelectAndLoadProfile();
		Assert.Equal(75, p.crystals);
		File.Delete(Path.Combine(Application.persistentDataPath, "profile.dat"));
		Assert.Equal(0, Profile.SelectAndLoadProfile().crystals);
	}
}
