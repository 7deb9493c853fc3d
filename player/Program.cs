// The start: does the Unity player's part. Sets the project settings, registers the scenes, opens
// scene 0 (or the one named by `-scene NAME`, as the editor's Play button would), then runs frames
// in real time, 60 a second, and the commands typed on standard input. Other command-line
// arguments are left to the scripts (Server reads `-start`).
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

namespace Player
{
    public static class Game
    {
        // Project settings and the build's scene list; safe to call again after EngineHost.Reset.
        public static void Setup()
        {
            EngineHost.Configure("1.0.0", "Studio", "ShipGame");
            EngineHost.SetLayerName(6, "Solid Impact");
            EngineHost.RegisterScene(0, "Loading", Scenes.Loading);
            EngineHost.RegisterScene(1, "SampleScene", Scenes.SampleScene);
            EngineHost.RegisterScene(2, "PhotoShoot", Scenes.PhotoShoot);
        }
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            Game.Setup();
            int scene = Array.IndexOf(args, "-scene");
            if (scene >= 0 && scene + 1 < args.Length)
            {
                EngineHost.LoadScene(args[scene + 1]);
            }
            else
            {
                EngineHost.LoadScene(0);
            }

            var lines = new ConcurrentQueue<string>();
            var reader = new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null)
                {
                    lines.Enqueue(line);
                }
            });
            reader.IsBackground = true;
            reader.Start();

            // Frames keep to a 1/60 s schedule; after a long stall the schedule starts again from now.
            var clock = Stopwatch.StartNew();
            double next = 0;
            Commands.Step = () =>
            {
                EngineHost.Frame();
                Console.Out.Flush();
                next += 1.0 / 60;
                double wait = next - clock.Elapsed.TotalSeconds;
                if (wait > 0)
                {
                    Thread.Sleep(TimeSpan.FromSeconds(wait));
                }
                else if (wait < -0.25)
                {
                    next = clock.Elapsed.TotalSeconds;
                }
            };
            while (true)
            {
                if (!lines.TryDequeue(out string line))
                {
                    Commands.Step();
                }
                else if (!Commands.Execute(line, Console.Out))
                {
                    break;
                }
            }
            Console.Out.Flush();
            Environment.Exit(0);
        }
    }
}
