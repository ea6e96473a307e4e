/*
 * Blocks UI raycasts while the PlayerInputLocked mode is on. It reads the current state on enable
 * and then follows EvModeChanged.
 */
using Assets.Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI
{
	[RequireComponent(typeof(GraphicRaycaster))]
	public class PlayerInputChecker : MonoBehaviour
	{
		private GraphicRaycaster raycaster;

		private void Awake()
		{
			raycaster = GetComponent<GraphicRaycaster>();
		}

		private void OnEnable()
		{
			EventManager.Subscribe<EvModeChanged>(OnPlayerInputModeChanged);
			ValidatePlayerInput();
		}

		private void OnDisable()
		{
			EventManager.Unsubscribe<EvModeChanged>(OnPlayerInputModeChanged);
		}

		private void OnPlayerInputModeChanged(EvModeChanged ev)
		{
			// Changes to other modes are ignored.
			if (ev.mode == Mode.PlayerInputLocked)
				raycaster.enabled = !ev.enabled;
		}

		private void ValidatePlayerInput()
		{
			raycaster.enabled = !EventManager.SyncBroadcast(new SyncModeState(Mode.PlayerInputLocked)).enabled;
		}
	}
}
