// Stand-in for UnityEngine's Canvas and CanvasGroup (UI engine API, own code).
using System.Collections.Generic;

namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        // Sorting layers are project settings; here a layer exists once a name is used, "Default" being 0.
        private static readonly List<string> layerNames = new List<string> { "Default" };

        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }
        public Camera worldCamera { get; set; }

        public string sortingLayerName
        {
            get
            {
                lock (layerNames)
                {
                    return sortingLayerID >= 0 && sortingLayerID < layerNames.Count ? layerNames[sortingLayerID] : string.Empty;
                }
            }
            set
            {
                lock (layerNames)
                {
                    var id = layerNames.IndexOf(value ?? string.Empty);
                    if (id < 0)
                    {
                        id = layerNames.Count;
                        layerNames.Add(value ?? string.Empty);
                    }
                    sortingLayerID = id;
                }
            }
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool blocksRaycasts { get; set; } = true;
    }
}
