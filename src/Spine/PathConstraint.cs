/*
 * Lists the modes that set a path constraint's positions, spacing and rotation.
 */
using UnityEngine;

namespace Spine
{
    public enum PositionMode
    {
        Fixed, Percent
    }
    public enum SpacingMode
    {
        Length, Fixed, Percent
    }
    public enum RotateMode
    {
        Tangent, Chain, ChainScale
    }
}
