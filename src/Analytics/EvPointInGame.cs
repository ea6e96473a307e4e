/*
 * PointsInGame pairs a name with an integer, with one shared static instance (timeElapLoad, number
 * 1). EvPointInGame is the event struct that carries a reference to one such instance.
 */
namespace Assets.Scripts.Analytics
{
    public class PointsInGame
    {
        public static readonly PointsInGame timeElapLoad = new PointsInGame("timeElapLoad", 1);

        public readonly string name;
        public readonly int pointInGame;

        public PointsInGame(string name, int pointInGame)
        {
            this.name = name;
            this.pointInGame = pointInGame;
        }
    }

    public struct EvPointInGame
    {
        public readonly PointsInGame point;

        public EvPointInGame(PointsInGame point)
        {
            this.point = point;
        }
    }
}
