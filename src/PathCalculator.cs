/*
 * Finds the cheapest route on a hex map from the start zone, through as many token zones as the
 * chapter needs, to the finish. CalculateOptimalPaths collects the reachable start, finish and
 * token zones and runs FindPath for each ordered pair of them to build a table of legs.
 * TravellingSalesMan then tries each ordering of the needed token zones over that table and keeps
 * the cheapest chain of legs. FindPath keeps its working data in the pathFind fields of the
 * MapZone objects and resets them at the start of every call, so two searches over one chapter
 * must not run at once. A zone's cost is its best time, and a cost of 0 makes it impassable.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PathCalculator
{
    /// <summary>
    /// Returns null when start or finish is missing, when there are too few token zones or when no
    /// full route exists; otherwise it returns neededTokens + 1 legs in travel order.
    /// </summary>
    public static List<MapPath> CalculateOptimalPaths(GameManager gameManager,
            int chapter, ChapterData cd, Profile profile)
    {
        List<MapZone> mzs = new List<MapZone>();
        List<MapZone> intermediateMzs = new List<MapZone>();
        MapZone start = null;
        MapZone end = null;

        foreach (MapZone mz in cd.mapZones)
        {
            ZoneState zs = profile.GetZoneState(chapter, mz.x, mz.y);
            // Zones of type None, or below VisibleAndUnlocked, can take no part as endpoints or
            // tokens.
            if (mz.type == MapZoneType.None || zs.level < ZoneStateLevel.VisibleAndUnlocked)
                continue;

            if (mz.type == MapZoneType.Start || mz.type == MapZoneType.Finish || mz.token)
                mzs.Add(mz);

            if (mz.token)
                intermediateMzs.Add(mz);

            if (mz.type == MapZoneType.Start)
                start = mz;

            if (mz.type == MapZoneType.Finish)
                end = mz;
        }

        if (start == null || end == null)
            return null;

        ChapterStateCounters csc = gameManager.GetChapterCounters(chapter);

        // Each needed token has to come from a different zone, so fewer token zones than needed
        // tokens means no route.
        if (intermediateMzs.Count < csc.neededTokens)
        {
            Debug.Log("no enough intermediate zones!");
            return null;
        }

        List<MapPath> paths = new List<MapPath>();
        // Both directions of a pair are searched as separate legs. Legs with zero length, which
        // are the same-zone pairs and unreachable pairs, are dropped, and so is the direct
        // start-to-finish leg, which no route through tokens uses.
        for (int i = 0; i < mzs.Count; i++)
        {
            for (int j = 0; j < mzs.Count; j++)
            {
                MapPath p = new MapPath();
                p.start = mzs[i];
                p.end = mzs[j];

                if (p.start.type == MapZoneType.Finish || p.end.type == MapZoneType.Start)
                    continue;

                if (p.start.type == MapZoneType.Start && p.end.type == MapZoneType.Finish)
                    continue;

                p.path = FindPath(chapter, p.start, p.end, cd, profile, out p.pathLen, out p.endLen);
                if (p.pathLen > 0.0f)
                    paths.Add(p);
            }
        }

        // indices holds the chosen token-zone index for each position in the route; bestLen starts
        // high so that any real route beats it.
        int[] indices = new int[csc.neededTokens];
        float bestLen = 10000000.0f;
        List<MapPath> bestPath = null;

        // Tries every ordered choice of the needed number of token zones between start and finish
        // and keeps the cheapest; a chapter that needs no tokens has no such route.
        if (csc.neededTokens > 0)
            TravellingSalesMan(indices, 0, csc.neededTokens, intermediateMzs, start, end, paths, ref bestLen, ref bestPath);

        // Fix the orientation of the subsequent paths
        if (bestPath != null)
        {
            // The first leg is reversed when its start touches the next leg, and each later leg
            // when its end touches the previous leg, as that leg stands after any reversal of its
            // own. A reversal swaps the endpoints and reverses the zone list in place.
            int count = bestPath.Count;
            for (int i = 0; i < bestPath.Count; i++)
            {
                MapPath current = bestPath[i];
                bool flip = false;
                if (i == 0 && count > 1)
                {
                    MapPath next = bestPath[i + 1];
                    if (current.start == next.start ||
                        current.start == next.end)
                        flip = true;
                }
                else if (i > 0)
                {
                    MapPath prev = bestPath[i - 1];
                    if (current.end == prev.start ||
                        current.end == prev.end)
                        flip = true;
                }

                if (flip)
                {
                    MapZone t = current.start;
                    current.start = current.end;
                    current.end = t;
                    current.path.Reverse();
                }
            }
        }

        return bestPath;
    }

    /// <summary>
    /// Recursive search: depth is the route position being filled, and each zone index not used in
    /// positions 0 to depth-1 is tried there. At the last position it builds start, tokens and end,
    /// then adds up the legs. The number of orderings is n!/(n-k)!, e.g. 4 token zones with 2
    /// needed give 12.
    /// </summary>
    private static void TravellingSalesMan(int[] indices, int depth, int nodes,
            List<MapZone> intermediateZones, MapZone start, MapZone end, List<MapPath> paths,
            ref float bestPathLen, ref List<MapPath> bestPath)
    {
        int tmp = intermediateZones.Count;
        for (int i = 0; i < tmp; i++)
        {
            bool used = false;
            for (int j = 0; j < depth && !used; j++)
            {
                if (indices[j] == i)
                    used = true;
            }

            if (used)
                continue;

            // Only logs; the assignment below still runs.
            if (depth < 0 || depth >= indices.Length)
                Debug.LogError("Out of range: " + depth + " vs " + indices.Length);

            indices[depth] = i;
            if (depth == nodes - 1)
            {
                MapZone[] testPath = new MapZone[nodes + 2];
                testPath[0] = start;
                testPath[nodes + 1] = end;

                MapPath[] realPath = new MapPath[nodes + 1];

                for (int j = 0; j < nodes; j++)
                {
                    testPath[j + 1] = intermediateZones[indices[j]];
                }

                string dbg = string.Empty;
                for (int j = 0; j < testPath.Length; j++)
                {
                    dbg += testPath[j] + " -> ";
                }

                float testPathLen = 0.0f;
                bool found = false;
                // An ordering is abandoned when a leg is missing, when a leg has zero length or
                // when the running sum reaches the best so far.
                for (int j = 0; j < nodes + 1 && !found; j++)
                {
                    MapPath mapPath = GetPathLen(paths, testPath[j], testPath[j + 1]);
                    if (mapPath == null)
                    {
                        found = true;
                        break;
                    }

                    dbg += " -> " + testPath[j + 1] + "(" + mapPath.pathLen + ")";

                    realPath[j] = mapPath;
                    float testLen = mapPath.pathLen;
                    if (testLen == 0.0f)
                    {
                        found = true;
                    }

                    testPathLen += testLen;
                    if (testPathLen >= bestPathLen)
                    {
                        found = true;
                    }

                    // Each leg's length counts its start zone but not its end zone, so each zone
                    // is counted once; only the finish zone is left out, and its own cost is added
                    // here, after the pruning check.
                    if (j == nodes)
                    {
                        testPathLen += mapPath.endLen;
                    }
                }

                if (found)
                    continue;

                // Strictly less, so of two equal routes the first found is kept.
                if (testPathLen < bestPathLen)
                {
                    bestPathLen = testPathLen;
                    bestPath = new List<MapPath>(realPath);
                }
            }
            else
            {
                TravellingSalesMan(indices, depth + 1, nodes, intermediateZones, start, end, paths, ref bestPathLen, ref bestPath);
            }
        }
    }

    /// <summary>
    /// Despite the name, returns the leg object for the exact ordered pair (a, b), or null, using a
    /// linear search.
    /// </summary>
    private static MapPath GetPathLen(List<MapPath> paths, MapZone a, MapZone b)
    {
        for (int i = 0; i < paths.Count; i++)
        {
            MapPath p = paths[i];
            if (p.start == a && p.end == b)
            {
                return p;
            }
        }

        return null;
    }

    /// <summary>
    /// Cost per zone is its best time, or 0 below VisibleAndUnlocked. With chapterMapSearch, fixed
    /// costs by level replace that: Hidden 0, locked 2, unlocked 1 and completed 0.5, so locked
    /// zones become passable. Inaccessible zones always get 0.
    /// </summary>
    public static List<MapZone> FindPath(int chapter, MapZone start, MapZone end, ChapterData cd,
            Profile profile, out float pathLen, out float endLen, bool chapterMapSearch = false)
    {
        foreach (MapZone mz in cd.mapZones)
        {
            mz.pathFind_ancestor = null;
            ZoneState zs = profile.GetZoneState(chapter, mz.x, mz.y);
            float cost = zs.time;

            if (zs.level < ZoneStateLevel.VisibleAndUnlocked)
                cost = 0.0f;

            if (chapterMapSearch)
            {
                switch (zs.level)
                {
                    case ZoneStateLevel.Hidden:
                        cost = 0.0f;
                        break;
                    case ZoneStateLevel.VisibleAndLocked:
                        cost = 2.0f;
                        break;
                    case ZoneStateLevel.VisibleAndUnlocked:
                        cost = 1.0f;
                        break;
                    case ZoneStateLevel.Completed:
                        cost = 0.5f;
                        break;
                }
            }

            if (!mz.IsAccessible())
                cost = 0.0f;

            mz.pathFind_cost = cost;
            mz.pathFind_costAncestor = 0;
        }

        // Same zone: a one-element path with both lengths 0, which CalculateOptimalPaths treats as
        // no leg.
        if (start == end)
        {
            List<MapZone> path2 = new List<MapZone>();
            path2.Add(start);
            pathLen = 0.0f;
            endLen = 0.0f;
            return path2;
        }

        // An impassable endpoint means there is no path.
        if (start.pathFind_cost == 0.0f || end.pathFind_cost == 0.0f)
        {
            pathLen = 0.0f;
            endLen = 0.0f;
            return null;
        }

        // Queue-based relaxation: a zone is queued again whenever a cheaper cost via another
        // ancestor turns up, and an ancestor cost of 0 marks it as not reached yet.
        Queue<MapZone> queue = new Queue<MapZone>();
        queue.Enqueue(start);

        List<MapZone> path;
        while (queue.Count > 0)
        {
            MapZone mz = queue.Dequeue();

            path = GetNeighbours(mz, cd);

            float selfAndAncestorCost = mz.pathFind_cost + mz.pathFind_costAncestor;
            for (int i = 0; i < path.Count; i++)
            {
                MapZone nmz = path[i];
                // The start never gets an ancestor, so the walk back from the end stops there.
                if (nmz == start)
                {
                    continue;
                }

                if (selfAndAncestorCost < nmz.pathFind_costAncestor ||
                    nmz.pathFind_costAncestor == 0)
                {
                    nmz.pathFind_ancestor = mz;
                    nmz.pathFind_costAncestor = selfAndAncestorCost;
                    queue.Enqueue(nmz);
                }
            }
        }

        if (end.pathFind_ancestor == null)
        {
            pathLen = 0.0f;
            endLen = 0.0f;
            return null;
        }

        path = new List<MapZone>();
        MapZone zone;
        // Walks back from the end, inserting at the front, so the list runs from start to end with
        // both ends included.
        for (zone = end; zone != null; zone = zone.pathFind_ancestor)
        {
            path.Insert(0, zone);
        }

        // Example: start cost 2, middle zone 3, end 4 give pathLen 5 (every zone except the end)
        // and endLen 4.
        pathLen = end.pathFind_costAncestor;
        endLen = end.pathFind_cost;

        return path;
    }

    /// <summary>
    /// Offset hex grid: left and right neighbours lie in the same row, while even rows reach x-1
    /// and x in the rows above and below, and odd rows reach x and x+1. Only zones with a positive
    /// pathFind_cost, as set by FindPath, are returned.
    /// </summary>
    private static List<MapZone> GetNeighbours(MapZone mz, ChapterData cd)
    {
        int y = mz.y;
        int x = mz.x;

        List<MapZone> n = new List<MapZone>();

        MapZone nmz = cd.GetMapZone(x - 1, y);
        if (nmz != null && nmz.pathFind_cost > 0)
            n.Add(nmz);

        nmz = cd.GetMapZone(x + 1, y);
        if (nmz != null && nmz.pathFind_cost > 0)
            n.Add(nmz);

        if ((y & 1) == 0)
        {
            nmz = cd.GetMapZone(x - 1, y - 1);
            if (nmz != null && nmz.pathFind_cost > 0)
                n.Add(nmz);

            nmz = cd.GetMapZone(x, y - 1);
            if (nmz != null && nmz.pathFind_cost > 0)
                n.Add(nmz);

            nmz = cd.GetMapZone(x - 1, y + 1);
            if (nmz != null && nmz.pathFind_cost > 0)
                n.Add(nmz);

            nmz = cd.GetMapZone(x, y + 1);
            if (nmz != null && nmz.pathFind_cost > 0)
                n.Add(nmz);
        }
        else
        {
            nmz = cd.GetMapZone(x, y - 1);
            if (nmz != null && nmz.pathFind_cost > 0)
                n.Add(nmz);

            nmz = cd.GetMapZone(x + 1, y - 1);
            if (nmz != null && nmz.pathFind_cost > 0)
                n.Add(nmz);

            nmz = cd.GetMapZone(x, y + 1);
            if (nmz != null && nmz.pathFind_cost > 0)
                n.Add(nmz);

            nmz = cd.GetMapZone(x + 1, y + 1);
            if (nmz != null && nmz.pathFind_cost > 0)
                n.Add(nmz);
        }

        return n;
    }
}
