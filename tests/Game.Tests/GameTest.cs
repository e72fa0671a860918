using System;
using System.Linq;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>Each test starts from a fresh world and fails on an exception the engine logged.</summary>
    public abstract class GameTest : IDisposable
    {
        protected GameTest()
        {
            Host.Reset();
            Host.EchoLog = false;
        }

        public virtual void Dispose()
        {
            string[] exceptions = Host.Log.Where(l => l.type == LogType.Exception).Select(l => l.message).ToArray();
            Host.Reset();
            if (exceptions.Length > 0) throw new Exception("Logged exceptions:\n" + string.Join("\n", exceptions));
        }

        protected static bool Logged(string text) => Host.Log.Any(l => l.message.Contains(text));
    }
}
