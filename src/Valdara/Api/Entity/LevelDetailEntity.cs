namespace Valdara.Api.Entity
{
    using System;

    /// <summary>
    /// One user level; score is the experience value.
    /// </summary>
    [Serializable]
    public class LevelDetailEntity
    {
        /// <summary>
        /// 用户等级
        /// </summary>
        public int lv;
        /// <summary>
        ///  用户等级图标
        /// </summary>
        public string pic;
        /// <summary>
        /// 	移动端用户等级图标
        /// </summary>
        public string mpic;
        /// <summary>
        /// 	等级名称
        /// </summary>
        public string name;
        /// <summary>
        /// 	PC 端用户等级图标，大图
        /// </summary>
        public string pic_url;
        /// <summary>
        /// 用户经验值
        /// </summary>
        public int score;

    }
}
