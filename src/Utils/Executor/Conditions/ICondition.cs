/*
 * Is a wait condition, polled through Completed until it reports true.
 */
namespace Assets.Scripts.Utils.Executor.Conditions
{
    public interface ICondition
    {
        bool Completed { get; }
    }
}
