namespace AllGamesLib.Enums
{
    /// <summary>
    /// How the players of a game meet: on one device, online, or on an Apple TV.
    /// </summary>
    public enum MultiplayerVariant
    {
        MultiLocal,
        MultiOnline,
        AppleTV
    }
}
