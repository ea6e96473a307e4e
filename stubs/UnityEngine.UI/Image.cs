// Stand-in for Unity UI's Image (engine API, own code; keeps its sprite, draws nothing).
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }

        public void SetNativeSize()
        {
        }
    }
}
