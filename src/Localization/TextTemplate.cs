/*
 * Base for components that write a computed string into the Text, TextMesh or TMP_Text on their
 * object. Components are found on enable and dropped on disable, so UpdateValue writes nothing
 * while the component is disabled. Subclasses that override OnEnable must call base first, or the
 * fields stay null.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Assets.Scripts.Localization
{
    public abstract class TextTemplate : MonoBehaviour
    {
        Text uiText;
        TextMesh meshText;
        TMP_Text tmpText;

        protected virtual void OnEnable()
        {
            uiText = GetComponent<Text>();
            meshText = GetComponent<TextMesh>();
            tmpText = gameObject.GetComponent<TMP_Text>();
        }

        protected virtual void OnDisable()
        {
            uiText = null;
            meshText = null;
            tmpText = null;
        }

        protected void UpdateValue(string value)
        {
            if (uiText != null)
            {
                uiText.text = value;
            }
            if (meshText)
            {
                meshText.text = value;
            }
            if (tmpText)
            {
                tmpText.text = value;
            }
        }
    }
}
