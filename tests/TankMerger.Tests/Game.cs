using System;
using System.IO;
using System.Reflection;
using TankMerger.Startup;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TankMerger.Tests
{
    // Starts the game as `dotnet run --project src` does, with its own save file, and plays it with the player's commands.
    public static class Game
    {
        /// <summary>
        /// The game's state is static, so the tests run one at a time (parallelization is disabled
        /// for the assembly).
        /// </summary>
        public static string Start(bool acceptTerms = true, bool keepSave = false)
        {
            // Fresh prefs and analytics files per game. With keepSave the paths are left as they
            // are, so a relaunch reads the same save.
            if (!keepSave)
            {
                Environment.SetEnvironmentVariable("TANKMERGER_PREFS", Path.Combine(Path.GetTempPath(), "tankmerger-" + Guid.NewGuid() + ".json"));
                Environment.SetEnvironmentVariable("TANKMERGER_ANALYTICS_LOG", Path.Combine(Path.GetTempPath(), "tankmerger-" + Guid.NewGuid() + ".log"));
            }
            Engine.Reset();
            ForgetStaticListeners();
            HUF.HufStandIn.Reset();
            UnityEngine.Purchasing.StandInBilling.Reset();
            Program.Start();
            return acceptTerms ? Play("tap Accept") : Play("show");
        }

        // The game's static events outlive a scene; in one test process each game starts with none, as a new app would.
        private static void ForgetStaticListeners()
        {
            foreach (Type type in typeof(GameController).Assembly.GetTypes())
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    // Readonly and const fields are skipped, since reflection cannot set them.
                    if (typeof(Delegate).IsAssignableFrom(field.FieldType) && !field.IsInitOnly && !field.IsLiteral)
                    {
                        field.SetValue(null, null);
                    }
                }
            }
        }

        public static string Play(params string[] commands)
        {
            string output = "";
            foreach (string command in commands)
            {
                // Outputs are joined in order. Callers that read a value take its last occurrence
                // to get the newest screen.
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
