/*
 * Shows or hides this object's MeshRenderer on each EvTogglePins received while enabled. The
 * renderer is cached in Awake, which Unity runs before OnEnable subscribes.
 */
using Assets.Scripts.Utils;
using Assets.Scripts.UI;
using UnityEngine;

namespace Assets.Scripts.Story.Dialogs
{
    [RequireComponent(typeof(MeshRenderer))]
    public class SceneStoryObject : MonoBehaviour
    {
        MeshRenderer meshRenderer;

        void Awake()
        {
            meshRenderer = GetComponent<MeshRenderer>();
        }

        void OnEnable()
        {
            EventManager.Subscribe<EvTogglePins>(OnTogglePins);
        }

        void OnDisable()
        {
            EventManager.Unsubscribe<EvTogglePins>(OnTogglePins);
        }

        void OnTogglePins(EvTogglePins ev)
        {
            // Events sent while the object is disabled are missed, so the renderer keeps its last
            // state.
            meshRenderer.enabled = ev.enabled;
        }
    }
}
