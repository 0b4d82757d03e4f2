/*
 * Holds a player's save state: currency, item levels, consumables, per-zone and per-chapter
 * progress, stats, achievements, settings and key/value pairs. It also converts that state to and
 * from a versioned binary blob. Property setters and many mutators call SetDirty, which records
 * when the profile first became unsaved. SaveProfile writes the blob to local_profile.dat, and
 * also to PlayGameServices state slot 0 when signed in and allowed, then clears the flag.
 * SelectAndLoadProfile picks one stored copy at startup, merging two legacy copies with MergeFrom,
 * which keeps the larger of each count. LoadProfileFromData must read fields in exactly the order
 * SaveProfile writes them, gating each on the version that added it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine;

public class Profile
{
	/// <summary>
	/// Item id to level, for example "CHARACTER_1" to 1. Writing this public dictionary directly
	/// does not mark the profile dirty; SetItemLevelActual does.
	/// </summary>
	public Dictionary<string, int> itemLevels = new Dictionary<string, int>();
	/// <summary>
	/// Plain field: changing it does not call SetDirty, so the change is saved only if something
	/// else marks the profile dirty.
	/// </summary>
	public int crystals;

	public int slot;
	
	protected int m_shields;
	public int shields
	{
		get { return m_shields; }
		set
		{
			m_shields = value;
			SetDirty();
		}
	}

	protected int m_keys;
	public int keys
	{
		get { return m_keys; }
		set
		{
			m_keys = value;
			SetDirty();
		}
	}

	protected int m_resurrects;
	public int resurrects
	{
		get { return m_resurrects; }
		set
		{
			m_resurrects = value;
			Debug.Log ("resurrects now "+m_resurrects);
			SetDirty();
		}
	}

	protected int m_magnetBattery = 0;
	public int magnetBattery
	{
		get { return m_magnetBattery; }
		set {
			m_magnetBattery = value;
			SetDirty ();
		}
	}

	protected int m_crystalBoostStarter = 0;
	public int crystalBoostStarter
	{
		get { return m_crystalBoostStarter; }
		set {
			m_crystalBoostStarter = value;
			SetDirty ();
		}
	}

	protected int m_crystalBoostSaviour = 0;
	public int crystalBoostSaviour
	{
		get { return m_crystalBoostSaviour; }
		set {
			m_crystalBoostSaviour = value;
			SetDirty ();
		}
	}

	/// <summary>
	/// Marker positions are keyed by chapter number.
	/// </summary>
	protected Dictionary<int, MarkerPos> markerPositions = new Dictionary<int, MarkerPos>();
	/// <summary>
	/// Keyed by ZoneState's hash value of chapter, x and y, so each map cell of a chapter has at
	/// most one entry.
	/// </summary>
	protected Dictionary<int, ZoneState> zoneStates = new Dictionary<int, ZoneState>();
	
	/// <summary>
	/// Keyed by chapter number; SetChapterState stores under cs.chapter.
	/// </summary>
	protected Dictionary<int, ChapterState> chapterStates = new Dictionary<int, ChapterState>();

	protected Dictionary<Stat, int> stats = new Dictionary<Stat, int> ();
	/// <summary>
	/// Returns the live dictionary, so edits through it change the profile without marking it
	/// dirty.
	/// </summary>
	public Dictionary<Stat,int> GetStats ()
	{
		return stats;
	}

	protected Dictionary<Achievement, bool> achievements = new Dictionary<Achievement, bool> ();
	public Dictionary<Achievement,bool> GetAchievements ()
	{
		return achievements;
	}

	/// <summary>
	/// Volume steps, default 8; zero means muted in intensityMusic.
	/// </summary>
	protected int m_soundVolumeMusic = 8;
	public int volumeMusic
	{
		get { return m_soundVolumeMusic; }
		set {m_soundVolumeMusic = value;
		SetDirty ();
			}
	}

	/// <summary>
	/// Maps volume steps linearly onto -30..0 dB, then converts to intensity. For the default 8: v
	/// = 7/9 ≈ 0.778, giving ≈ -6.7 dB; step 1 gives -30 dB and step 10 gives 0 dB.
	/// </summary>
	public float intensityMusic
	{
		get { 
			// Zero is handled first so it gives true silence rather than the -30 dB floor.
			if(m_soundVolumeMusic == 0)
				return 0f;

			float v = (m_soundVolumeMusic - 1) / 9f;
			float db = Mathf.Lerp(-30f, 0f, v);
			float intensityFromDb = JALTAVELUtility.ConvertDecibelsToIntensity(db);
			
			return intensityFromDb;
		}
	}

	protected int m_soundVolumeSFX = 8;
	public int volumeSfxRaw
	{
		get { return m_soundVolumeSFX; }
		set {m_soundVolumeSFX = value;
		SetDirty ();
			}
	}

	public float volumeSfx
	{
		get {
			// Linear scaling rather than the decibel curve used for music: 8 gives 0.8 and 10
			// gives 1.0.
			return m_soundVolumeSFX * 0.1f;
		}
	}

	protected string m_activeCharacter = string.Empty;
	/// <summary>
	/// Read-only here; ActivateItem and ResetItems are the only setters.
	/// </summary>
	public string activeCharacter
	{
		get { 
			return m_activeCharacter;
		}
	}

	protected bool m_developerMode ;
	public bool developerMode
	{
		get { return m_developerMode; }
		set { 
			m_developerMode = value;
			SetDirty();
		}
	}

	/// <summary>
	/// Random per new Profile, and replaced by the stored value when the loaded data is version 22
	/// or later.
	/// </summary>
	protected int clientId;
	/// <summary>
	/// Filled from saved data only for version 51 or later; SaveProfile writes the PlayerPrefs
	/// deviceId rather than this field.
	/// </summary>
	public int deviceId;

	/// <summary>
	/// Read from the blob for version 45 or later; the chapter loader compares it with "1.0.0".
	/// </summary>
	protected string bundleVersion;

	protected int m_lastActiveChapter;
	public int lastActiveChapter
	{
		get { return m_lastActiveChapter; }
		set
		{
			m_lastActiveChapter = value;
			SetDirty();
		}
	}

	protected	Dictionary<string, int> m_kvpInt = new Dictionary<string, int>();
	protected	Dictionary<string, string> m_kvpString = new Dictionary<string, string>();
	
	protected bool m_dirty;
	protected float m_timeBecameDirty;

	protected float m_endlessScore;
	public float endlessScore
	{
		get { return m_endlessScore; }
		set {
			m_endlessScore = value;
			SetDirty ();
		}
	}

	protected int m_endlessTimeStamp;
	public int endlessTimeStamp
	{
		get {
			return m_endlessTimeStamp;
		}
		set {
			m_endlessTimeStamp = value;
			SetDirty ();
		}
	}

	protected int m_endlessTimeStampLastSent = 0;
	public int endlessTimeStampLastSent
	{
		get {
			return m_endlessTimeStampLastSent;
		}
		set {
			m_endlessTimeStampLastSent = value;
			SetDirty ();
		}
	}

	public bool isDirty
	{
		get { return m_dirty; }
	}
	
	public void SetDirty()
	{
		// Only the first SetDirty after a save records the time. If dirtied at t=3 and again at
		// t=5, timeBecameDirty stays 3 until SaveProfile clears the flag.
		if(m_dirty == false)
		{
			m_timeBecameDirty = Time.time;
		}
		m_dirty = true;
	}

	public float timeBecameDirty
	{
		get { return m_timeBecameDirty; }
	}

	public Profile()
	{
		// otherwise two android tablets end up with the same clientIds!?
		System.Random r = new System.Random ((int)System.DateTime.Now.Ticks);
		clientId = r.Next ();
	}


    public static int VERSION_102 = 47;
    public static int VERSION_103 = 49;
    public static int VERSION_109 = 51;

    /// <summary>
    /// Written as the first int of every save; the loader's highest gate is 51, matching this
    /// value.
    /// </summary>
    public static int VERSION = 51;

	/// <summary>
	/// Set by SelectAndLoadProfile; true except when a local profile is loaded while cloud writing
	/// was already permitted.
	/// </summary>
	public static bool allowProfileReloading;
	/// <summary>
	/// Loaded from PlayerPrefs at selection, and required, along with sign-in, before SaveProfile
	/// writes to the cloud slot.
	/// </summary>
	public static bool allowWriteToCloud;

	public static Profile SelectAndLoadProfile()
	{
		int mydeviceid = PlayerPrefs.GetInt ("deviceId", 0);
		// Zero means no id yet, so one is generated once and kept in PlayerPrefs for later runs
		// and for SaveProfile.
		if (mydeviceid == 0) {
			mydeviceid = UnityEngine.Random.Range (0, int.MaxValue);
			PlayerPrefs.SetInt ("deviceId", mydeviceid);
		}


		// All four sources are read before choosing one. LoadProfileFromiCloud reads state slot 0
		// whatever savename is, so both cloud loads parse the same data.
		Profile local_file_profile = LoadProfileFromFile ("local_profile.dat");
		Profile legacy_file_profile = LoadProfileFromFile ("profile.dat");
		Profile legacy_icloud_profile = LoadProfileFromiCloud ("profile.dat");
		Profile cloud_profile = LoadProfileFromiCloud ("cloud_profile.dat");

		Profile newerProfile = null;

		allowWriteToCloud = PlayerPrefs.GetInt ("allowWriteToCloud", 0) == 1;
		bool wasAlreadyAllowedToWriteToCloud = allowWriteToCloud;

		Debug.Log ("Can write to cloud " + allowWriteToCloud);

		// if local files exist, then use these until completion becomes iCloud-enabled
		// this gets rid of issues such as the fact that pressing the "failed" restart button
		// does a complete restart, which pulls from iCloud, and that you might fail at the 
		// right time and not be able to get back to the state you were in

		if (local_file_profile != null) {
			Debug.Log ("Using local profile, no reloading");
			newerProfile = local_file_profile;
			// Reloading is allowed only when cloud writing had not already been enabled before
			// this run.
			allowProfileReloading = !wasAlreadyAllowedToWriteToCloud;
		} else if (legacy_icloud_profile == null && legacy_file_profile != null) {
			// only local file version, use that
			Debug.Log ("Only local cloud copy, allow reloading");
			newerProfile = legacy_file_profile;
			allowProfileReloading = true;
		} else if(legacy_icloud_profile != null && legacy_file_profile != null) {
			// merge overall
			Debug.Log ("Both cloud and local cloud copies, merging and allow reloading");
			// The cloud copy is the base, and MergeFrom raises its counts and levels to the local
			// copy's where those are larger.
			legacy_icloud_profile.MergeFrom (legacy_file_profile);
			newerProfile = legacy_icloud_profile;
			allowProfileReloading = true;
		} else if(legacy_icloud_profile != null) {
			// only one saved in the cloud
			Debug.Log ("Using cloud profile, allow reloading");
			newerProfile = legacy_icloud_profile;
			allowProfileReloading = true;
		} else if (cloud_profile != null) {
			// cloud profile new style
			Debug.Log ("New cloud profile, allow reloading");
			newerProfile = cloud_profile;
			allowProfileReloading = true;
		}
		
		// With no stored copy anywhere, a default profile is used: a new random clientId, volumes
		// of 8 and empty progress.
		if (newerProfile == null) {
			// new profile
			Debug.Log ("Creating new profile, allow reloading");
			newerProfile = new Profile ();
			allowProfileReloading = true;
		}

		return newerProfile;
	}

	public static Profile GetLatestCloudProfile()
	{
		// The cloud copy is returned as is when it parses. Otherwise, with both legacy copies the
		// local one is merged with the cloud one; with only one of them, the result is the cloud
		// copy, which may be null.
		Profile data = LoadProfileFromiCloud ("cloud_profile.dat");
		if(data!=null)
			return data;
		
		Profile localProfile = LoadProfileFromFile ("profile.dat");
		Profile icloudProfile = LoadProfileFromiCloud ("profile.dat");
		if(localProfile!=null && icloudProfile!=null)
		{
			localProfile.MergeFrom(icloudProfile);
		}
		else
		{
			localProfile = icloudProfile;
		}
		
		return localProfile;
	}
	
	protected static Profile LoadProfileFromFile(string savename)
	{
		Profile newerProfile = null;
		
		try
		{
			// Any failure, from building the path to reading or parsing, ends in null rather than
			// an exception.
			string fPath = Path.Combine(Application.persistentDataPath, savename);
			Debug.Log ("Reading from local storage: "+fPath);
			if(System.IO.File.Exists(fPath))
			{
				try 
				{
					byte[] data = null;
					data = System.IO.File.ReadAllBytes(fPath);
				
					newerProfile = LoadProfileFromData(data);
				}
				catch (System.Exception e)
				{
					Debug.Log("failed to read local file: "+e.Message);
				}
			}
			else
				Debug.Log ("No local file");
		}
		catch
		{
		}

		return newerProfile;
	}

	/// <summary>
	/// savename is only logged; the data always comes from PlayGameServices state slot 0, stored as
	/// Base64.
	/// </summary>
	public static	Profile LoadProfileFromiCloud(string savename)
	{
		Debug.Log ("Loading save from GPGS "+savename);

		string stateString = PlayGameServices.stateDataForKey (0);

		if(string.IsNullOrEmpty(stateString)==false)
		{
			// A string that is not valid Base64 makes Convert.FromBase64String throw here, outside
			// LoadProfileFromData's catch.
			byte[] data = System.Convert.FromBase64String (stateString);
			return LoadProfileFromData (data);
		}

		return null;
	}
	
	/// <summary>
	/// Reads fields in the same order SaveProfile writes them. Each block is guarded by the version
	/// that introduced it, so older saves skip fields they never had and keep the defaults.
	/// Truncated or malformed data throws inside the try and returns null.
	/// </summary>
	protected static Profile LoadProfileFromData(byte[] data)
	{
		try {
			if(data==null) return null;
		
			Stream stream = new MemoryStream(data, false);
			BinaryReader binReader = new BinaryReader(stream);
		
			Profile profile = new Profile();
			
			// log stuff
			int version = binReader.ReadInt32();

				if (version >= 45) {
						profile.bundleVersion = binReader.ReadString ();
				}

				if (version >= 22) {
						profile.clientId = binReader.ReadInt32 ();
				}
				Debug.Log ("loaded clientId " + profile.clientId);

				// Crystals, shields, keys and resurrects are clamped to zero or more on load.
				profile.crystals = Math.Max (0, binReader.ReadInt32 ());
				
				// profile
				if (version >= 2) {
						int itemCount = binReader.ReadInt32 ();
                    
						for (int i = 0; i < itemCount; i++) {
								string itemName = binReader.ReadString ();
								int itemLevel = binReader.ReadInt32 ();
								profile.itemLevels [itemName] = itemLevel;
						}
				}
				
				// Equipped items from versions 2 to 4 are read only to advance the stream and are
				// then discarded.
				if (version >= 2 && version < 5) {
						int equippedCount = binReader.ReadInt32 ();
						
						for (int i = 0; i < equippedCount; i++) {
								string itemName = binReader.ReadString ();
								int equippedLevel = binReader.ReadInt32 ();
						}
				}
				// Velocity and heading from versions 3 to 4 are likewise read and dropped.
				if (version >= 3 && version < 5) {
						float currentVelocity = binReader.ReadSingle ();
						float headingX = binReader.ReadSingle ();
						float headingY = binReader.ReadSingle ();
				}
				//
				if (version >= 4) {
						profile.m_shields = Math.Max (0, binReader.ReadInt32 ());
				}

				if (version >= 9) {
						// from version 37: magnet is a battery level instead of active item
						if (version >= 37) {
								profile.m_magnetBattery = binReader.ReadInt32 ();
						} else {
								// Versions 9 to 36 stored a float; any positive value becomes a
								// battery of 1, and anything else becomes 0.
								profile.m_magnetBattery = (binReader.ReadSingle () > 0) ? 1 : 0;
						}
				}

				if (version >= 10) {
						profile.m_crystalBoostStarter = binReader.ReadInt32 ();
				}

				if (version >= 12) {
						profile.m_crystalBoostSaviour = binReader.ReadInt32 ();
				}
				
				if (version >= 6) {
						int markerPositionCount = binReader.ReadInt32 ();
						for (int i = 0; i < markerPositionCount; i++) {
								int chapter = binReader.ReadInt32 ();
								MarkerPos mp = new MarkerPos ();
								mp.x = binReader.ReadInt32 ();
								mp.y = binReader.ReadInt32 ();
								profile.markerPositions [chapter] = mp;
						}
				}
				
				if (version >= 7) {
						int zoneStateCount = binReader.ReadInt32 ();
						for (int i = 0; i < zoneStateCount; i++) {
								ZoneState state = new ZoneState ();
								state.chapter = binReader.ReadInt32 ();
								state.x = binReader.ReadInt32 ();
								state.y = binReader.ReadInt32 ();
								int level = binReader.ReadInt32 ();

								// if an older version, all bets are off
								if (version < 16) {
										if (level == 1)
												level = (int)ZoneStateLevel.VisibleAndUnlocked;
										else if (level == 2)
												level = (int)ZoneStateLevel.Completed;
								}

								state.level = (ZoneStateLevel)level;
	
								// Zone time became a float in version 8; older saves stored an
								// int, which is widened here.
								if (version >= 8) {
										state.time = binReader.ReadSingle ();
								} else {
										state.time = binReader.ReadInt32 ();
								}

								if (version >= 13) {
										state.starflags = binReader.ReadInt32 ();
								}
								
								if (version >= 18) {
										state.tokenCollected = binReader.ReadBoolean ();
								}
								// The key is recomputed from chapter, x and y rather than read, so
								// duplicate cells overwrite each other.
								int hashValue = state.GetHashValue ();
								profile.zoneStates [hashValue] = state;
						}
				}

				// Each boolean in versions 11 to 30 is read but ignored; entry i unlocks chapter i
				// for i > 0. With a count of 4, chapters 1, 2 and 3 are unlocked.
				if (version >= 11 && version < 31) {
						// first for loop adds an extra element so the for loops here are "out of sync" by one
						int chapterStateCount = binReader.ReadInt32 ();
						for (int i = 0; i < chapterStateCount; i++) {
								binReader.ReadBoolean ();

								if (i > 0) {
										// ChapterState is a struct: the changed copy is
										// stored back.
										ChapterState cs = profile.GetChapterState (i);
										cs.unlocked = true;
										profile.SetChapterState (cs);
								}
						}
				}
				
				if (version >= 15) {
						profile.m_soundVolumeMusic = binReader.ReadInt32 ();
						profile.m_soundVolumeSFX = binReader.ReadInt32 ();
				}

				if (version >= 17) {
						profile.m_keys = Math.Max (0, binReader.ReadInt32 ());
				}

				if (version >= 35) {
						profile.m_resurrects = Math.Max (0, binReader.ReadInt32 ());
				}

				if (version >= 19) {
						profile.m_activeCharacter = binReader.ReadString ();
				}

				if (version >= 20) {
						profile.m_developerMode = binReader.ReadBoolean ();
				}
				
				if (version >= 23) {
						int chapterStateCount = binReader.ReadInt32 ();
						for (int i = 0; i < chapterStateCount; i++) {
								int chapter = binReader.ReadInt32 ();
								// Starts from any state the legacy block above created, so its
								// unlocked flag survives for versions before 31.
								ChapterState cs = profile.GetChapterState (chapter);
                                
                                // Counters are replaced with a fresh object before collectedTokens
                                // is read into them.
                                cs.counters = new ChapterStateCounters();
								cs.SetDirty ();

								cs.chapter = chapter;
								cs.chapterTime = binReader.ReadSingle ();

								// add best times
								if (version >= 47) {
										cs.chapterBestTime = binReader.ReadSingle ();
								} else {
										// Saves before version 47 have no best time, so the last
										// chapter time stands in for it.
										cs.chapterBestTime = cs.chapterTime;
								}

                                cs.counters.collectedTokens = binReader.ReadInt32();
								cs.stars = binReader.ReadInt32 ();

								if (version >= 25) {
										cs.starPath = binReader.ReadBoolean ();
								}
								
								if (version >= 29) {
										cs.completed = binReader.ReadBoolean ();
								} else {
										if (cs.chapterTime > 0)
												cs.completed = true;
								}

								if (version >= 31) {
										cs.unlocked = binReader.ReadBoolean ();
								}
								
								// SaveProfile always writes "1.0.0", so any chapter with a
								// positive time reloaded from this code's saves gets dirtyTime
								// cleared.
								if (cs.chapterTime > 0 && profile.bundleVersion == "1.0.0") {
										cs.dirtyTime = false;
								}

								profile.chapterStates [cs.chapter] = cs;
						}

				}
				
				if (version >= 27) {
						int countStats = binReader.ReadInt32 ();
						// Counts are consumed by counting down; a count of zero or less reads no
						// entries.
						for (; countStats > 0; countStats--) {
								Stat stat = (Stat)binReader.ReadInt32 ();
								int count = binReader.ReadInt32 ();

								profile.stats [stat] = count;
						}

						int countAchievements = binReader.ReadInt32 ();
						for (; countAchievements > 0; countAchievements--) {
								Achievement achievement = (Achievement)binReader.ReadInt32 ();
								bool b = binReader.ReadBoolean ();

								profile.achievements [achievement] = b;
						}
				}

				if (version >= 33) {
						int count = binReader.ReadInt32 ();
						for (; count > 0; count--) {
								string key = binReader.ReadString ();
								int value = binReader.ReadInt32 ();
								profile.m_kvpInt [key] = value;
						}
	                
						count = binReader.ReadInt32 ();
						for (; count > 0; count--) {
								string key = binReader.ReadString ();
								string value = binReader.ReadString ();
								profile.m_kvpString [key] = value;
						}
				}

				if (version >= 39) {
						profile.m_lastActiveChapter = binReader.ReadInt32 ();
				} else {
						// first chapter by default
						profile.m_lastActiveChapter = 1;
				}

				if (version >= 41) {
						profile.m_endlessScore = binReader.ReadSingle ();
				}

				if (version >= 43) {
						profile.m_endlessTimeStamp = binReader.ReadInt32 ();
						profile.m_endlessTimeStampLastSent = binReader.ReadInt32 ();
				}

				if (version >= 51) {
						profile.deviceId = binReader.ReadInt32 ();
				}

				binReader.Close();
				stream.Close();


			return profile;
		} catch(Exception e)
		{
			Debug.Log ("exception "+e.ToString());
			return null;
		}
	}
	
	/// <summary>
	/// Folds another profile into this one. Zone and chapter states missing here are copied, while
	/// states on both sides are combined with their own Merge and stored back. Crystals, keys,
	/// resurrects, shields, magnet battery, stats and item levels take the larger value. Crystal
	/// boosts, achievements, markers and key/value pairs are left as they are here.
	/// </summary>
	public void MergeFrom(Profile other)
	{
		// zone states	
		foreach(int key in other.zoneStates.Keys)
		{
			ZoneState thisMZS;
			ZoneState otherMZS = other.zoneStates[key];
		
			if(zoneStates.TryGetValue(key, out thisMZS) == false)
			{
				thisMZS = otherMZS;
			}
			else
			{
				thisMZS.Merge(otherMZS);
			}

			// re-add
			zoneStates[key] = thisMZS;
		}
		
		// chapter states
		foreach(int key in other.chapterStates.Keys)
		{
			ChapterState thisCS;
			ChapterState otherCS = other.chapterStates[key];
		
			if(chapterStates.TryGetValue(key, out thisCS) == false)
			{
				thisCS = otherCS;
			}
			else
			{
				// merge
				thisCS.Merge(otherCS);
			}

			// re-add
			chapterStates[key] = thisCS;
		}
		
		// For example, crystals of 120 here and 80 in other stays 120.
		crystals = Mathf.Max(crystals, other.crystals);
		m_keys = Mathf.Max(m_keys, other.m_keys);
		m_resurrects = Mathf.Max(m_resurrects, other.m_resurrects);
		m_shields = Mathf.Max(m_shields, other.m_shields);
		m_magnetBattery = Mathf.Max(m_magnetBattery, other.m_magnetBattery);
		
		foreach(Stat key in other.stats.Keys)
		{
			int value;
			if(!stats.TryGetValue(key, out value))
			{
				value = other.stats[key];
			}
			else
			{
				value = Mathf.Max(value, other.stats[key]);
			}
			stats[key] = value;
		}
		
		foreach(string key in other.itemLevels.Keys)
		{
			int level;
			if(itemLevels.TryGetValue(key, out level) == false)
			{
				level = other.itemLevels[key];
			}
			else
			{
				level = Mathf.Max(level, other.itemLevels[key]);
			}
			itemLevels[key] = level;
		}


		SetDirty();
	}
    
		// pretty safe, but offline only
		
	public void SaveProfile()
	{
				try
				{
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);

            // The write order below must match LoadProfileFromData's read order exactly; adding a
            // field means writing it here and reading it there behind a new version gate.
            writer.Write(VERSION);

				// Read back by the loader as bundleVersion, where "1.0.0" clears a chapter's
				// dirtyTime.
				writer.Write ( "1.0.0" ); // update upon release
					
            writer.Write(clientId);

        
            // cash, upgrades
            writer.Write(crystals);
            writer.Write(itemLevels.Count);        
            foreach(string key in itemLevels.Keys)
            {
                writer.Write(key);
                writer.Write(itemLevels[key]);
            }
            
            writer.Write(m_shields);
            writer.Write(m_magnetBattery);
            writer.Write(m_crystalBoostStarter);
            writer.Write(m_crystalBoostSaviour);
            
            writer.Write(markerPositions.Count);
            foreach(int key in markerPositions.Keys)
            {
                MarkerPos mp = markerPositions[key];

                writer.Write(key);
                writer.Write(mp.x);
                writer.Write(mp.y);
            }
            
            writer.Write(zoneStates.Count);
            foreach(ZoneState zs in zoneStates.Values)
            {
                writer.Write(zs.chapter);
                writer.Write(zs.x);
                writer.Write(zs.y);
                writer.Write((int)zs.level);
                writer.Write(zs.time);
                writer.Write(zs.starflags);
                writer.Write(zs.tokenCollected);
            }
            
            writer.Write(m_soundVolumeMusic);
            writer.Write(m_soundVolumeSFX);
            
            writer.Write(m_keys);
            writer.Write(m_resurrects);
            writer.Write(m_activeCharacter);
            writer.Write(m_developerMode);
            
            writer.Write(chapterStates.Count);
            foreach(int key in chapterStates.Keys)
            {
                ChapterState cs = chapterStates[key];
                writer.Write(cs.chapter);
                
                writer.Write(cs.chapterTime);
                writer.Write(cs.chapterBestTime);
                
                writer.Write(cs.counters.collectedTokens);
                
                
                writer.Write(cs.stars);
                writer.Write(cs.starPath);
                writer.Write(cs.completed);
                writer.Write(cs.unlocked);
            }


            writer.Write(stats.Count);
            foreach(Stat stat in stats.Keys)
            {
                int value = stats[stat];
                writer.Write((int)stat);
                writer.Write(value);
            }
            
            writer.Write(achievements.Count);
            foreach(Achievement achievement in achievements.Keys)
            {
                bool value = achievements[achievement];
                writer.Write((int)achievement);
                writer.Write(value);
            }
            
            
            writer.Write(m_kvpInt.Count);
            foreach(string key in m_kvpInt.Keys)
            {
                writer.Write(key);
                writer.Write(m_kvpInt[key]);
            }
            
            writer.Write(m_kvpString.Count);
            foreach(string key in m_kvpString.Keys)
            {
                writer.Write(key);
                writer.Write(m_kvpString[key]);
            }
            
            writer.Write(m_lastActiveChapter);
            
            writer.Write(m_endlessScore);
            writer.Write(m_endlessTimeStamp);
            writer.Write(m_endlessTimeStampLastSent);
            
            // The device id comes from PlayerPrefs, so the saved value is this device's id, not
            // the deviceId field.
            writer.Write(PlayerPrefs.GetInt("deviceId", 0));
            
            // MemoryStream.ToArray still works after Close, so the bytes can be taken after the
            // writer is closed.
            writer.Close(); 
            stream.Close();
            
            // write
            byte[] data = stream.ToArray();

            GameManager gm = GameManager.GetInstance();
            // The cloud slot is written only while signed in, once the cloud save was offered at
            // sign-in; the local file is written every time.
            if(gm != null && gm.GPGSsignedIn==true && allowWriteToCloud) {
				// this triggers the resolution event to overwrite the local cache, which replaces it with whatever we write to the state too
				PlayGameServices.setStateData( System.Convert.ToBase64String (data), 0);
            }
			
			// into local data file
			string fPath = Path.Combine(Application.persistentDataPath, "local_profile.dat");
			try {
				System.IO.File.WriteAllBytes(fPath, data);
			} catch(System.Exception e){
				// A failed file write is only logged, and the dirty flag below is still cleared.
				Debug.LogError("Failed to write to local cache "+e.Message);
			}
			
            // Clearing the flag lets the next SetDirty record a new timeBecameDirty.
            m_dirty = false;
				} catch (Exception e) {
						Debug.LogError ("exception " + e.ToString ());
				}
	}

	internal int GetItemLevel (string p)
	{
		int value = 0;
		// Returns 0 for an item never set, the same as a stored level of 0.
		if (itemLevels.TryGetValue (p, out value)) {
			return value;
		} else {
			return 0;
		}
	}
	
	internal void SetItemLevelActual (string id, int level)
	{
		itemLevels [id] = level;
		// Sets the flag directly, so timeBecameDirty is not updated if the profile was clean.
		m_dirty = true;
	}

	internal int GetCrystalMagnetLevel ()
	{
		int level = GetItemLevel ("CRYSTAL_MAGNET");
		
		return level;
	}

	internal int GetCrystalMagnetLevelMax()
	{
		return 3;
	}
	
	internal int GetCrystalBoostMultiplier()
	{
		return GetItemLevel("CRYSTAL_MULTIPLIER_LEVEL");
	}

	internal bool IsChapterUnlocked (int chapter)
	{
		return GetChapterState (chapter).unlocked;
	}

	internal ZoneState GetZoneState (int p, MapZone mz)
	{
		return GetZoneState (p, mz.x, mz.y);
	}

	/// <summary>
	/// A missing chapter gets a default state with fresh counters, but it is not stored; callers
	/// must pass it to SetChapterState to keep it.
	/// </summary>
	internal ChapterState GetChapterState (int p)
	{
		ChapterState cs;
		if (!chapterStates.TryGetValue (p, out cs)) {
			cs = new ChapterState ();
            cs.counters = new ChapterStateCounters();
			cs.chapter = p;
            cs.SetDirty();
		}
		return cs;
	}

	internal void SetChapterState (ChapterState cs)
	{
		chapterStates [cs.chapter] = cs;
		SetDirty ();
	}

	internal ZoneState GetZoneState (int p, int x, int y)
	{
		ZoneState mzs;
		// A missing cell comes back as Hidden at the requested coordinates and is not added to the
		// dictionary.
		if (!zoneStates.TryGetValue (ZoneState.GetHashValue (p, x, y), out mzs)) {
			mzs.chapter = p;
			mzs.x = x;
			mzs.y = y;
			mzs.level = ZoneStateLevel.Hidden;
		}
		return mzs;
	}

	internal void SetZoneState (ZoneState zs)
	{
		zoneStates [zs.GetHashValue ()] = zs;
		SetDirty ();
	}

	internal void ClearChapterProgress (int c)
	{
		int p = c;
		// Keys are gathered first because removing from a Dictionary while enumerating its Values
		// throws.
		List<int> stateKeysToRemove = new List<int> ();
		foreach (ZoneState state in zoneStates.Values) {
			if (state.chapter == p) {
				stateKeysToRemove.Add (state.GetHashValue ());
			}
		}
		
		foreach (int val in stateKeysToRemove) {
			zoneStates.Remove (val);
		}
		// The chapter state keeps its values; it is only marked through its own SetDirty and
		// stored, which also dirties the profile.
		ChapterState cs = GetChapterState (p);
		cs.SetDirty ();
		SetChapterState (cs);
	}

	internal string GetString ()
	{
		// Only clientId, crystals, shields and item levels appear, joined as key=value pairs with
		// "&".
		String txt = "clientId=" + clientId + "&crystals=" + crystals + "&shields=" + shields;
        
		foreach (string key in itemLevels.Keys) {
			int level = itemLevels [key];
			txt += "&" + key + "=" + level;
		}
        
		return txt;
	}
	
	/// <summary>
	/// Clears progress without calling SetDirty, so it is saved only once something else marks the
	/// profile dirty.
	/// </summary>
	internal void ClearGameProgress ()
	{
		m_keys = 0;
		zoneStates.Clear ();
		chapterStates.Clear ();
        
		markerPositions.Clear ();
	}
	
	internal void SetMarkerPosition (int chapter, MarkerPos mp)
	{
		// Both branches do the same thing: store the marker and mark the profile dirty.
		if (markerPositions.ContainsKey (chapter)) {
			markerPositions [chapter] = mp;
			SetDirty ();
		} else {
			markerPositions [chapter] = mp;
			SetDirty ();
		}
	}
	
	internal bool GetMarkerPosition (int p, out MarkerPos mp)
	{
		return markerPositions.TryGetValue (p, out mp);
	}

	internal void ActivateItem(string p)
	{
		// Only ids with the "CHARACTER_" prefix can be activated; other items are ignored.
		if(p.StartsWith("CHARACTER_")){
			m_activeCharacter = p;
			SetDirty ();
		}
	}

	internal bool IsItemActive(string p)
	{
		if(p.StartsWith("CHARACTER_")){
			return (p == m_activeCharacter);
		}
		return false;
	}

	internal int GetChapterStars (int chapter)
	{
		int starCount = 0;
		// Sums the stars of every stored zone state in the chapter; cells without a state count
		// zero.
		foreach (ZoneState zs in zoneStates.Values) {
			if (zs.chapter != chapter) {
				continue;
			} else {
				starCount += zs.GetStarCount ();
			}
		}
		return starCount;
	}
	
	internal int IncreaseStat(Stat stat, int count)
	{
		int statValue;
		// A stat never recorded starts at 0, so adding 3 to it returns 3. This method does not
		// mark the profile dirty.
		if (stats.TryGetValue (stat, out statValue) == false) {
			// non-existent, start at 0;
			statValue = 0;
		}
		statValue += count;
		stats [stat] = statValue;
		
		return statValue;
	}
	
	internal bool HasAchievement(Achievement achievement)
	{
		bool value;
		// An achievement never recorded counts as not earned.
		if (achievements.TryGetValue (achievement, out value) == false) {
			return false;
		} else {
			return value;
		}
	}
	
	internal void SetAchievement(Achievement achievement)
	{
		achievements [achievement] = true;
		SetDirty ();
	}
	internal int GetStat(Stat stat)
	{
		int statValue=0;
		if (stats.TryGetValue (stat, out statValue) == false) {
			// non-existent;
			statValue = 0;
		}
		return statValue;
	}
	
	// RESET
	internal void ResetAll()
	{
        // ResetGameProgress writes the tutorial flags, but the m_kvpInt.Clear that follows removes
        // them again, so kvpInt then reads 0 for both.
        ResetStats();
        ResetItems();
        ResetGameProgress();
        m_kvpInt.Clear();
        m_kvpString.Clear();

		SetDirty ();
	}

	internal void ResetGameProgress()
	{
		// but, keep achievements i think
        
		markerPositions.Clear ();
		zoneStates.Clear ();
		chapterStates.Clear ();
    
		// any time you reset, you go back to the tutorial:
		kvpInt ("tutorialRunning", 0);
		// The tutorial flags are set to 0 through kvpInt, which also marks the profile dirty.
		kvpInt ("tutorialComplete", 0);
	}

	internal void ResetStats()
	{
		achievements.Clear ();
		stats.Clear ();
        SetDirty();
	}

	internal void ResetItems()
	{
		itemLevels.Clear (); 
		m_keys = 0;
		m_resurrects = 0;
		crystals = 0;
		m_shields = 0;
		m_magnetBattery = 0;
		// After the reset, character 1 is owned at level 1 and active, so the profile always has a
		// usable character.
		SetItemLevelActual ("CHARACTER_1", 1);
		m_activeCharacter = "CHARACTER_1";
		SetDirty ();
	}
    
	internal int kvpInt (string p)
	{
		int ret = 0;
		// Missing keys read as 0; kvpString returns null for missing keys instead.
		if (!m_kvpInt.TryGetValue (p, out ret)) {
			ret = 0;
		}
		return ret;
	}

	internal void kvpInt (string p, int val)
	{
		m_kvpInt [p] = val;
		SetDirty();
	}

	internal string kvpString (string p)
	{
		string ret = null;
		if (!m_kvpString.TryGetValue (p, out ret)) {
			ret = null;
		}
		return ret;
	}
	
	internal void kvpString (string p, string val)
	{
		m_kvpString [p] = val;
		SetDirty();
	}

	public string GetProgressString(GameData gameData)
	{
		float progress = GetProgress(gameData);
		// One decimal place, so a progress of 37.5 becomes "37.5%".
		return String.Format ("{0:0.0}%", progress);
	}
	
	/// <summary>
	/// Chapters are numbered from 1 up to the chapter count. Zones of type None are skipped, and a
	/// zone counts as done only when its state is Completed. For example, 8 countable zones with 3
	/// completed gives 37.5; with no countable zones the result is 0.
	/// </summary>
	public float GetProgress (GameData gameData)
	{
        	int chapterCount = gameData.GetChapterCount();

		int completed_zonestates = 0;
		int total_zonestates = 0;

		for(int cid=0;cid<chapterCount;cid++)
		{
			int chapter = cid+1;
			ChapterData cd = gameData.GetChapterData (chapter);

			// Chapter numbers with no data are skipped and add nothing to either total.
			if(cd==null) continue;

			foreach(MapZone mz in cd.mapZones)
			{
				if(mz.type == MapZoneType.None)
					continue;

				total_zonestates ++;
				ZoneState zs = GetZoneState (chapter, mz.x, mz.y);

				if(zs.level == ZoneStateLevel.Completed)
				{
					completed_zonestates ++;
				}
			}
		}	

		Debug.Log ("count "+total_zonestates+", progress "+completed_zonestates);

		float progress = 0;
		if(total_zonestates>0)
		{
			progress = 100f * completed_zonestates / total_zonestates;
		}

		return progress;
	}
}
