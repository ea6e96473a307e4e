/*
 * Entry points for UI buttons and other UnityEvents. Each method forwards to EventManager,
 * SceneLoader or Application. Methods marked with EnumAction take an int and cast it to the named
 * enum, so the value passed must be a valid member of that enum.
 */
using UnityEngine;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Enums;
using Assets.Scripts.Gameplay.Core;
using Assets.Scripts.Localization;
using Assets.Scripts.SceneLoading;
using Assets.Scripts.UI.Toggle;
using Assets.Scripts.UI.Windows;

namespace Assets.Scripts.UI.Actions
{
	public class UserActions : MonoBehaviour
	{
		/// <summary>
		/// User pressed button to navigate from level to a other location.
		/// This could happen when player stuck in a case and just can't find any solution.
		/// </summary>
		public void ForceExitToLocation()
		{
			// The false flag goes with the goal-reached event when the player leaves by choice.
			EventManager.Broadcast(new EvLevelGoalReached(false));
		}

		public void QuitFromApplication()
		{
			Application.Quit();
		}

		public void NaviageToUrl(string url)
		{
			Application.OpenURL(url);
		}

		[EnumAction(typeof(SceneName))]
		public void OpenSceneByName(int sceneName)
		{
			SceneLoader.StartLoadScene((SceneName) sceneName);
		}

		public void OpenLastLoadedStoryScene()
		{
			SceneLoader.StartLoadLastLoadedStoryScene();
		}

		[EnumAction(typeof(WindowID))]
		public void OpenWindow(int id)
		{
			// The result of SyncBroadcast is not used; opening and closing are left to whichever
			// listener handles the request.
			EventManager.SyncBroadcast(new SyncOpenWindow((WindowID) id));
		}

		[EnumAction(typeof(WindowID))]
		public void CloseWindow(int id)
		{
			EventManager.SyncBroadcast(new SyncCloseWindow((WindowID) id));
		}

		public void CloseAllWindows()
		{
			EventManager.Broadcast(new EvCloseAllWindows());
		}

		[EnumAction(typeof(Locales))]
		public void SetLocale(Locales locale)
		{
			EventManager.Broadcast(new EvSetLocale(locale));
		}

		public void ReturnToCase()
		{
			EventManager.Broadcast(new EvReturnToCase());
		}
	}
}
