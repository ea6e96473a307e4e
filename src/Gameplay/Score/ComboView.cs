/*
 * Relays combo events from the event bus to UnityEvents wired in the inspector: the multiplier as
 * text, such as "3", and the combo timer fill as a float.
 */
using Assets.Scripts.Utils;
using UnityEngine;

namespace Assets.Scripts.Gameplay.Score
{
    public class ComboView : MonoBehaviour
    {
        /// <summary>
        /// Receives the multiplier already turned into a string, so listeners can bind it straight
        /// to a text field.
        /// </summary>
        public UnityEventString comboMultiplierChanged;
        public UnityEventFloat comboProgressChanged;

        private void OnEnable()
        {
            EventManager.Subscribe<EvComboChanged>(OnComboChanged);
            EventManager.Subscribe<EvComboProgressChanged>(OnComboProgressChanged);
        }

        private void OnDisable()
        {
            EventManager.Unsubscribe<EvComboChanged>(OnComboChanged);
            EventManager.Unsubscribe<EvComboProgressChanged>(OnComboProgressChanged);
        }

        private void OnComboChanged(EvComboChanged ev)
        {
            comboMultiplierChanged.Invoke(ev.comboMultiplier.ToString());
        }

        private void OnComboProgressChanged(EvComboProgressChanged ev)
        {
            comboProgressChanged.Invoke(ev.progress);
        }
    }
}
