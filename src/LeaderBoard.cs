using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif

public class LeaderBoardEntry
{
    public string friendId;
    public string displayName;
    public float score;
    public int status;

    public override string ToString()
    {
        return "(" + friendId + ", " + displayName + ", " + score + ", " + status + ")";
    }

    internal static LeaderBoardEntry HashtableToEntry(Hashtable ht)
    {
        if (ht == null)
            return null;

        return new LeaderBoardEntry()
        {
            displayName= ht["name"] as string,
            friendId = ht["id"] as string,
            score = (float)(double)ht["score"]
        };
    }
}

public class LeaderBoard
{
    public int chapter;
    public bool ascending;
    public string userId;
    public int endOfTournament;
    public int timeNow;
    public int timeOffset;
    public System.DateTime endOfTournamentDate;
    public List<LeaderBoardEntry> entries = new List<LeaderBoardEntry>();

    public void Sort()
    {
        if (ascending)
        {
            entries.Sort((x, y) => x.score.CompareTo(y.score));
        }
        else
        {
            entries.Sort((x, y) => y.score.CompareTo(x.score));
        }
    }

    public LeaderBoardEntry AddScore(float time, string friendId, string displayName)
    {
        LeaderBoardEntry lbe = null; ;
        foreach (LeaderBoardEntry e in entries)
        {
            if (e.friendId == friendId)
            {
                lbe = e;
                break;
            }
        }

        if (lbe == null)
        {
            lbe = new LeaderBoardEntry();
            lbe.friendId = friendId;
            lbe.displayName = displayName;
            entries.Add(lbe);
        }
        lbe.score = time;

        return lbe;
    }

    public LeaderBoardEntry GetHighscore()
    {
        if (entries.Count == 0)
            return null;
        return entries[0];
    }

    internal float GetUserScore()
    {
        foreach (LeaderBoardEntry lbe in entries)
        {
            if (lbe.friendId == userId)
                return lbe.score;
        }
        return 0;
    }

    public override string ToString()
    {
        string retVal = "[";
        foreach (LeaderBoardEntry lbe in entries)
        {
            retVal += lbe + ", ";
        }
        retVal += "]";
        return retVal;
    }

    internal LeaderBoardEntry FindPlayer(string id)
    {
        foreach (LeaderBoardEntry entry in entries)
        {
            if (entry.friendId == id)
                return entry;
        }

        return null;
    }

    internal List<LeaderBoardEntry> GetScoresInRange(float min, float max)
    {
        List<LeaderBoardEntry> ret = new List<LeaderBoardEntry>();

        foreach (LeaderBoardEntry entry in entries)
        {
            if (entry.score >= min && entry.score < max)
            {
                ret.Add(entry);
            }
        }
        return ret;
    }

    internal LeaderBoardEntry GetUser()
    {
        foreach (LeaderBoardEntry entry in entries)
        {
            if (entry.friendId == userId)
            {
                return entry;
            }
        }

        return null;
    }
}
