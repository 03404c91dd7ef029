#region USING_DIRECTIVES

#endregion

namespace AllGames_Together.Constants
{
    /// <summary>
    /// Contains the Global message to trigger.
    /// </summary>
    static class GlobalMessaging
    {
        /// <summary>
        /// Scroll global message.
        /// </summary>
        public const string Scroll = "Scroll";
        /// <summary>
        /// Color global message.
        /// </summary>
        public const string Color = "Color";
    }
}
