/*
 * Supported languages as byte values: English is 0 and German is 1.
 */
namespace Assets.Scripts.Localization
{
    public enum Locales : byte
    {
        en = 0,
        de = 1,
    }
}
