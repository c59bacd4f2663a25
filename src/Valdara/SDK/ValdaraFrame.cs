/*
 * Converts between messages and the byte frames of the chat protocol. Pack wraps the UTF-8 STT
 * text in the header described above. Unpack cuts finished frames off the front of a receive
 * buffer.
 */
using System.Collections.Generic;
using System.Text;

namespace Valdara.SDK
{
    /// <summary>
    /// 封包&拆包：长度(int32) 长度(int32) 消息类型(int16) 0 0 STT文本 0，长度不算第一个长度字段
    /// </summary>
    public static class ValdaraFrame
    {
        /// <summary>
        /// 封包
        /// </summary>
        public static byte[] Pack(BaseMessage msg)
        {
            var text = Encoding.UTF8.GetBytes(STTSerializer.Serialize(msg));
            // len counts the second length field (4), the type (2), two zero bytes, the text and
            // the trailing zero. A 10-byte text gives len 19 and a 23-byte frame. Both lengths are
            // little-endian, and the array's default zeros fill bytes 10, 11 and the last byte.
            int len = text.Length + 9;
            var frame = new byte[len + 4];
            for (int i = 0; i < 4; i++)
            {
                frame[i] = frame[i + 4] = (byte)(len >> (8 * i));
            }
            frame[8] = (byte)(short)msg.MsgType;
            frame[9] = (byte)((short)msg.MsgType >> 8);
            text.CopyTo(frame, 12);
            return frame;
        }
        /// <summary>
        /// 从缓冲区取出所有完整的包，返回它们的STT文本，不完整的部分留在缓冲区
        /// </summary>
        public static List<string> Unpack(List<byte> buffer)
        {
            var texts = new List<string>();
            while (buffer.Count >= 4)
            {
                // Reads the first length, little-endian. The text is taken as len minus 9 bytes
                // from offset 12, which leaves out the trailing zero.
                int len = buffer[0] | buffer[1] << 8 | buffer[2] << 16 | buffer[3] << 24;
                if (buffer.Count < len + 4)
                {
                    break;
                }
                texts.Add(Encoding.UTF8.GetString(buffer.GetRange(12, len - 9).ToArray()));
                buffer.RemoveRange(0, len + 4);
            }
            return texts;
        }
    }
}
