extern alias server;
using System.IO;

namespace Valdara.Tests
{
    /// <summary>
    /// 测试共用一个进程内的桩服务器（端口固定），用data.json的数据，第一次用到时启动
    /// </summary>
    public static class Stub
    {
        static server::Valdara.Server.StubServer server;

        public static void Ensure()
        {
            lock (typeof(Stub))
            {
                if (server == null)
                    server = server::Valdara.Server.StubServer.Start(File.ReadAllText("data.json"));
            }
        }
    }
}
