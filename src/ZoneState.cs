/*
 * Saved progress for one map zone, keyed by chapter and grid position.
 */
using UnityEngine;

public struct ZoneState
{
    public int chapter;
    public int x;
    public int y;
    public ZoneStateLevel level;
    public float time;
    public int starflags;
    public bool tokenCollected;

    /// <summary>
    /// E.g. chapter 2, x 5, y 7 gives 2007005; keys are distinct only while x and y stay below
    /// 1000.
    /// </summary>
    internal int GetHashValue()
    {
        return chapter * 1000 * 1000 + y * 1000 + x;
    }

    internal static int GetHashValue(int chapter, int x, int y)
    {
        return chapter * 1000 * 1000 + y * 1000 + x;
    }

    /// <summary>
    /// Counts the set bits, clearing one per pass, e.g. 0b101 gives 2.
    /// </summary>
    internal int GetStarCount()
    {
        int v = starflags;
        int c; // c accumulates the total bits set in v
        for (c = 0; v != 0; c++)
        {
            v &= v - 1; // clear the least significant bit set
        }

        return c;
    }

    /// <summary>
    /// Keeps the better of the two: union of stars and token, higher level, and the smallest
    /// nonzero time, where 0 means no time.
    /// </summary>
    public void Merge(ZoneState other)
    {
        starflags |= other.starflags;
        level = (ZoneStateLevel)Mathf.Max((int)level, (int)other.level);
        if (time == 0.0f)
            time = other.time;
        else if (other.time != 0.0f)
            time = Mathf.Min(time, other.time);
        tokenCollected |= other.tokenCollected;
    }
}
