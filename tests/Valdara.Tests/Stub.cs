/*
 * Shares one in-process stub server across all tests and restarts it only when the JSON data it
 * serves changes; Ensure brings back the default data.json.
 */
extern alias server;
using System.IO;

namespace Valdara.Tests
{
    /// <summary>
    /// 测试共用一个进程内的桩服务器（端口固定），默认用data.json的数据，第一次用到时启动
    /// </summary>
    public static class Stub
    {
        static server::Valdara.Server.StubServer server;
        static string data;

        public static void Ensure() { Use(File.ReadAllText("data.json")); }

        /// <summary>
        /// 换一份数据：重启服务器，下一个Ensure再换回来
        /// </summary>
        public static void Use(string json)
        {
            // The lock keeps concurrent tests from starting servers side by side, and the equality
            // check makes repeat calls with the same data cost nothing.
            lock (typeof(Stub))
            {
                if (data == json)
                    return;
                if (server != null)
                    server.Dispose();
                server = server::Valdara.Server.StubServer.Start(json);
                data = json;
            }
        }
    }
}
