// The start: registers the scenes, runs the frame loop at 60 frames a second and takes typed commands on standard input.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            bool quit = false;
            Application.quitting += () => quit = true;
            Scenes.Register();
            SceneManager.LoadSceneNow(args.Length > 0 ? args[0] : "LoginMenu");
            var lines = new BlockingCollection<string>();
            new Thread(() => { string l; while ((l = Console.ReadLine()) != null) lines.Add(l); lines.CompleteAdding(); }) { IsBackground = true }.Start();
            var commands = new Commands();
            var clock = Stopwatch.StartNew();
            double last = 0;
            while (!quit)
            {
                // One command a frame, so each sees what the frame before it did.
                if (commands.Idle && lines.TryTake(out string line))
                    quit = !commands.Run(line);
                if (commands.Idle && lines.IsCompleted && lines.Count == 0) break;
                double now = clock.Elapsed.TotalSeconds;
                Engine.Step((float)Math.Min(now - last, 0.1));
                last = now;
                int sleep = (int)((last + 1.0 / 60 - clock.Elapsed.TotalSeconds) * 1000);
                if (sleep > 0) Thread.Sleep(sleep);
            }
            return 0;
        }
    }
}
