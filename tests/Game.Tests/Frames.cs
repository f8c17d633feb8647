extern alias Player;
using System;
using System.Threading;
using UnityEngine;

namespace Game.Tests
{
    static class Frames
    {
        /// The program started anew as the player starts it, its saved settings kept: the engine, the services
        /// and the application context of the last start are dropped first.
        public static void Boot(string port, string locator = "StandardServiceLocator", string scene = "Loading", string profile = "LocalProfile")
        {
            Engine.Reset();
            GlobalServiceLocator.Destroy();
            ApplicationController.ApplicationContext = null;
            Player::Program.Boot(locator, profile, port, scene);
        }

        /// Runs frames until the condition holds (true) or the seconds run out (false); eachFrame runs
        /// after each frame (a second client polling its connection).
        public static bool Run(Func<bool> until, double seconds = 30, Action eachFrame = null)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (!until())
            {
                if (clock.Elapsed.TotalSeconds > seconds) return false;
                Engine.Tick(1f / 30f);
                eachFrame?.Invoke();
                Thread.Sleep(5);
            }
            return true;
        }
    }
}
