using System;
using System.Collections.Generic;
using System.Linq;
using Player;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The engine stand-in is one static scene: tests that use it run one at a time.</summary>
    [CollectionDefinition("engine", DisableParallelization = true)]
    public class EngineCollection { }

    /// <summary>A game started through the player's scene, with its log kept.</summary>
    public sealed class Play : IDisposable
    {
        public readonly List<string> Log = new List<string>();

        public Play(string game, int seed = 1) : this(() => Program.Start(game, seed)) { }

        public Play(Action build, int seed) : this(() => Program.Start(build, seed)) { }

        Play(Action start)
        {
            Application.logMessageReceived += Keep;
            start();
        }

        void Keep(string message, string stack, LogType type) { Log.Add(message); }

        public void Dispose() { Application.logMessageReceived -= Keep; }

        /// <summary>The values die was called with, in order.</summary>
        public List<int> Results
        {
            get { return Log.Where(l => l.StartsWith("result: ")).Select(l => int.Parse(l.Substring(8))).ToList(); }
        }

        public GameObject this[string nameOrPath]
        {
            get
            {
                GameObject go = Host.Find(nameOrPath);
                Assert.True(go != null, "no object " + nameOrPath);
                return go;
            }
        }

        public void Click(string nameOrPath) { Host.Click(this[nameOrPath]); }

        public void Click(GameObject go) { Host.Click(go); }

        public void Wait(float seconds) { Host.Run(seconds); }

        /// <summary>Runs frames until the condition holds; fails after the given simulated time.</summary>
        public void Until(Func<bool> condition, float seconds, string what = "condition")
        {
            float end = Time.time + seconds;
            while (!condition())
            {
                Assert.True(Time.time < end, what + " not reached by " + Time.time);
                Host.Step();
            }
        }

        /// <summary>Runs until die is called and checks it was called once, with the given result.</summary>
        public void Ends(int result, float seconds = 60)
        {
            Until(() => Results.Count > 0, seconds, "die");
            Host.Run(3);
            Assert.Equal(new List<int> { result }, Results);
        }
    }
}
