// Stand-in for Unity UI's Text (engine API, own code; keeps its text, draws nothing).
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        private string content = string.Empty;

        public virtual string text
        {
            get { return content; }
            set { content = value ?? string.Empty; }
        }
    }
}
