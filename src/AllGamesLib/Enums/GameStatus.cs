namespace AllGamesLib.Enums
{
    /// <summary>
    /// The state of a game for the player on this device, as Game.Status works it out.
    /// </summary>
    public enum GameStatus
    {
        Ended,
        NoSecondPlayer,
        MyTurn,
        NotMyTurn
    }
}
