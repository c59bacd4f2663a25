/*
 * Exposes a chat message's fields as typed properties over the parsed key-value data of the
 * message it wraps. Each property converts its key only on the first read and caches the result in
 * a private field guarded by a flag, so repeated reads skip the conversion, but later changes made
 * straight to the data are not seen. Missing or unconvertible keys give the default passed to
 * GetValue, usually 0 or an empty string. txt is the only property with a setter, and that setter
 * writes both the cache and the data.
 */
namespace Valdara.SDK.Messages
{
    /// <summary>
    /// 聊天信息
    /// </summary>
    public class ChatMessage : BaseMessage
    {
        public ChatMessage(BaseMessage msg) : base(msg) { }
        /// <summary>
        /// Each backing field pairs with a flag because 0 or an empty string can be a real
        /// converted value, so the field alone cannot show whether the key was read yet.
        /// </summary>
        private int _rev;
        private bool _revHasValue;
        /// <summary>
        /// 房间管理员等级(勋章等级)
        /// </summary>
        public int rev
        {
            get
            {
                // Example: with "rev" stored as "3", the first read converts it to 3 and sets the
                // flag, and later reads return 3 without touching the data.
                if (!_revHasValue)
                {
                    _rev = GetValue("rev", 0);
                    // Once set, the flag is never reset, so each value is fetched at most once per
                    // instance.
                    _revHasValue = true;
                }
                return _rev;
            }
        }
        private string _bnn;
        private bool _bnnHasValue;
        /// <summary>
        /// 用户徽章名称
        /// </summary>
        public string bnn
        {
            get
            {
                if (!_bnnHasValue)
                {
                    // An absent key caches string.Empty, so this never returns null for a missing
                    // key.
                    _bnn = GetValue("bnn", string.Empty); _bnnHasValue = true;
                }
                return _bnn;
            }
        }
        private int _bl;
        private bool _blHasValue;
        /// <summary>
        /// 等级
        /// </summary>
        public int bl
        {
            get
            {
                if (!_blHasValue)
                {
                    _bl = GetValue("bl", 0); _blHasValue = true;
                }
                return _bl;
            }
        }
        private int _rid;
        private bool _ridHasValue;
        /// <summary>
        /// 直播间ID
        /// </summary>
        public int rid
        {
            get
            {
                if (!_ridHasValue)
                {
                    _rid = GetValue("rid", 0); _ridHasValue = true;
                }
                return _rid;
            }
        }
        private int _gid;
        private bool _gidHasValue;
        /// <summary>
        /// 直播间分组ID
        /// </summary>
        public int gid
        {
            get
            {
                if (!_gidHasValue)
                {
                    _gid = GetValue("gid", 0); _gidHasValue = true;
                }
                return _gid;
            }
        }
        private int _uid;
        private bool _uidHasValue;
        /// <summary>
        /// 发送此消息的用户ID
        /// </summary>
        public int uid
        {
            get
            {
                if (!_uidHasValue)
                {
                    // Example: "uid" stored as "12ab" fails conversion, so 0 is cached and
                    // returned on every later read.
                    _uid = GetValue("uid", 0); _uidHasValue = true;
                }
                return _uid;
            }
        }
        private string _cid;
        private bool _cidHasValue;
        /// <summary>
        /// 发送此消息客户端的ID
        /// </summary>
        public string cid
        {
            get
            {
                if (!_cidHasValue)
                {
                    _cid = GetValue("cid", string.Empty); _cidHasValue = true;
                }
                return _cid;
            }
        }
        private string _nn;
        private bool _nnHasValue;
        /// <summary>
        /// 发送此消息用户的昵称
        /// </summary>
        public string nn
        {
            get
            {
                if (!_nnHasValue)
                {
                    _nn = GetValue("nn", string.Empty); _nnHasValue = true;
                }
                return _nn;
            }
        }

        private string _txt;
        private bool _txtHasValue;
        /// <summary>
        /// 文本信息
        /// </summary>
        public string txt
        {
            get
            {
                if (!_txtHasValue)
                {
                    _txt = GetValue("txt", string.Empty); _txtHasValue = true;
                }
                return _txt;
            }
            // The setter writes both the cache and the underlying data, so a later getter and a
            // serialization of the data both see the new text.
            set
            {
                _txt = value;
                SetValue("txt", value);
            }
        }
        private long _level;
        private bool _levelHasValue;
        /// <summary>
        /// 用户等级
        /// </summary>
        public long level
        {
            get
            {
                if (!_levelHasValue)
                {
                    // The default 0 is an int, so the stored text is converted to int and then
                    // widened to long; a value beyond int range throws in the conversion and
                    // caches 0.
                    _level = GetValue("level", 0); _levelHasValue = true;
                }
                return _level;
            }
        }
        private int _gt;
        private bool _gtHasValue;
        /// <summary>
        /// 表情文字类型(后续升级文字替换表情需要)
        /// </summary>
        public int gt
        {
            get
            {
                if (!_gtHasValue)
                {
                    _gt = GetValue("gt", 0); _gtHasValue = true;
                }
                return _gt;
            }
        }
        private long _col;
        private bool _colHasValue;
        /// <summary>
        /// 颜色
        /// </summary>
        public long col
        {
            get
            {
                if (!_colHasValue)
                {
                    // Uses the same int-typed default as level, so a number above int range also
                    // reads as 0 here.
                    _col = GetValue("col", 0); _colHasValue = true;
                }
                return _col;
            }
        }
        private int _ct;
        private bool _ctHasValue;
        /// <summary>
        /// 聊天内容类型
        /// </summary>
        public int ct
        {
            get
            {
                if (!_ctHasValue)
                {
                    _ct = GetValue("ct", 0); _ctHasValue = true;
                }
                return _ct;
            }
        }
        private int _rg;
        private bool _rgHasValue;
        /// <summary>
        /// 权限组ID，1：Guest 2：Normal 3：临时房管  4：房管 5：台标/超管 6：主播
        /// </summary>
        public int rg
        {
            get
            {
                if (!_rgHasValue)
                {
                    // Unlike the other int fields, this falls back to 1 when the key is missing or
                    // not a number.
                    _rg = GetValue("rg", 1); _rgHasValue = true;
                }
                return _rg;
            }
        }
        private RoomGroupType _pg;
        private bool _pgHasValue;
        /// <summary>
        /// 权限等级，对应protocol中的钻石/铂金酬勤用户信息
        /// </summary>
        public RoomGroupType pg
        {
            get
            {
                if (!_pgHasValue)
                {
                    // Parsed through Enum.Parse: a numeric text such as "4" or a member name
                    // works, and anything unparsable caches RoomGroupType.Normal.
                    _pg = GetValue("pg", RoomGroupType.Normal); _pgHasValue = true;
                }
                return _pg;
            }
        }
        private int _dlv;
        private bool _dlvHasValue;
        /// <summary>
        /// 当前酬勤等级
        /// </summary>
        public int dlv
        {
            get
            {
                if (!_dlvHasValue)
                {
                    _dlv = GetValue("dlv", 0); _dlvHasValue = true;
                }
                return _dlv;
            }
        }
        private int _dc;
        private bool _dcHasValue;
        /// <summary>
        /// 酬勤次数，当对应用户酬勤等级为0时，无此字段返回
        /// </summary>
        public int dc
        {
            get
            {
                if (!_dcHasValue)
                {
                    // A missing key caches 0, like any other absent field.
                    _dc = GetValue("dc", 0); _dcHasValue = true;
                }
                return _dc;
            }
        }
        private int _bdlv;
        private bool _bdlvHasValue;
        /// <summary>
        /// 酬勤等级
        /// </summary>
        public int bdlv
        {
            get
            {
                if (!_bdlvHasValue)
                {
                    _bdlv = GetValue("bdlv", 0); _bdlvHasValue = true;
                }
                return _bdlv;
            }
        }
    }
}
