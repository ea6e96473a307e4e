/*
 * Marks a skeleton object that does its own work when Update is called.
 */
namespace Spine
{
    public interface IUpdatable
    {
        void Update();
    }
}
