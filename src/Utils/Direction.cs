/*
 * Four grid directions stored as bytes, with None at 0.
 */
namespace Assets.Scripts.Utils
{
    public enum Direction : byte
    {
        None = 0,

        Left = 1,
        Rigth = 2,
        Up = 3,
        Down = 4,

    }
}
