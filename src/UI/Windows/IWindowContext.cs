/*
 * Lets a window be initialised with a value-type context; T is contravariant.
 */
namespace Assets.Scripts.UI.Windows
{
    public interface IWindowContext<in T> where T : struct
    {
        void Init(T context);
    }
}
