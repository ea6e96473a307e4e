/*
 * Marks the cell a clue item must reach and reports itself as an anchor.
 */
using Assets.Scripts.Gameplay.Core.Field;

namespace Assets.Scripts.Gameplay.Core.Mechanics.FreeItem.Views
{
    public class ClueTarget : EmbeddedFieldObject
    {

        public override bool IsAnchor()
        {
            return true;
        }
    }
}
