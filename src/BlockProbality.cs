/*
 * Serializable block entry holding a selection weight, count, index and distance limits, and
 * runtime selection state. Clone returns a shallow copy, so copies share the same Transform.
 */
using UnityEngine;

[System.Serializable]
public class BlockProbality {
    public string blockName;
    public Transform block;
    public float probability = 100f;
    public string hash;
    public int maxCount;
    public int minIndex;
    public int maxIndex;
    public int minDist;

    public float cumulativeProb;
    
    public int counter;
    public bool suitable;
    public int lastUsedIndex;
    public BlockProbality Clone () {
        return this.MemberwiseClone() as BlockProbality;
    }
}
