// Does Unity's part at start: the save files, the scenes registered by name, the first scene.
using System;
using System.IO;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.Gameplay.Core;
using Assets.Scripts.SceneLoading;
using DaltavikGames.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Example
{
    public static class Game
    {
        /// <summary>
        /// Registers the scenes and loads the first one. With a save folder, PlayerPrefs and the SDK's
        /// balances are kept there between runs; without one (tests) they stay in memory.
        /// </summary>
        public static void Boot(string saveFolder)
        {
            if (saveFolder != null)
            {
                Directory.CreateDirectory(saveFolder);
                PlayerPrefs.FilePath = Path.Combine(saveFolder, "playerprefs.json");
                Daltavik.StateFile = Path.Combine(saveFolder, "daltavik-state.json");
            }

            SceneManager.Register(SceneName.Preloader.ToString(), BuildPreloader);
            SceneManager.Register(SceneName.SceneLoading.ToString(), BuildSceneLoading);
            SceneManager.Register(SceneName.HeroViewer.ToString(), HeroViewerScene.Build);
            foreach (var caseId in Enum.GetValues(typeof(CaseId)).Cast<CaseId>().Where(c => c != CaseId.None))
            {
                for (byte chapterIndex = 0; chapterIndex < GameplaySettings.chaptersCountInCase; chapterIndex++)
                {
                    var chapter = chapterIndex;
                    SceneManager.Register(SceneLoader.SelectSceneForLoading(caseId, chapter).ToString(), () => Chapter.Build(caseId, chapter));
                }
            }
            SceneManager.LoadScene(SceneName.Preloader.ToString());
        }

        static void BuildPreloader()
        {
            var sdk = Prefab.Create<Daltavik>("DaltavikSDK");
            Prefab.SceneObject<DaltavikSDKInitializer>("DaltavikSDKInitializer").sdkPrefab = sdk;
            var application = Prefab.SceneObject<ApplicationController>("ApplicationController");
            application.prefabs = Managers.Build();
            application.sceneDependedPrefabs = new GameObject[0];
            Prefab.SceneObject<SceneLoader>("SceneLoader");
            Prefab.Activate();
        }

        static void BuildSceneLoading()
        {
            Prefab.SceneObject<SceneLoader>("SceneLoader");
            Prefab.Activate();
        }
    }
}
