using System.Reflection;
using Assets.Scripts.SceneLoading;
using Assets.Scripts.Utils;
using DaltavikGames.Unity;
using Example;
using UnityEngine;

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
    }
}
