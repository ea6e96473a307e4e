/*
 * Loads the texture for an atlas page from a path and unloads it later.
 */
namespace Spine
{
    public interface TextureLoader
    {
        void Load (AtlasPage page, string path);

        void Unload (object texture);
    }
}
