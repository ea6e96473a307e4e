/*
 * Switches scenes through a transition scene. A static call records the target and loads the
 * transition scene. The SceneLoader there keeps itself alive, starts the async load, advances it
 * each frame, reports progress through onProgressChanged, and removes itself when done. The last
 * story scene is kept in PlayerPrefs so play can resume there.
 */
using UnityEngine;
using System.Collections.Generic;
using Assets.Scripts.Utils;
using UnityEngine.SceneManagement;
using Assets.Scripts.Utils.Enums;
using Assets.Scripts.Utils.Diagnostics;

namespace Assets.Scripts.SceneLoading
{
    public class SceneLoader : MonoBehaviour
    {
        public UnityEventFloat onProgressChanged;
        public SceneName overridenSceneForLoading;

        const SceneName TRANSITION_SCENE_NAME = SceneName.SceneLoading;
        /// <summary>
        /// Static so it survives the switch to the transition scene; it is not cleared after use.
        /// </summary>
        static SceneName sceneForLoading;
        LoadSceneOperation process;
        float progress;

        public static SceneName LastLoadedScene
        {
            get
            {
                // Stored as the enum's int value; gives WDM_Ch01 when nothing is saved.
                return (SceneName)PlayerPrefs.GetInt("LastLoadedScene", (int)SceneName.WDM_Ch01);
            }
            set
            {
                // Utility scenes are never saved, so resuming always targets a story scene.
                if (value != SceneName.SceneLoading
                    && value != SceneName.MainMenu
                    && value != SceneName.HeroViewer
                    && value != SceneName.Preloader)
                {
                    PlayerPrefs.SetInt("LastLoadedScene", (int)value);
                }
            }
        }

        public static SceneName SelectSceneForLoading(CaseId caseIndex, byte chapterIndex)
        {
            // For example, chapterIndex 2 of case X gives "X_Ch03": scene names use the chapter
            // counted from one, padded to two digits.
            SceneName name = EnumUtils.Parse<SceneName>(string.Format("{0}_Ch{1:D2}", caseIndex, chapterIndex + 1));
            IEnumerable<SceneName> scenes = EnumUtils.GetValues<SceneName>();
            foreach (SceneName scene in scenes)
            {
                if (name == scene)
                {
                    return scene;
                }
            }
            // A name that is not among the SceneName values logs a warning and falls back to
            // WDM_Ch01.
            Debug.LogWarningFormat("Scene not found for case {0} chapter {1}", caseIndex, chapterIndex);
            return SceneName.WDM_Ch01;
        }

        public static void StartLoadScene(SceneName name)
        {
            sceneForLoading = name;
            SceneManager.LoadScene(TRANSITION_SCENE_NAME.ToString());
        }

        public static void StartLoadLastLoadedStoryScene()
        {
            sceneForLoading = LastLoadedScene;
            SceneManager.LoadScene(TRANSITION_SCENE_NAME.ToString());
        }

        void Start()
        {
            DontDestroyOnLoad(gameObject);
            // A scene set in the inspector overrides any requested one.
            if (overridenSceneForLoading != SceneName.None)
            {
                sceneForLoading = overridenSceneForLoading;
            }
            if (sceneForLoading != SceneName.None) {
                process = Load(sceneForLoading);
                LastLoadedScene = sceneForLoading;
            }
            else {
                // Nothing was requested, so the remembered story scene is loaded again.
                process = Load(LastLoadedScene);
            }
            LogUtils.LogTraceTeal("Start load scene " + LastLoadedScene);
            // The coroutine only waits on MoveNext; Update below drives the load.
            StartCoroutine(process);
        }

        private static LoadSceneOperation Load(SceneName sceneName)
        {
            return LoadSceneOperation.Create(sceneName);
        }

        void Update()
        {
            process.Update();
            float newProgress = process.Progress();
            // Listeners hear only real changes in the value.
            if (Mathf.Abs(newProgress - progress) > float.Epsilon)
            {
                progress = newProgress;
                onProgressChanged.Invoke(progress);
            }
            if (process.IsDone())
            {
                Destroy(gameObject);
            }
        }
    }
}
