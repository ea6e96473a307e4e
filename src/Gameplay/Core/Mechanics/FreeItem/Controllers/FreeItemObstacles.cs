/*
 * Rectangle of field cells for free-item obstacles, stored as its two corner coordinates.
 */
using Assets.Scripts.Utils.Collections;

namespace Assets.Scripts.Gameplay.Core.Mechanics.FreeItem.Controllers
{
	public struct FreeItemObstacles
	{
        public VectorInt2 minCellCoord;//2D top left corner
        public VectorInt2 maxCellCoord;//2D right bottom corner
    }
}
