/*
 * Spot states: empty, taken or activated by either player, or moveable.
 */
#region USING_DIRECTIVES

#endregion

namespace AllGames_Together.Cocos
{
    internal enum MillSpotStatus : int
    {
        None,
        Player1,
        Player2,
        ActivatedPlayer1,
        ActivatedPlayer2,
        Moveable,
    }
}
