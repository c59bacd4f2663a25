/*
 * Exposes the login reply's fields as typed properties over the base key-value data, either for a
 * fresh loginres message or for an already parsed one. Every getter converts the stored value on
 * each access, with no caching, and falls back to its default when the key is missing or
 * unconvertible; every setter adds or replaces the key. Most defaults are 0 or empty, but
 * roomgroup and pg default to 1.
 */
namespace Valdara.SDK.Messages
{
    //登录相应
    /// <summary>
    /// 登录成功(服务器到客户端)
    /// </summary>
    public class LoginResponse : BaseMessage
    {
        /// <summary>
        /// Starts a fresh message typed loginres in the ServerToClient direction; the next
        /// constructor instead wraps an existing parsed message.
        /// </summary>
        public LoginResponse() : base("loginres", MsgType.ServerToClient) { }
        public LoginResponse(BaseMessage msg) : base(msg) { }
        /// <summary>
        /// userid是客户端加密串中的值
        /// </summary>
        public int userid
        {
            get
            {
                // Parsed values arrive as strings, so "1234" converts to 1234 here; a value past
                // int range throws inside the conversion and yields 0.
                return GetValue("userid", 0);
            }
            set
            {
                SetValue("userid", value);
            }
        }
        /// <summary>
        /// 权限分组 (1：Guest 2：Normal 3：临时房管  4：房管 5：台标/超管  6：主播)
        /// </summary>
        public int roomgroup
        {
            get
            {
                // A missing key reads as 1, not 0, which is the lowest of the listed groups.
                return GetValue("roomgroup", 1);
            }
            set
            {
                SetValue("roomgroup", value);
            }
        }
        /// <summary>
        /// 权限等级 枚举1-9（短期，“白银酬勤办理用户”、“黄金酬勤办理用户”、“多期酬勤办理用户”、“容颜盛世守护用户”、“超级房管”）
        /// </summary>
        public int pg
        {
            get
            {
                // This also defaults to 1 when the key is absent.
                return GetValue("pg", 1);
            }
            set
            {
                SetValue("pg", value);
            }
        }
        /// <summary>
        /// sessionid用于维持客户端登录的状态（当连接断开重连时，需要将sessionid回传到服务器）
        /// </summary>
        public long sessionid
        {
            get
            {
                // The default 0L is a long, so a session id past int range is read in full.
                return GetValue("sessionid", 0L);
            }
            set
            {
                // The setter stores a boxed long; Serialize later writes it with ToString, so it
                // round-trips as digits.
                SetValue("sessionid", value);
            }
        }
        /// <summary>
        /// 用户名
        /// </summary>
        public string username
        {
            get
            {
                return GetValue("username", string.Empty);
            }
            set
            {
                SetValue("username", value);
            }
        }
        /// <summary>
        /// 昵称(逻辑昵称)
        /// </summary>
        public string nickname
        {
            get
            {
                return GetValue("nickname", string.Empty);
            }
            set
            {
                SetValue("nickname", value);
            }
        }
        /// <summary>
        /// 是否签到 1：已签 0：未签
        /// </summary>
        public int is_signed
        {
            get
            {
                // Any non-numeric stored value, such as "yes", makes the conversion throw and
                // reads as 0.
                return GetValue("is_signed", 0);
            }
            set
            {
                SetValue("is_signed", value);
            }
        }
        /// <summary>
        /// 当前签到天数
        /// </summary>
        public int signed_count
        {
            get
            {
                return GetValue("signed_count", 0);
            }
            set
            {
                SetValue("signed_count", value);
            }
        }
        /// <summary>
        /// 当前房间直播状态
        /// </summary>
        public int live_stat
        {
            get
            {
                return GetValue("live_stat", 0);
            }
            set
            {
                SetValue("live_stat", value);
            }
        }
        /// <summary>
        /// 当前酬勤等级为0时，酬勤间隔提示
        /// </summary>
        public int npv
        {
            get
            {
                return GetValue("npv", 0);
            }
            set
            {
                SetValue("npv", value);
            }
        }
        /// <summary>
        /// 用户最大的酬勤等级
        /// </summary>
        public int best_dlev
        {
            get
            {
                return GetValue("best_dlev", 0);
            }
            set
            {
                SetValue("best_dlev", value);
            }
        }
        public int cur_lev
        {
            get
            {
                // Reads the same way as the other int fields: a missing or unconvertible value
                // gives 0.
                return GetValue("cur_lev", 0);
            }
            set
            {
                SetValue("cur_lev", value);
            }
        }
    }
}
