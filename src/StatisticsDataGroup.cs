/*
 * Holds one level group's percentage share, member count, level sum and average.
 */
using UnityEngine;

public class StatisticsDataGroup
{
    public float Percent;
    public int Count;
    public long TotalData;
    public long AvgData;
}
