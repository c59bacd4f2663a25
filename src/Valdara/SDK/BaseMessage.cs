/*
 * Holds one protocol message as a SafeDictionary of fields, together with its raw STT text and the
 * type that Pack writes into the frame header.
 */
using System.Collections.Generic;

namespace Valdara.SDK
{
    /// <summary>
    /// 消息基类
    /// </summary>
    public class BaseMessage : SafeDictionary
    {
        /// <summary>
        /// 包装一个已解析的消息，与其共用同一份数据
        /// </summary>
        public BaseMessage(BaseMessage msg) : base(msg.Datas)
        {
            // MsgType has a private setter, so only the constructors set it, and the copy keeps
            // the source's type.
            this.MessageBody = msg.MessageBody;
            this.MsgType = msg.MsgType;
        }
        /// <summary>
        /// 新建一个消息，数据中只有type
        /// </summary>
        public BaseMessage(string type, MsgType msgType)
        {
            this.type = type;
            this.MsgType = msgType;
        }
        /// <summary>
        /// 原始的STT文本
        /// </summary>
        public string MessageBody { get; set; }
        /// <summary>
        /// 发送时使用的消息类型
        /// </summary>
        public MsgType MsgType { get; private set; }
        /// <summary>
        /// 设置字典的值
        /// </summary>
        public void setDatas(Dictionary<string, object> datas)
        {
            this.Datas = datas;
        }
    }
}
