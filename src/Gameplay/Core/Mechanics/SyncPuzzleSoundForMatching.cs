/*
 * Sync query whose sound starts at a default and can be replaced by the active puzzle view.
 */
using Assets.Scripts.Utils.Audio;

namespace Assets.Scripts.Gameplay.Core.Mechanics {
    public class SyncPuzzleSoundForMatching {
        public Sound sound;

        public SyncPuzzleSoundForMatching(Sound sound) {
            this.sound = sound;
        }
    }
}
