/*
 * Plain pairing of a reward id with its count.
 */
using UnityEngine;

public class RewardInfo
{
    public int id;
    public int count;
    public RewardInfo(int id, int count)
    {
        this.id = id;
        this.count = count;
    }
}
