/*
 * Byte-sized identifiers for the story cases, plus a reserved value meaning no case.
 */
namespace Assets.Scripts
{
    /// <summary>
    /// Cases take 0 to 3 by declaration order, so reordering them changes their numbers.
    /// </summary>
    public enum CaseId : byte
    {
        //---------------------------------------Common ID-------------------------------
        WDM, //Wayland Departure Murder
        MOE, //murder on the orient express
        MMD, //murder at the manor house
        ADG, //and there were none

        //---------------------------------------UI ID-------------------------------
        None = 255,
    }
}
