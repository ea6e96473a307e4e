// Stand-in for Spine-Unity's inspector attributes (runtime API, own code): they only record their arguments.
using UnityEngine;

namespace Spine.Unity
{
    public abstract class SpineAttributeBase : PropertyAttribute
    {
        public string startsWith = "";
        public string dataField = "";
    }

    public class SpineAnimation : SpineAttributeBase
    {
        public SpineAnimation(string startsWith = "", string dataField = "")
        {
            this.startsWith = startsWith;
            this.dataField = dataField;
        }
    }

    public class SpineSlot : SpineAttributeBase
    {
        public bool containsBoundingBoxes;

        public SpineSlot(string startsWith = "", string dataField = "", bool containsBoundingBoxes = false)
        {
            this.startsWith = startsWith;
            this.dataField = dataField;
            this.containsBoundingBoxes = containsBoundingBoxes;
        }
    }

    /// <summary>
    /// Empty here; Spine-Unity's SpineAttachment takes slot, skin and path options.
    /// </summary>
    public class SpineAttachment : SpineAttributeBase
    {
    }
}
