/*
 * Describes one cell of a chapter's grid map, with its identity, type, difficulty and timing data,
 * plus packed bit flags and A* path-finding scratch state. The token bit lives inside flags, and
 * the objectives array holds three objective kinds that HasObjective maps to bits and tests
 * against a ZoneState's starflags. Clone and Same let a copy be made and later checked against its
 * source for changes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class MapZone
{
	public int x;
	public int y;

	public int seed;

	public string zoneId;

	public MapZoneType type;

	public MapZoneDifficulty difficulty;

	public float parTimeCached;
	public float parTimeOverride;

    public int flags;
    public int keysNeeded;

    // ASTAR

    protected MapZone _pathFind_ancestor;
    /// <summary>
    /// The ancestor, cost and visited values are plain stored state; nothing here resets them
    /// between searches.
    /// </summary>
    public MapZone pathFind_ancestor { get { return _pathFind_ancestor; } set { _pathFind_ancestor = value; } }

    protected float _pathFind_cost;
    public float pathFind_cost { get { return _pathFind_cost; } set { _pathFind_cost = value; } }

    protected float _pathFind_costAncestor;
    public float pathFind_costAncestor { get { return _pathFind_costAncestor; } set { _pathFind_costAncestor = value; } }

    protected bool _pathFind_visited;
    public bool pathFind_visited { get { return _pathFind_visited; } set { _pathFind_visited = value; } }
    /// <summary>
    /// Uses bit 0 of flags and leaves the other bits alone. For example, flags 6 with token set to
    /// true becomes 7, and flags 7 with token set to false becomes 6.
    /// </summary>
    public bool token
    {
        get
        {
            return (flags & 1) != 0;
        }
        set
        {
            int valueToModify = 1;
            if (value)
            {
                flags |= valueToModify;
            }
            else
            {
                flags &= ~valueToModify;
            }
        }
    }

    /// <summary>
    /// Same and HasObjective index slots 0 to 2 directly, so this array needs at least three
    /// entries.
    /// </summary>
    public Objective[] objectives = new Objective[]{
        Objective.ReachGoal,
        Objective.UnderParTime,
        Objective.CollectAllGems};



	public List<string> levelBlockHashes;

    public int blockCountOverride;

	public override string ToString ()
	{
		return x + "," + y + ":" + type;
	}

	public MapZone Clone()
	{
		// MemberwiseClone shares reference fields, so levelBlockHashes and the path-find ancestor
		// still point at the source's objects. Only objectives gets its own copy.
		MapZone mz = MemberwiseClone() as MapZone;
		mz.objectives = this.objectives.Clone() as Objective[];
		return mz;
	}
	
    /// <summary>
    /// Ignores parTimeCached, blockCountOverride, levelBlockHashes and all path-find state.
    /// </summary>
    public bool Same(MapZone origMz)
    {
        if (x != origMz.x) return false;
        if (y != origMz.y) return false;
        if (zoneId != origMz.zoneId) return false;
        if (type != origMz.type) return false;
        if (difficulty != origMz.difficulty) return false;
        if (flags != origMz.flags) return false;
        if (objectives[0] != origMz.objectives[0]) return false;
        if (objectives[1] != origMz.objectives[1]) return false;
        if (objectives[2] != origMz.objectives[2]) return false;
        if (keysNeeded != origMz.keysNeeded) return false;
        if (seed != origMz.seed) return false;
        if (parTimeOverride != origMz.parTimeOverride) return false;
        return true;
    }

    internal bool IsAccessible()
    {
        return (type != MapZoneType.None);
    }

    /// <summary>
    /// For example, an objective whose enum value is 2 maps to 1 &lt;&lt; 2 = 4.
    /// </summary>
    public static int ObjectiveFlag(Objective obj)
    {
        int val = (int)obj;
        return 1 << val;
    }

    internal bool HasObjective(int index, ZoneState zs)
    {
        // The bit depends on which objective kind sits in that slot, not on the slot index itself.
        return (zs.starflags & ObjectiveFlag(objectives[index])) != 0;
    }

    public bool isLocked
    {
        get
        {
            // A null list and an empty list both count as unlocked.
            return levelBlockHashes != null && levelBlockHashes.Count > 0;
        }
    }
}
