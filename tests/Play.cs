using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Assets.Scripts.Gameplay.Core;
using Assets.Scripts.Gameplay.Core.Mechanics;
using Assets.Scripts.Gameplay.UserProfile;
using Assets.Scripts.SceneLoading;
using Assets.Scripts.Utils;
using DaltavikGames.Unity;
using Example;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Starts the game as the example does, with a fresh engine and in-memory saves unless a folder is given.</summary>
    public static class Play
    {
        /// <summary>firstFrame runs after the first frame, when the persistent managers are there and not yet started.</summary>
        public static void Boot(string saveFolder = null, System.Action firstFrame = null)
        {
            EngineLoop.Reset();
            EventManager.CleanUp();
            PlayerPrefs.FilePath = null;
            Daltavik.StateFile = null;
            // As in a fresh run: SceneLoader's static scene choice unset, Random at its first seed, no windows seen yet.
            typeof(SceneLoader).GetField("sceneForLoading", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, SceneName.None);
            Random.InitState(0);
            typeof(Player).GetField("lastWindows", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, "");
            Game.Boot(saveFolder);
            if (firstFrame != null)
            {
                EngineLoop.Run(1);
                firstFrame();
            }
            Player.Wait(5f);
            Player.Look();
        }

        public static string Do(params string[] commands)
        {
            var output = "";
            foreach (var command in commands)
            {
                output += Player.Execute(command) + "\n";
            }
            return output;
        }

        /// <summary>Runs the commands and returns the log lines they printed (what the player hears and the analytics stand-ins).</summary>
        public static string Heard(params string[] commands)
        {
            var log = new List<string>();
            Application.RegisterLogCallback((message, stack, type) => log.Add(message));
            try
            {
                Do(commands);
            }
            finally
            {
                Application.RegisterLogCallback(null);
            }
            return string.Join("\n", log);
        }

        /// <summary>Lets time pass a second at a time until the player sees the text; returns the screen then.</summary>
        public static string Until(string text)
        {
            var screen = Player.Look();
            for (var i = 0; i < 30 && !screen.Contains(text); i++)
            {
                Do("wait 1");
                screen = Player.Look();
            }
            Assert.Contains(text, screen);
            return screen;
        }

        /// <summary>A save folder of its own for a run that keeps its saves.</summary>
        public static string NewFolder()
        {
            return Path.Combine(Path.GetTempPath(), "game-save-" + System.Guid.NewGuid().ToString("N"));
        }

        public static int Count(ConsumableType type)
        {
            return EventManager.SyncBroadcast(new SyncConsumable(type)).count;
        }

        public static int TimeLeft()
        {
            return EventManager.SyncBroadcast(new SyncLevelTime()).timeLeft;
        }
    }
}
