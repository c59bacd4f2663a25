/*
 * Gives each test a fresh engine and its own temporary persistentDataPath. It also clears
 * process-wide statics that a previous test could have filled. Dispose resets the engine again and
 * deletes the directory; the assembly attribute runs tests one at a time because of this shared
 * state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Valdara.Tests
{
    /// <summary>
    /// 每个测试：全新的引擎和自己的临时persistentDataPath
    /// </summary>
    public abstract class EngineTest : IDisposable
    {
        /// <summary>
        /// A new GUID per instance keeps the directories of successive tests apart.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "valdara-test-" + Guid.NewGuid().ToString("N"));

        protected EngineTest()
        {
            Directory.CreateDirectory(dir);
            Application.persistentDataPath = dir;
            Engine.Reset();
            // 一次安装的进程内状态：账号、cookie、弹幕池、通用屏蔽词
            typeof(UsersManage).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            LoginWebView.CookieDict = new Dictionary<string, string>();
            DanmuPaiBanTextMeshPro.DanmuPool.Clear();
            FilterWordManage.FilterWords = null;
        }

        public void Dispose()
        {
            Engine.Reset();
            // Recursive delete removes everything the test wrote under the directory.
            Directory.Delete(dir, true);
        }
    }
}
