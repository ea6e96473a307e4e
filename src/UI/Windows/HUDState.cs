/*
 * Holds the visibility of the top and bottom location HUD, each with a layer name, and of the game
 * HUD, plus options for hiding the top one. Every field is readonly and set only by the
 * constructor.
 */
namespace Assets.Scripts.UI.Windows
{
    public class HUDState
    {
        public readonly bool locationTopHUDVisible;
        public readonly string locationTopHUDLayerName;
        /// <summary>
        /// The array is kept as passed, not copied, so its elements stay shared with the caller and
        /// can still change.
        /// </summary>
        public readonly UIOption[] locationTopHUDHideOptions;
        public readonly bool locationBottomHUDVisible;
        public readonly string locationBottomHUDLayerName;
        public readonly bool gameHUDVisible;

        public HUDState(bool locationTopHUDVisible, string locationTopHUDLayerName, UIOption[] locationTopHUDHideOptions,
            bool locationBottomHUDVisible, string locationBottomHUDLayerName, bool gameHUDVisible)
        {
            this.locationTopHUDVisible = locationTopHUDVisible;
            this.locationTopHUDLayerName = locationTopHUDLayerName;
            this.locationTopHUDHideOptions = locationTopHUDHideOptions;
            this.locationBottomHUDVisible = locationBottomHUDVisible;
            this.locationBottomHUDLayerName = locationBottomHUDLayerName;
            this.gameHUDVisible = gameHUDVisible;
        }
    }
}
