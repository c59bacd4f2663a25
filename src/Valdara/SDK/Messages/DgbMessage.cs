namespace Valdara.SDK.Messages
{
    /// <summary>
    /// 礼物赠送
    /// </summary>
    public class DgbMessage : BaseMessage
    {
        /// <summary>
        /// Fields are read from the data on every access and are not cached.
        /// </summary>
        public DgbMessage(BaseMessage msg) : base(msg){}
        /// <summary>
        /// 直播间Id
        /// </summary>
        public int rid => GetValue("rid", 0);
        /// <summary>
        /// 直播间分组ID
        /// </summary>
        public int gid => GetValue("gid", 0);
        /// <summary>
        /// 赠送礼物的用户Id
        /// </summary>
        public int uid => GetValue("uid", 0);
        /// <summary>
        /// 礼物Id
        /// </summary>
        public int gfid => GetValue("gfid", 0);
        /// <summary>
        /// 是否连续赠送标识(1：连续赠送)
        /// </summary>
        public int gs => GetValue("gs", 0);
        /// <summary>
        /// 赠送礼物的用户昵称
        /// </summary>
        public string nn => GetValue("nn", string.Empty);
        /// <summary>
        /// 男女标识
        /// </summary>
        public int str => GetValue("str", 0);
        /// <summary>
        /// 赠送礼物的用户级别
        /// </summary>
        public int level => GetValue("level", 0);
        /// <summary>
        /// 赠送礼物的实际生效观看时长
        /// </summary>
        public int dw => GetValue("dw", 0);
        /// <summary>
        /// 礼物连续发送数量
        /// </summary>
        public int gfcnt => GetValue("gfcnt", 1);
        /// <summary>
        /// 本次连击点数
        /// </summary>
        public int hits => GetValue("hits", 1);
        /// <summary>
        /// 酬勤等级
        /// </summary>
        public int dlv => GetValue("dlv", 0);
        /// <summary>
        /// 酬勤人数
        /// </summary>
        public int dc => GetValue("dc", 0);
        /// <summary>
        /// 铂金酬勤等级/暂无
        /// </summary>
        public int bdl => GetValue("bdl", 0);
        /// <summary>
        /// 权限分组
        /// </summary>
        public int rg => GetValue("rg", 1);
        /// <summary>
        /// 权限等级
        /// </summary>
        public int pg => GetValue("pg", 1);
        /// <summary>
        /// 房间等级称号
        /// </summary>
        public int rpid => GetValue("rpid", 0);
        /// <summary>
        /// 等级系统开始时间
        /// </summary>
        public int slt => GetValue("slt", 0);
        /// <summary>
        /// 等级系统结束时间
        /// </summary>
        public int elt => GetValue("elt", 0);
    }
}
