/*
 * Identifiers for named camera positions, split into numbered bands: generic markers, location
 * pins and cutscene markers.
 */
namespace Assets.Scripts.Gameplay.CameraMotions
{
    /// <summary>
    /// None is 0, so an unassigned field refers to no marker.
    /// </summary>
    public enum CameraMarkerID
    {
        None = 0,

        /// <summary>
        /// Generic markers occupy 1 to 20.
        /// </summary>
        Marker01 = 1,
        Marker02 = 2,
        Marker03 = 3,
        Marker04 = 4,
        Marker05 = 5,
        Marker06 = 6,
        Marker07 = 7,
        Marker08 = 8,
        Marker09 = 9,
        Marker10 = 10,
        Marker11 = 11,
        Marker12 = 12,
        Marker13 = 13,
        Marker14 = 14,
        Marker15 = 15,
        Marker16 = 16,
        Marker17 = 17,
        Marker18 = 18,
        Marker19 = 19,
        Marker20 = 20,

        /// <summary>
        /// Pin markers start at 101, so PinNN equals 100 plus NN; for example, Pin24 is 124.
        /// </summary>
        Pin01 = 101,
        Pin02 = 102,
        Pin03 = 103,
        Pin04 = 104,
        Pin05 = 105,
        Pin06 = 106,
        Pin07 = 107,
        Pin08 = 108,
        Pin09 = 109,
        Pin10 = 110,
        Pin11 = 111,
        Pin12 = 112,
        Pin13 = 113,
        Pin14 = 114,
        Pin15 = 115,
        Pin16 = 116,
        Pin17 = 117,
        Pin18 = 118,
        Pin19 = 119,
        Pin20 = 120,
        Pin21 = 121,
        Pin22 = 122,
        Pin23 = 123,
        Pin24 = 124,

        /// <summary>
        /// Cutscene markers start at 200 but count from 01, so CutsceneMarkerNN equals 199 plus NN;
        /// for example, CutsceneMarker10 is 209.
        /// </summary>
        CutsceneMarker01 = 200,
        CutsceneMarker02 = 201,
        CutsceneMarker03 = 202,
        CutsceneMarker04 = 203,
        CutsceneMarker05 = 204,
        CutsceneMarker06 = 205,
        CutsceneMarker07 = 206,
        CutsceneMarker08 = 207,
        CutsceneMarker09 = 208,
        CutsceneMarker10 = 209,
    }
}
