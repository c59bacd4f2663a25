/*
 * An SQLite row for a viewed category: a name, a URL and the time it was last viewed in Unix
 * seconds. ID is assigned automatically on insert.
 */
using SQLite;

namespace SQLite4Unity3d {
    /// <summary>
    /// 浏览过的分类,Time为最近浏览的Unix秒
    /// </summary>
    public class HistoryCategory {

        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string Name { get; set; }
        public string Url { get; set; }
        public int Time { get; set; }
    }
}
