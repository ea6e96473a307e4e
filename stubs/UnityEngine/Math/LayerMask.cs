// Stand-in for UnityEngine's LayerMask (engine API, own code) with the built-in layer table.
namespace UnityEngine
{
    public struct LayerMask
    {
        private static readonly string[] builtIn = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };

        // -1 for a name that is not a layer, as Unity answers.
        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < builtIn.Length; i++)
            {
                if (builtIn[i] != null && builtIn[i] == layerName)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
