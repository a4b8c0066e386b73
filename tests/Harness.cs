// Test helper shared by the job tests: the stand-in server in process on a free loopback port with a fresh data
// folder, a fresh persistentDataPath, the scenes built as the Player builds them, and frames stepped in real time.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.AspNetCore.Builder;
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public sealed class Harness : IDisposable
    {
        public readonly WebApplication Server;
        public readonly string ServerData, UnityData;
        readonly Commands commands = new Commands();

        public Harness(string scene = "LoginMenu", bool server = true)
        {
            string root = Path.Combine(Path.GetTempPath(), "store-tests", Guid.NewGuid().ToString("N"));
            ServerData = Path.Combine(root, "server");
            UnityData = Path.Combine(root, "unity");
            Environment.SetEnvironmentVariable("UNITY_DATA", UnityData);
            if (server)
            {
                Server = StoreServer.Program.Start("http://127.0.0.1:0", ServerData);
                Environment.SetEnvironmentVariable("WEB_SERVER", Server.Urls.First());
            }
            else Environment.SetEnvironmentVariable("WEB_SERVER", "http://127.0.0.1:9");
            Engine.Reset();
            Scenes.Register();
            if (scene != null) SceneManager.LoadSceneNow(scene);
        }

        static readonly Stopwatch clock = Stopwatch.StartNew();
        static double nextFrame;

        /// <summary>One frame of 1/60 s, paced in real time as the Player runs (never faster), so a `wait` gives the
        /// server at least as long as it has in the Player.</summary>
        public static void Frame()
        {
            nextFrame = Math.Max(nextFrame + 1.0 / 60, clock.Elapsed.TotalSeconds);
            int sleep = (int)((nextFrame - clock.Elapsed.TotalSeconds) * 1000);
            if (sleep > 0) Thread.Sleep(sleep);
            Engine.Step(1f / 60);
        }

        /// <summary>Steps frames until the condition holds; fails after the time limit (real seconds).</summary>
        public static void Until(Func<bool> condition, float seconds = 15, string what = null)
        {
            var clock = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(clock.Elapsed.TotalSeconds < seconds, "timed out waiting for " + (what ?? "condition"));
                Frame();
            }
        }

        /// <summary>Runs the Player's typed commands, a `wait` stepping frames as the Player does.</summary>
        public void Run(params string[] lines)
        {
            foreach (string line in lines)
            {
                commands.Run(line);
                Frame();
                while (!commands.Idle) Frame();
            }
        }

        public static GameObject Find(string name) => Commands.Find(name);

        public void Dispose()
        {
            Engine.Reset();
            Server?.StopAsync().Wait();
        }
    }
}
