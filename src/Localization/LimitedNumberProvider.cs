/*
 * Shows an int capped to a number of digits, with a trailing plus when over the cap.
 */
using UnityEngine;

namespace Assets.Scripts.Localization
{
    public class LimitedNumberProvider : TextTemplate
    {
        public int maxDigits;
        int maxValue;

        protected override void OnEnable()
        {
            base.OnEnable();
            // For example, maxDigits 2 gives 99, so 150 is shown as "99+"; maxDigits 0 means no
            // cap. The cap is recomputed on each enable.
            maxValue = (int)Mathf.Pow(10, maxDigits) - 1;
        }

        public void UpdateValue (int value)
        {
            UpdateValue(maxDigits != 0 && value > maxValue ? maxValue + "+" : value.ToString());
        }
    }
}
