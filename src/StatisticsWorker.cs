/*
 * Buckets samples by GroupData / 10 into ten groups and reports each group's average and share of
 * the count. AddInfo needs GroupData from 0 to 99, since other values index outside the array.
 */
using System.Linq;

public class StatisticsWorker
{
  private StatisticsDataGroup[] statisticsGroups;
  private int groupsFactor;

  public StatisticsWorker()
  {
    statisticsGroups = new StatisticsDataGroup[10];
    groupsFactor = 10;
  }
  public void AddInfo(long GroupData, long Data)
  {

    var groupIndex = GroupData / groupsFactor;
    var group = statisticsGroups[groupIndex];
    if (group == null)
    {
      group = new StatisticsDataGroup();

      statisticsGroups[groupIndex] = group;
    }
    group.Count++;
    group.TotalData += Data;
  }

  public StatisticsDataGroup[] Report()
  {
    int totalCount = 0;
    for (int i = 0; i < statisticsGroups.Length; i++)
    {
      if (statisticsGroups[i] == null) continue;
      totalCount += statisticsGroups[i].Count;

      statisticsGroups[i].AvgData = statisticsGroups[i].TotalData / statisticsGroups[i].Count;
    }
    // With no data the raw array, nulls included, comes back unsorted; otherwise only filled
    // groups, highest percent first.
    if (totalCount == 0) return statisticsGroups;
    for (int i = 0; i < statisticsGroups.Length; i++)
    {
      if (statisticsGroups[i] == null) continue;
      // Integer percentages: counts 1 and 2 give 33 and 66, so the total can fall short of 100.
      statisticsGroups[i].Percent = (statisticsGroups[i].Count * 100) / totalCount;

    }
    var orderStatistics = statisticsGroups.Where(d => d != null).OrderByDescending(d => d.Percent).ToArray();
    return orderStatistics;
  }

}
