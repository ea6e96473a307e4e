/*
 * Hides or shows the location by counting disable requests from EvToggleLocation events. It also
 * defines a command that scrolls the location to a camera's position and completes at once.
 */
using System;
using Assets.Scripts.UI;
using Assets.Scripts.Utils;
using UnityEngine;

namespace Assets.Scripts.Gameplay.Location
{
  public struct EvToggleLocation
  {
    public bool enabled;

    public EvToggleLocation(bool enabled)
    {
      this.enabled = enabled;
    }
  }
}

namespace Assets.Scripts.Gameplay.Location
{
  public class CmdScrollLocationToCamera : Utils.Executor.Commands.ICommand
  {
    private readonly Camera camera;

    public CmdScrollLocationToCamera(Camera camera)
    {
      this.camera = camera;
    }

    public bool Completed { get; private set; }

    /// <summary>
    /// Broadcasts the scroll request, marks itself completed and asks the executor to re-check
    /// completion in the same call.
    /// </summary>
    public void Execute(Utils.Executor.Executor executor)
    {
      EventManager.Broadcast(new EvSetLocationScrollByCamera(camera));

      Completed = true;
      executor.ValidateCompletion();
    }

    public void Dispose()
    {
    }
  }
}

namespace Assets.Scripts.Gameplay.Location
{
  public class LocationController : MonoBehaviour
  {
    private int disabledRequest;
    private Location location;

    private void Awake()
    {
      // Looked up once, so the found Location is the one toggled afterwards.
      location = FindObjectOfType<Location>();
    }

    private void OnEnable()
    {
      EventManager.Subscribe<EvToggleLocation>(OnToggleLocation);
    }

    private void OnDisable()
    {
      EventManager.Unsubscribe<EvToggleLocation>(OnToggleLocation);
    }

    private void OnToggleLocation(EvToggleLocation ev)
    {
      // Requests stack: two disables and one enable leave the location hidden; extra enables never
      // drive the count below 0.
      if (ev.enabled)
        disabledRequest = Math.Max(0, disabledRequest - 1);
      else
        ++disabledRequest;

      // Shows the location shadow UI group and the location only when no disable request remains.
      EventManager.Broadcast(new EvToggleUI(UIVisibilityGroup.LocationShadow, disabledRequest == 0));

      location.gameObject.SetActive(disabledRequest == 0);
    }
  }
}
