/*
 * Marks a hole as empty or held by one of two players.
 */
#region USING_DIRECTIVES

#endregion

namespace AllGames_Together.Cocos
{
    /// <summary>
    /// Hole status.
    /// </summary>
    internal enum HoleStatus
    {
        HoleEmpty,
        Player1,
        Player2
    }
}
