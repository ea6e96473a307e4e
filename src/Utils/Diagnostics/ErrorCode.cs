/*
 * Pairs error codes with text identifiers, which are presumably looked up for display.
 */
namespace Assets.Scripts.Utils.Diagnostics
{
    #region Enums

    public enum ErrorCode
    {
        None,
        ParseGameStateError
    }

    #endregion

    [System.Serializable]
    public struct ErrorMessage
    {
        public ErrorCode code;
        public string textId;
    }
}
