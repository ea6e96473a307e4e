// Stand-in for TextMesh Pro's TMP_Text, TextMeshPro and TextMeshProUGUI (library API, own code; keeps its text, draws nothing).
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        private string content = string.Empty;

        public virtual string text
        {
            get { return content; }
            set { content = value; }
        }

        public void SetText(string sourceText)
        {
            text = sourceText;
        }
    }

    [RequireComponent(typeof(MeshRenderer))]
    public class TextMeshPro : TMP_Text
    {
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
