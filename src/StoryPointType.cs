/*
 * Kinds of story point within a chapter, with explicit values that are not sequential.
 */
namespace Assets.Scripts
{
    public enum StoryPointType : byte
    {
        None = 0,

        ChapterBegin = 5,

        A = 10,
        B = 20,
        C = 30,
        /// <summary>
        /// D is 15, so numerically it falls between A and B.
        /// </summary>
        D = 15,

        ChapterEnd = 50,
    }
}
