/*
 * Converts between message dictionaries and the STT text form, where each entry is key@=value/ and
 * a value's own "@" and "/" are escaped as "@A" and "@S". A nested dictionary is serialized first
 * and then escaped as a whole, so it sits inside a single outer value; Deserialize reverses this
 * by decoding once and recursing. Deserialize<T> fills a message with both the raw text and the
 * parsed dictionary.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Valdara.SDK
{
    //序列化和反序列化
    /// <summary>
    /// 序列化&反序列化
    /// </summary>
    public static class STTSerializer
    {
        /// <summary>
        /// 序列化
        /// </summary>
        public static string Serialize<T>(T Message) where T : BaseMessage
        {
            //rid@=643724/type@=loginreq/
            return Serialize(Message.Datas);
        }
        /// <summary>
        /// 序列化
        /// </summary>
        public static string Serialize(Dictionary<string, object> Msg)
        {
            StringBuilder strBuir = new StringBuilder();
            // Keys are written as they are; only values pass through ParamEncode.
            foreach (string key in Msg.Keys)
            {
                object v = Msg[key];
                string valStr = string.Empty;
                if (v is Dictionary<string, object>)
                {
                    // Example: {id:5} nested under sui serializes to "id@=5/", then escapes to
                    // "id@A=5@S", giving the outer entry "sui@=id@A=5@S/".
                    valStr = (Serialize(v as Dictionary<string, object>)).ParamEncode();
                }
                else
                {
                    valStr = v.ToString().ParamEncode();
                }
                strBuir.Append(key + "@=" + valStr + "/");
            }
            return strBuir.ToString();
        }
        /// <summary>
        /// 加密一个字符串
        /// </summary>
        public static string ParamEncode(this string str)
        {
            // Order matters: "@" is escaped before "/", otherwise the "@" introduced by "@S" would
            // be escaped again. Example: "a/b@c" becomes "a/b@Ac", then "a@Sb@Ac".
            return str.Replace("@", "@A").Replace("/", "@S");
        }
        /// <summary>
        /// 解密一个字符串
        /// </summary>
        public static string ParamDecode(this string str)
        {
            // Decoding runs in the reverse order, "@S" first, so an encoded literal "@S" ("@AS")
            // is not misread; "a@Sb@Ac" gives "a/b@Ac", then "a/b@c".
            return str.Replace("@S", "/").Replace("@A", "@");
        }
        #region 反序列化
        static char[] _kvSpliter = new char[] { '/' };
        static string[] _EqualSpliter = new string[] { "@=" };
 
        /// <summary>
        /// 反序列化
        /// </summary>
        public static T Deserialize<T>(T msg, string MessageBody) where T : BaseMessage
        {
            msg.MessageBody = MessageBody;
            msg.setDatas(Deserialize(MessageBody));
            return msg;
        }
        /// <summary>
        /// 反序列化
        /// </summary>
        public static Dictionary<string, object> Deserialize(string msg)
        {
            //type@=chatmessage/ownerw@=0/
            var dicBack = new Dictionary<string, object>();
            // Empty pieces are dropped, so a trailing '/' yields no entry; an escaped nested value
            // holds no raw '/', so it stays in one piece.
            var kvs = msg.Split(_kvSpliter, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < kvs.Length; i++)
            {
                // A limit of 2 splits at the first "@=" only, leaving any later "@=" in the value.
                var kvp = kvs[i].Split(_EqualSpliter, 2, StringSplitOptions.None);
                if (kvp.Length == 1)
                {
                    //可能是空值
                    if (!dicBack.ContainsKey(kvp[0]))
                    {
                        dicBack.Add(kvp[0], string.Empty);
                    }
                    continue;
                }
                var key = kvp[0];
                var value = kvp[1];
                if (string.IsNullOrEmpty(value))
                {
                    // On a repeated key, the first occurrence wins, here and in the branches
                    // below.
                    if (!dicBack.ContainsKey(key))
                    {
                        dicBack.Add(key, value);
                    }
                    continue;
                }
                //判断是否为数组内容
                // Only a nested entry holds an escaped "@=" ("@A="); a plain value with '@' has "@A"
                // alone and stays text.
                if (value.Contains("@A="))
                {
                    value = value.ParamDecode();
                    // Example: value "id@A=5@Snick@A=x@S" decodes to "id@=5/nick@=x/" and parses
                    // to {id:"5", nick:"x"}; nested values stay strings until GetValue converts
                    // them.
                    var newDic = Deserialize(value);
                    if (!dicBack.ContainsKey(key))
                    {
                        dicBack.Add(key, newDic);
                    }
                }
                else
                {
                    value = value.ParamDecode();
                    if (!dicBack.ContainsKey(key))
                    {
                        dicBack.Add(key, value);
                    }
                }
            }
            return dicBack;
        }
        #endregion
    }
}
