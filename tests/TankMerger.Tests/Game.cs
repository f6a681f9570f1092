using System;
using System.IO;
using TankMerger.Startup;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TankMerger.Tests
{
    // Starts the game as `dotnet run --project src` does, with its own save file, and plays it with the player's commands.
    public static class Game
    {
        public static string Start(bool acceptTerms = true, bool keepSave = false)
        {
            if (!keepSave)
            {
                Environment.SetEnvironmentVariable("TANKMERGER_PREFS", Path.Combine(Path.GetTempPath(), "tankmerger-" + Guid.NewGuid() + ".json"));
                Environment.SetEnvironmentVariable("TANKMERGER_ANALYTICS_LOG", Path.Combine(Path.GetTempPath(), "tankmerger-" + Guid.NewGuid() + ".log"));
            }
            Engine.Reset();
            Program.Start();
            return acceptTerms ? Play("tap Accept") : Play("show");
        }

        public static string Play(params string[] commands)
        {
            string output = "";
            foreach (string command in commands)
            {
                output += PlayerLoop.Execute(command);
            }
            return output;
        }

        public static T Find<T>() where T : UnityEngine.Object
        {
            return UnityEngine.Object.FindObjectOfType<T>();
        }
    }
}
