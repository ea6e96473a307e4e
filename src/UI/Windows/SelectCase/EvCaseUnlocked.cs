/*
 * Event payload that names an unlocked case by its byte id.
 */
namespace Assets.Scripts.UI.Windows.SelectCase
{
    public struct EvCaseUnlocked
    {
        public readonly byte caseId;

        public EvCaseUnlocked(byte caseId)
        {
            this.caseId = caseId;
        }
    }
}
