/*
 * Wraps a string-keyed dictionary and gives subclasses typed reads and writes over it; deriving
 * from EventArgs lets an instance be passed as an event argument.
 */
using System;
using System.Collections.Generic;

namespace Valdara.SDK
{
    /// <summary>
    /// 安全字典的值
    /// </summary>
    public class SafeDictionary : EventArgs
    {
        public SafeDictionary()
        {
            this.Datas = new Dictionary<string, object>();
        }
        public SafeDictionary(Dictionary<string, object> datas)
        {
            // Stores the given dictionary itself, so writes through SetValue change the caller's
            // dictionary too; dyUserInfo relies on this to view a nested dictionary in place.
            Datas = datas;
        }
        /// <summary>
        /// 字典的值
        /// </summary>
        public Dictionary<string, object> Datas { get; protected set; }

        public string type
        {
            get
            {
                return GetValue("type", string.Empty);
            }
            set
            {
                SetValue("type", value);
            }
        }
        /// <summary>
        /// 设置一个值，如果没有key，则添加
        /// </summary>

        protected void SetValue(string key, object value)
        {
            if (Datas.ContainsKey(key))
            {
                Datas[key] = value;
            }
            else
            {
                Datas.Add(key, value);
            }
        }
        /// <summary>
        /// 获取一个值，如果没有key，返回默认值
        /// </summary>
        protected T GetValue<T>(string key, T defaultValue)
        {
            if (Datas.ContainsKey(key))
            {
                var targetType = typeof(T);
                try
                {
                    // Enums parse from the value's text, either a member name or a number such as
                    // "4"; an unmatched name throws and falls to the default.
                    if (targetType.IsEnum)
                    {
                        return (T)Enum.Parse(targetType, Datas[key].ToString());
                    }
                    // Example: a stored "643724" with an int default converts to 643724, while
                    // "abc" throws FormatException and returns the default.
                    return (T)Convert.ChangeType(Datas[key], targetType);
                }
                catch
                {
                    return defaultValue;
                }
            }
            else
            {
                return defaultValue;
            }
        }
    }
}
