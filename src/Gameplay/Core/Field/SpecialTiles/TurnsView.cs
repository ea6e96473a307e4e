/*
 * Text label that shows a locked tile's remaining turns. In Awake it finds the LockedTile among
 * its parents and subscribes to OnTurnsCountChanged, logging a message when none is found. Each
 * notification writes the count as text, and OnDestroy unsubscribes so the tile holds no handler
 * for a destroyed label.
 */
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Gameplay.Core.Field.SpecialTiles
{
    [RequireComponent(typeof(TextMeshPro))]
    public class TurnsView : MonoBehaviour
    {
        private TextMeshPro text;

        private LockedTile tile;

        private void Awake()
        {
            text = GetComponent<TextMeshPro>();
            tile = GetComponentInParent<LockedTile>();
            if (tile)
            {
                tile.OnTurnsCountChanged += OnTurnsCountChanged;
            }
            else
            {
                Debug.Log("Tile not found");
            }
        }

        private void OnDestroy()
        {
            if(tile)
            {
                tile.OnTurnsCountChanged -= OnTurnsCountChanged;
            }
        } 

        private void OnTurnsCountChanged(int turns)
        {
            text.text = turns.ToString();
        }
    }
}
