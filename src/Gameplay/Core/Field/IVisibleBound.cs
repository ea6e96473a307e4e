/*
 * Contract for field objects reporting visibility, anchor status and axis-aligned Unity bounds.
 */
using UnityEngine;

namespace Assets.Scripts.Gameplay.Core.Field
{
    public interface IVisibleBound
    {
        bool Visible();
        bool IsAnchor();
        Bounds Bounds();
    }
}
