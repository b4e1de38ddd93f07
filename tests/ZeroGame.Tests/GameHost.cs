/*
 * Runs the one ZeroGame of the test process on its own thread, as Program does, and lets tests run
 * code on that thread between frames, wait for frames, and press keys and buttons in its window
 * through xdotool, as a player would.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using Microsoft.Xna.Framework;

namespace ZeroGame.Tests
{
    internal static class GameHost
    {
        private static ZeroGame game;
        private static Hook hook;
        private static Thread thread;

        public static ZeroGame TheGame { get { Start(); return game; } }
        public static bool Exited { get; private set; }

        /// <summary>Starts the game once, with no Client.txt, in the folder that holds Content.</summary>
        public static void Start()
        {
            if (thread != null)
                return;
            Environment.CurrentDirectory = AppContext.BaseDirectory;
            File.Delete("Client.txt");
            thread = new Thread(() =>
            {
                using (game = new ZeroGame())
                {
                    hook = new Hook(game);
                    game.Components.Add(hook);
                    game.Run();
                }
                Exited = true;
            });
            thread.Start();
            SpinWait.SpinUntil(() => hook != null && hook.Frames > 5, 60000);
        }

        /// <summary>Runs f on the game thread after the next Update.</summary>
        public static T Run<T>(Func<T> f)
        {
            Start();
            if (Thread.CurrentThread == thread)
                return f();
            T result = default(T);
            Exception error = null;
            ManualResetEventSlim done = new ManualResetEventSlim();
            lock (hook.Queue)
                hook.Queue.Add(() =>
                {
                    try { result = f(); }
                    catch (Exception e) { error = e; }
                    done.Set();
                });
            if (!done.Wait(20000))
                throw new TimeoutException("the game thread did not run the step");
            if (error != null)
                throw new Exception("game thread step failed", error);
            return result;
        }

        public static void Run(Action a)
        {
            Run(() => { a(); return 0; });
        }

        public static void Frames(int n)
        {
            Start();
            int target = hook.Frames + n;
            if (!SpinWait.SpinUntil(() => hook.Frames >= target || Exited, 60000))
                throw new TimeoutException("the game stopped drawing frames");
        }

        /// <summary>Waits, frame by frame, until the condition read on the game thread holds.</summary>
        public static bool WaitFor(Func<bool> condition, int maxFrames = 600)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (Run(condition))
                    return true;
                Frames(1);
            }
            return false;
        }

        public static GameState TopState
        {
            get
            {
                return Run(() =>
                {
                    FieldInfo single = typeof(GameStateManager).GetField("singleton", BindingFlags.NonPublic | BindingFlags.Static);
                    FieldInfo states = typeof(GameStateManager).GetField("gameStates", BindingFlags.NonPublic | BindingFlags.Instance);
                    List<GameState> list = (List<GameState>)states.GetValue(single.GetValue(null));
                    return list.Count == 0 ? null : list[list.Count - 1];
                });
            }
        }

        public static void Xdotool(string args)
        {
            ProcessStartInfo info = new ProcessStartInfo("xdotool", args);
            info.UseShellExecute = false;
            using (Process p = Process.Start(info))
                p.WaitForExit();
        }

        /// <summary>Holds a key down for a few frames, long enough for the game to see it.</summary>
        public static void Key(string key)
        {
            Xdotool("keydown " + key);
            Frames(3);
            Xdotool("keyup " + key);
            Frames(2);
        }

        public static void Type(string keys)
        {
            foreach (string key in keys.Split(' '))
                Key(key);
        }

        /// <summary>Moves the pointer to a point given as fractions of the window's width and height.</summary>
        public static void PointAt(float x, float y)
        {
            Rectangle window = Run(() => TheGame.Window.ClientBounds);
            Xdotool(string.Format("mousemove {0} {1}", window.X + (int)(x * window.Width), window.Y + (int)(y * window.Height)));
            Frames(3);
        }

        public static void Click(float x, float y, int button = 1)
        {
            PointAt(x, y);
            Xdotool("mousedown " + button);
            Frames(3);
            Xdotool("mouseup " + button);
            Frames(2);
        }

        private class Hook : GameComponent
        {
            public readonly List<Action> Queue = new List<Action>();
            public volatile int Frames;

            public Hook(Game game) : base(game)
            {
                UpdateOrder = 100;
            }

            public override void Update(GameTime gameTime)
            {
                List<Action> steps;
                lock (Queue)
                {
                    steps = new List<Action>(Queue);
                    Queue.Clear();
                }
                foreach (Action step in steps)
                    step();
                Frames++;
            }
        }
    }

    /// <summary>The tests share one game, so they run in the order of their names.</summary>
    public class ByName : Xunit.Sdk.ITestCaseOrderer
    {
        public IEnumerable<TTestCase> OrderTestCases<TTestCase>(IEnumerable<TTestCase> testCases) where TTestCase : Xunit.Abstractions.ITestCase
        {
            List<TTestCase> list = new List<TTestCase>(testCases);
            list.Sort((a, b) => string.CompareOrdinal(a.TestMethod.Method.Name, b.TestMethod.Method.Name));
            return list;
        }
    }
}
