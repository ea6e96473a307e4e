/*
 * Binds one dialog side to UI events: activation raises the active event with true and then the
 * name event, while deactivation raises only the active event with false.
 */
using Assets.Scripts.Utils;

namespace Assets.Scripts.Story.Dialogs
{
    [System.Serializable]
    public class HeroModel
    {
        public HeroAnimationAlign id;

        public UnityEventString setupName;

        public UnityEventBool active;

        public void OnActivated(string name)
        {
            active.Invoke(true);
            setupName.Invoke(name);
        }

        public void OnDeactivated()
        {
            active.Invoke(false);
        }
    }
}
