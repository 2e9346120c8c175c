namespace GameClient
{
    /// <summary>
    /// A callback with no arguments (arrow tips, HUD and guide steps).
    /// </summary>
    public delegate void CallBack();

    public class Constants
    {
        /// <summary>
        /// First tabs of the home decorate board (HomeDecorateBoard.ChooseFirstTab): 0 furniture,
        /// then the trim kinds by their TrimClassify number.
        /// </summary>
        public static class HomePanelButtonStatus
        {
            public const int Wall = 1;
        }
    }
}
