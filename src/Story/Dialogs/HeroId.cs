/*
 * Character ids for dialog heroes, including separate ids for alternate looks of the same
 * character.
 */
namespace Assets.Scripts.Story.Dialogs
{
    public enum HeroId
    {
        Teri = 0,
        Gordon = 1,
        Marta = 2,
        Veronica = 3,
        Alistair = 4,
        VeronicaWet = 5,

        //Hercule Poirot
        Adam = 6,
        Charles = 7,
        Madeline = 8,
        Nina = 9,
        Michael = 10,

        GreenHeron = 11,
        Frederick = 12,
        CharlesWithGun = 13,
        CharlesDrunk = 14,
        CharlesHidden = 15,
        NinaHidden = 16,

        //Michael hug
        CharlesWithNina = 17,

        MichaelHidden = 18,

        /// <summary>
        /// The last id is 20, so no member has the value 19.
        /// </summary>
        Poirot = 20,
    }
}
