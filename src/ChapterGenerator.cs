/*
 * Generates a tournament chapter from an integer seed, taking background and scene from a randomly
 * chosen visible chapter and caching the last result by seed. Generate reseeds the shared
 * SimpleRandom generator, so zone ids, row choices, mirror flags and per-zone seeds all follow
 * from the seed in a fixed order of draws; adding, removing or reordering a draw changes every
 * layout. Zone positions come from Tricoord offsets that TriRotate rotates in six steps, converted
 * to the Dualcoord stored on each MapZone.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public struct Dualcoord
{
	public int x, y;
	public Dualcoord(int _x, int _y)
	{
		x = _x;
		y = _y;
	}
	
	public override string ToString()
	{
		return "(" + x + ", " + y + ")";
	}
	
	public static Dualcoord operator +(Dualcoord lhs, Dualcoord rhs)
	{
		return new Dualcoord(lhs.x + rhs.x, lhs.y + rhs.y);
	}
};

public struct Tricoord
{
	public int a, b, c;
	public Tricoord(int _a, int _b, int _c)
	{
		a = _a;
		b = _b;
		c = _c;
	}
	
	internal Dualcoord ToDual()
	{
		// Adding 1000 before halving and subtracting 500 afterward keeps the numerator positive,
		// so the division floors instead of truncating toward zero while 2a+b-c stays above -1000.
		// Example: (2, 0, -1) gives (4+0+1+1000)/2-500 = 2 and y = -1.
		return new Dualcoord( ((2 * a + b - c + 1000) / 2) - 500, b + c);
	}
	
	public override string ToString()
	{
		return "(" + a + ", " + b + ", " + c + ")";
	}
};

public class ChapterGenerator {

	protected static ChapterData m_lastChapter = null;

	internal static ChapterData Generate(int seed)
	{
		// A cache hit returns the same instance without reseeding and without calling
		// MarkStartZone again.
		if (m_lastChapter!=null && m_lastChapter.generatorSeed == seed)
		{
			return m_lastChapter;
		}

		GameManager gm = GameManager.GetInstance ();
		GameData gd = gm.gameData;

		ChapterData ret = new ChapterData();

		ret.generatorSeed = seed;

		SimpleRandom.seed = seed;

		// The background and scene are taken from a randomly chosen visible chapter; chapters are
		// numbered from 1.
		int randomIndex = SimpleRandom.valueInt % gd.GetVisibleChapterCount();

		ChapterData cd = gd.GetChapterData(randomIndex + 1);

		List<string> zoneIds = cd.GetZoneIds();

		ret.m_mapBackgroundPrefabResource = cd.m_mapBackgroundPrefabResource;
		ret.sceneName = cd.sceneName;
		ret.number = 100;
		ret.parTime = 600.0f;
		ret.name = "Tournament";
		ret.tokens = 4;
		
		List<MapZone> mapZones = new List<MapZone>();
		
		Dualcoord root = new Dualcoord(0,0);
		
		// Seven fixed easy zones form the core: start at (0,0), finish at (1,0) and five normal
		// neighbours. Each NewMapZone call consumes random draws, so this order is part of the
		// seeded sequence.
		mapZones.Add(NewMapZone(new Dualcoord(-1,  0) + root, zoneIds, MapZoneType.Normal, MapZoneDifficulty.Easy,   MapZoneFlags.None));
		mapZones.Add(NewMapZone(new Dualcoord( 0,  0) + root, zoneIds, MapZoneType.Start,  MapZoneDifficulty.Easy,   MapZoneFlags.None));
		mapZones.Add(NewMapZone(new Dualcoord( 1,  0) + root, zoneIds, MapZoneType.Finish, MapZoneDifficulty.Easy,   MapZoneFlags.None));

		mapZones.Add(NewMapZone(new Dualcoord(-1,  1) + root, zoneIds, MapZoneType.Normal, MapZoneDifficulty.Easy,   MapZoneFlags.None));
		mapZones.Add(NewMapZone(new Dualcoord( 0,  1) + root, zoneIds, MapZoneType.Normal, MapZoneDifficulty.Easy,   MapZoneFlags.None));
		
		mapZones.Add(NewMapZone(new Dualcoord(-1, -1) + root, zoneIds, MapZoneType.Normal, MapZoneDifficulty.Easy,   MapZoneFlags.None));
		mapZones.Add(NewMapZone(new Dualcoord( 0, -1) + root, zoneIds, MapZoneType.Normal, MapZoneDifficulty.Easy,   MapZoneFlags.None));


		// Seven Tricoord offsets, one for each column of levelTable and blockTable; each fill
		// group rotates all of them by its group index.
		int[] triTable = {
			2, 0, 0,
			3, 0, 0,
			4, 0, 0,
			2, 1, 0,
			3, 1, 0,
			2, 0, -1,
			3, 0, -1
		};

		// Three candidate rows of seven cells each. Code 0 leaves the cell empty, 1 to 3 set easy,
		// normal or hard, 4 is hard with a token, and 5 is hard and needs one key.
		int[] levelTable = {
			1, 2, 4, 5, 0, 2, 0,
			1, 5, 4, 2, 3, 2, 3,
			1, 2, 0, 5, 4, 2, 0
		};

		int[] blockTable = {
			13, 14,  0, 17,  0, 17,  0,
			13, 14,  0, 17, 14, 17, 14,
			13, 14,  0, 17,  0, 17,  0,
		};

		int fillGroup;
		int levelTableRows = 3;
		int levelTableCols = 7;
		// Six groups, one for each rotation step. Each draws its row, then its mirror flag, then
		// the draws for its zones.
		for (fillGroup = 0; fillGroup < 6; fillGroup++)
		{
			int rotation = fillGroup;
			int choice = SimpleRandom.Range(0, levelTableRows);
			int levelTableIndex = choice * levelTableCols;
		
			bool mirror = SimpleRandom.value >= 0.5f;
			
			for (int i = 0; i < levelTableCols; i++)
			{
				Dualcoord relativeCoord = TriRotate(new Tricoord(triTable[i *3], triTable[i * 3 + 1], triTable[i * 3 + 2]), rotation).ToDual();

				MapZoneDifficulty diff = MapZoneDifficulty.Normal;
				MapZoneFlags flags = MapZoneFlags.None;

				int tableOffset = i;
				// Mirroring swaps table columns 3-4 with 5-6 while positions stay tied to i: i=3
				// reads column 5, i=4 reads 6, i=5 reads 3, i=6 reads 4.
				if (mirror && i >= 3)
				{
					if (i >= 5)
					{
						tableOffset = i - 2;
					}
					else
					{
						tableOffset = i + 2;
					}
				}

				int chosenType = levelTable[levelTableIndex+tableOffset];
				int keysNeeded = 0;
				// type is never reassigned, so every ring zone is Normal; only difficulty, flags
				// and keys vary.
				MapZoneType type = MapZoneType.Normal;
				switch(chosenType)
				{
					case 0:
						// Skipping here also skips NewMapZone, so empty cells consume no random
						// draws.
						continue;
					case 1:
						diff = MapZoneDifficulty.Easy;
						break;
					case 2:
						diff = MapZoneDifficulty.Normal;
						break;
					case 3:
						diff = MapZoneDifficulty.Hard;
						break;
					case 4:
						diff = MapZoneDifficulty.Hard;
						flags |= MapZoneFlags.Token;
						break;
					case 5:
						diff = MapZoneDifficulty.Hard;
						keysNeeded = 1;
						break;
				}

				MapZone thisZone = NewMapZone(relativeCoord + root, zoneIds, type, diff, flags, keysNeeded);
				thisZone.blockCountOverride = blockTable[levelTableIndex + tableOffset];
				mapZones.Add(thisZone); 

			}
			
		}

		ret.mapZones = mapZones;


		m_lastChapter = ret;
		
		gm.MarkStartZone (ret);
		
		return m_lastChapter;
	}

	private static Tricoord TriRotate(Tricoord coord, int amount)
	{
		// Adding 600 keeps the modulo non-negative for amounts down to -600; for example, -1 gives
		// 599 % 6 = 5.
		int clipAmount = (amount + 600) % 6;
		Tricoord ret = coord;
		switch (clipAmount)
		{
			case 0:
				ret = coord;
				break;
			case 1:
				ret = new Tricoord( -coord.c, coord.a, coord.b);
				break;
			case 2:
				ret = new Tricoord( -coord.b, -coord.c, coord.a);
				break;
			case 3:
				// Each case k equals case 1 applied k times, so six steps return the original
				// coordinate.
				ret = new Tricoord( -coord.a, -coord.b, -coord.c);
				break;
			case 4:
				ret = new Tricoord( coord.c, -coord.a, -coord.b);
				break;
			case 5:
				ret = new Tricoord( coord.b, coord.c, -coord.a);
				break;
		}
		Debug.Log("rotated "+coord+" by "+clipAmount+" into "+ret);
		return ret;
	}

	private static MapZone NewMapZone(Dualcoord coord, List<string> zoneIds, MapZoneType type, MapZoneDifficulty difficulty, MapZoneFlags flags = 0, int keysNeeded = 0)
	{
		Debug.Log("adding new map zone at "+coord);		
		int len = zoneIds.Count;
		// Starts at a random index and walks forward circularly to the first id whose lower-cased
		// text contains "final" exactly when this is a Finish zone. If nothing matches, i returns
		// to its start after len steps and that id is used. An empty list makes the modulo throw.
		int i = SimpleRandom.valueInt % len;
		bool needsFinal = (type == MapZoneType.Finish);
		for(int j=0; j<len; j++)
		{
			if (zoneIds[i].ToLower().Contains("final")==needsFinal)
			{
				break;
			}
			i = (i + 1) % len;
		}
		string zoneId = zoneIds[i];

		return new MapZone() {	x = coord.x, 
								y = coord.y,
								zoneId = zoneId,
								type = type,
								difficulty = difficulty,
								flags = (int)flags,
								seed = SimpleRandom.valueInt,
								keysNeeded = keysNeeded };
	}
	
	private static string RandZone(List<string> zoneIds)
	{
		return zoneIds[SimpleRandom.valueInt % zoneIds.Count];
	}
	
}
