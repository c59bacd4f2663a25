using System;
using System.IO;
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
        readonly string dir = Path.Combine(Path.GetTempPath(), "valdara-test-" + Guid.NewGuid().ToString("N"));

        protected EngineTest()
        {
            Directory.CreateDirectory(dir);
            Application.persistentDataPath = dir;
            Engine.Reset();
        }

        public void Dispose()
        {
            Engine.Reset();
            Directory.Delete(dir, true);
        }
    }
}
