/*
 * Adds an Order to updatables, so constraints can be applied in sequence.
 */
namespace Spine
{
    public interface IConstraint : IUpdatable
    {
        int Order { get; }
    }
}
