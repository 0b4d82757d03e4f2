/// <summary>
/// Keeps one chapter's progress: ChapterStateCounters holds token, lock and zone tallies, and
/// ChapterState holds stars, times, flags and a seed. SetDirty raises its three dirty flags
/// together, and Merge combines only the unlocked flag. Copies of the struct share one counters
/// object, because ChapterStateCounters is a class.
/// </summary>
public class ChapterStateCounters
{
    public int collectedTokens = 0;
    public int neededTokens = 0;
    public int maxTokens = 0;
    public int locks = 0;
    public int locksLeft = 0;
    public int zones = 0;
    public int zonesCompleted = 0;
    public int zonesPerfected = 0;
};

public struct ChapterState
{
    public int chapter;
    public bool dirtyStars;
    public int stars;
    public int maxStars;
    public bool dirtyTime;
    public float chapterTime;
    public float chapterBestTime;
    public bool dirtyTokens;
    public ChapterStateCounters counters;
    public bool starPath;
    public bool completed;
    public bool unlocked;
    public int generatorSeed;

    internal void SetDirty()
    {
        dirtyStars = true;
        dirtyTime = true;
        dirtyTokens = true;
    }

    /// <summary>
    /// An OR, so a chapter unlocked in either state stays unlocked.
    /// </summary>
    public void Merge(ChapterState other)
    {
        unlocked |= other.unlocked;
    }
}
