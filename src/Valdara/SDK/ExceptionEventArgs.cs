/*
 * Describes a failure passed to the client's OnError event: the stage where it happened (connect,
 * receive or send) and the exception.
 */
using System;

namespace Valdara.SDK
{
    /// <summary>
    /// 出错的环节
    /// </summary>
    public enum ExceptionState
    {
        Connect, //连接
        Receive, //接收
        Send, //发送
    }
    /// <summary>
    /// 连接出错的参数
    /// </summary>
    public class ExceptionEventArgs : EventArgs
    {
        /// <summary>
        /// Both values are set only here, because the properties have private setters.
        /// </summary>
        public ExceptionEventArgs(ExceptionState state, Exception error)
        {
            this.State = state;
            this.Error = error;
        }
        /// <summary>
        /// 出错的环节
        /// </summary>
        public ExceptionState State { get; private set; }
        /// <summary>
        /// 错误
        /// </summary>
        public Exception Error { get; private set; }
    }
}
