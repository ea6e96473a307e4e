/*
 * Abstract base for special tile behaviours that sit next to a Tile component. It caches that Tile
 * in Awake, toggles the tile's special view for its own type, and removes itself after resetting
 * the tile's special behaviour.
 */
using UnityEngine;

namespace Assets.Scripts.Gameplay.Core.Field.SpecialTiles
{

    [RequireComponent(typeof(Tile))]
    public abstract class SpecialTileBase : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake; subclasses that override Awake must call the base version before using
        /// Self.
        /// </summary>
        protected Tile Self { get; private set; }

        private readonly TileType type;

        protected SpecialTileBase(TileType type)
        {
            this.type = type;
        }

        public virtual void Awake()
        {
            Self = GetComponent<Tile>();
        }

        protected virtual void ToggleUI(bool enabled)
        {
            Self.ToggleSpecialView(type, enabled);
        }

        protected void DestroySelf()
        {
            Self.ResetSpecialBehaviour();
            // Deferred Destroy in play mode, DestroyImmediate otherwise.
            if(Application.isPlaying)
            {
                Destroy(this);
            }
            else
            {
                DestroyImmediate(this);
            }
        }
    }
}
