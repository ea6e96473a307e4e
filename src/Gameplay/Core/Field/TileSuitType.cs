/*
 * Suits a tile can belong to, from classic suits through special and collectible suits.
 */
namespace Assets.Scripts.Gameplay.Core.Field
{
    public enum TileSuitType
    {
        /// <summary>
        /// None is 0, and the real suits are 1 to 11.
        /// </summary>
        None = 0,
        Points = 1,
        Bamboo = 2,
        Characters = 3,
        Winds = 4,
        Dragons = 5,
        Seasons = 6,
        Flowers = 7,
        GrowingFlower = 8,
        Rabbit = 9,
        Puzzle = 10,
        Letter = 11,
        
    }
}
