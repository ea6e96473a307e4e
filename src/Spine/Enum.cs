/*
 * Lists skeleton attachment kinds, texture wrap settings, slot blend modes and how a bone inherits
 * its parent's transform.
 */
namespace Spine
{
    #region Enums
    public enum AttachmentType
    {
        Region,
        Boundingbox,
        Mesh,
        Linkedmesh,
        Path
    }

    public enum TextureWrap
    {
        MirroredRepeat,
        ClampToEdge,
        Repeat
    }

    public enum BlendMode
    {
        normal,
        additive,
        multiply,
        screen
    }

    /// <summary>
    /// The TransformMode values combine bits: OnlyTranslation 7 is 1, 2 and 4 together;
    /// NoScaleOrReflection 6 is 2 and 4; Normal 0 has no bits set.
    /// </summary>
    [System.Flags]
    public enum TransformMode
    {
        Normal = 0,
        OnlyTranslation = 7,
        NoRotationOrReflection = 1,
        NoScale = 2,
        NoScaleOrReflection = 6
    }

    #endregion
}
