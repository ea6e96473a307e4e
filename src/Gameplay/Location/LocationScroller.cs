/*
 * Links a horizontal ScrollRect to the main camera. The normalized scroll position 0..1 is mapped
 * linearly onto a camera X range derived from the location bounds. When camera bounds are given,
 * the camera's Y and orthographic size come from curves evaluated along those bounds. Events set
 * the scroll directly, by a camera's X or by a marker, and SyncLocationScroll reports the current
 * value. Disable requests are counted; when they return to zero, or settings change while enabled,
 * the range is rebuilt and the last camera X is restored.
 */
using System;
using Assets.Scripts.Gameplay.CameraMotions;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Timers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.Gameplay.Location
{
  public struct EvToggleLocationScroll
  {
    public bool enabled;

    public EvToggleLocationScroll(bool enabled)
    {
      this.enabled = enabled;
    }
  }
}

namespace Assets.Scripts.Gameplay.Location
{
  public struct EvSetLocationScrollToMarker
  {
    public readonly CameraMarkerDesc marker;

    public EvSetLocationScrollToMarker(CameraMarkerDesc marker)
    {
      this.marker = marker;
    }
  }
}

namespace Assets.Scripts.Gameplay.Location
{
  public struct EvSetLocationScrollByCamera
  {
    public Camera camera;

    public EvSetLocationScrollByCamera(Camera camera)
    {
      this.camera = camera;
    }
  }
}

namespace Assets.Scripts.Gameplay.Location
{
  public class SyncLocationScroll
  {
    public float value;
  }
}

namespace Assets.Scripts.Gameplay.Location
{
  public struct EvSetLocationScroll
  {
    public float value;

    public EvSetLocationScroll(float value)
    {
      this.value = value;
    }
  }
}

namespace Assets.Scripts.Gameplay.Location
{
  [RequireComponent(typeof(ScrollRect))]
  public class LocationScroller : MonoBehaviour
  {
    /// <summary>
    /// Reported scroll values closer than this to the last applied value are ignored, so an
    /// unchanged position does not reposition the camera again.
    /// </summary>
    private const float SCROLL_CHANGE_THRESHOLD = 0.00001f;
    public UnityEventBool toggleScroll;
    private Vector3 origin;
    private bool drag;
    [HideInInspector]
    public float minCameraX;
    [HideInInspector]
    public float maxCameraX;
    [HideInInspector]
    public float cameraHalfWidth;

    public float elasticity = 0.6f;

    public LocationScrollContent content;

    private Vector3 prevCameraPosition;
    private ScrollRect scrollRect;
    private float initialCameraSize;
    private int disableRequest;
    /// <summary>
    /// Starts at float.MinValue so the first reported value always differs by more than the
    /// threshold.
    /// </summary>
    private float lastUsedScrollValue = float.MinValue;
    /// <summary>
    /// Camera X kept so the same view can be restored after Setup recomputes the range.
    /// </summary>
    private float lastUsedCameraPosition;

    public BoxCollider2D cameraBoundsOrNull;

    public AnimationCurve cameraPositionYOrNull;

    public AnimationCurve cameraSizeOrNull;

    private bool initialized;

    private void Awake()
    {
      scrollRect = GetComponent<ScrollRect>();
      // The size captured here, not the current size, defines the camera half-width, so size
      // changes from the curve do not change the scroll range.
      initialCameraSize = Camera.main.orthographicSize;
    }

    private void OnEnable()
    {
      EventManager.Subscribe<EvToggleLocationScroll>(OnToggleLocationScroll);
      EventManager.Subscribe<EvSetLocationScrollToMarker>(OnSetLocationScrollToMarker);
      EventManager.Subscribe<EvLocationScrollSettingsChanged>(OnLocationScrollSettingsChanged);
      EventManager.Subscribe<EvSetLocationScrollByCamera>(OnSetLocationScrollByCamera);
      EventManager.Subscribe<EvSetLocationScroll>(OnSetLocationScroll);
      EventManager.Subscribe<SyncLocationScroll>(OnSyncLocationScroll);
    }

    private void OnDisable()
    {
      EventManager.Unsubscribe<EvToggleLocationScroll>(OnToggleLocationScroll);
      EventManager.Unsubscribe<EvSetLocationScrollToMarker>(OnSetLocationScrollToMarker);
      EventManager.Unsubscribe<EvLocationScrollSettingsChanged>(OnLocationScrollSettingsChanged);
      EventManager.Unsubscribe<EvSetLocationScrollByCamera>(OnSetLocationScrollByCamera);
      EventManager.Unsubscribe<EvSetLocationScroll>(OnSetLocationScroll);
      EventManager.Unsubscribe<SyncLocationScroll>(OnSyncLocationScroll);
    }

    private void OnSetLocationScroll(EvSetLocationScroll ev)
    {
      SetScroll(ev.value);
    }

    private void OnSyncLocationScroll(SyncLocationScroll ev)
    {
      ev.value = scrollRect.horizontalNormalizedPosition;
    }

    public void OnScrollChanged(Vector2 vec)
    {
      // Before the first Setup the camera range is still zero, so changes are ignored until then.
      if (initialized && Mathf.Abs(lastUsedScrollValue - vec.x) > SCROLL_CHANGE_THRESHOLD) SetupCamera(vec.x);
    }

    private void OnToggleLocationScroll(EvToggleLocationScroll ev)
    {
      ToggleLocationScroll(ev.enabled);
    }

    private void OnLocationScrollSettingsChanged(EvLocationScrollSettingsChanged ev)
    {
      // While scrolling is disabled the new settings are not applied here; ToggleLocationScroll
      // runs Setup again on re-enable.
      if (disableRequest == 0)
      {
        Setup();
        ScrollToPosition(lastUsedCameraPosition, 0);
      }
    }

    private void OnSetLocationScrollByCamera(EvSetLocationScrollByCamera ev)
    {
      // Pivot 0 puts the scrolled camera at the given camera's X, within the allowed range.
      ScrollToPosition(ev.camera.transform.position.x, 0);
    }

    private void OnSetLocationScrollToMarker(EvSetLocationScrollToMarker ev)
    {
      var result = EventManager.SyncBroadcast(new SyncCameraMarker(ev.marker.MarkerId));

      if (result.marker)
      {
        // The pivot shifts the target by that many camera half-widths to the left before clamping.
        ScrollToPosition(result.marker.transform.position.x, ev.marker.pivot);
        return;
      }

      Debug.LogWarningFormat("Marker not found {0}", ev.marker.MarkerId);
    }

    private void ScrollToPosition(float cameraPositionX, float screenPivot)
    {
      var cameraX = Mathf.Clamp(cameraPositionX - cameraHalfWidth * screenPivot, minCameraX, maxCameraX);
      // With min 5, max 25, half-width 4, a marker at 21 and pivot 0.5, the X is 19 and the scroll
      // value 0.7.
      var scrollValue = (cameraX - minCameraX) / (maxCameraX - minCameraX);

      SetScroll(scrollValue);
    }

    private void SetupCamera(float scrollValue)
    {
      var currentCameraPosition = Camera.main.transform.position;

      // Values below 0 or above 1 can take the camera up to elasticity past min/max. Because Setup
      // insets the range by elasticity, this limit puts the camera edge exactly on the bounds
      // edge.
      var cameraPosition = new Vector3(
        Mathf.Clamp(minCameraX + (maxCameraX - minCameraX) * scrollValue, minCameraX - elasticity,
          maxCameraX + elasticity), currentCameraPosition.y, currentCameraPosition.z);

      if (cameraBoundsOrNull != null)
      {
        var boundBox = cameraBoundsOrNull.bounds;

        if (boundBox.size.x > 0)
        {
          // 0 at the left edge of the camera bounds and 1 at the right; it is not clamped, so
          // positions outside the bounds give values outside 0..1.
          var boundsCoeff =
            (cameraPosition.x - cameraBoundsOrNull.bounds.min.x) /
            (cameraBoundsOrNull.bounds.max.x - cameraBoundsOrNull.bounds.min.x);

          if (cameraPositionYOrNull != null) cameraPosition.y = cameraPositionYOrNull.Evaluate(boundsCoeff);

          if (cameraSizeOrNull != null) Camera.main.orthographicSize = cameraSizeOrNull.Evaluate(boundsCoeff);
        }
      }

      Camera.main.transform.position = cameraPosition;
      // Stored so ToggleLocationScroll and settings changes can restore this X after Setup.
      lastUsedCameraPosition = cameraPosition.x;
      lastUsedScrollValue = scrollValue;

      EventManager.Broadcast(new EvLocationScrollChanged());
    }

    private void ToggleLocationScroll(bool enabled)
    {
      if (enabled)
        disableRequest = Math.Max(disableRequest - 1, 0);
      else
        ++disableRequest;

      // Passes true only when no disable request remains.
      toggleScroll.Invoke(disableRequest == 0);

      if (disableRequest == 0)
      {
        Setup();
        ScrollToPosition(lastUsedCameraPosition, 0);
      }
    }

    private void Setup()
    {
      initialized = true;

      var settings = EventManager.SyncBroadcast(new SyncLocationScrollSettings());

      cameraBoundsOrNull = settings.cameraBounds;
      cameraPositionYOrNull = settings.cameraPositionY;
      cameraSizeOrNull = settings.cameraSize;

      var bounds = settings.bounds;
      content.UpdateScroll(bounds);
      // Horizontal half-width of an orthographic camera: its vertical half-size times the aspect
      // ratio.
      cameraHalfWidth = initialCameraSize * Camera.main.aspect;
      // With bounds from 0 to 40, half-width 4 and elasticity 0.6, the range is 4.6..35.4.
      minCameraX = bounds.min.x + cameraHalfWidth + elasticity;
      maxCameraX = bounds.max.x - cameraHalfWidth - elasticity;
    }

    private void SetScroll(float value)
    {
      lastUsedCameraPosition = Camera.main.transform.position.x;
      // Moves the scroll view first, then SetupCamera moves the camera directly, so the camera
      // follows even if no scroll-change report arrives.
      scrollRect.horizontalNormalizedPosition = value;

      SetupCamera(value);
    }
  }
}
