/*
 * Contract for a collectible puzzle piece, exposing its sprite, its letter and a collected flag.
 */
using UnityEngine;

namespace Assets.Scripts.Gameplay.Core.Mechanics.Puzzle.Views
{
    public interface IPuzzleElement
    {
        bool Collected { get; set; }
        Sprite TileOption { get; }
        char TileLetter { get; }
    }
}
