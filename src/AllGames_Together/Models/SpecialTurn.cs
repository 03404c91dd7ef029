/*
 * Marks a turn as none, win, give-up, loss, or an even offer or acceptance.
 */
#region USING_DIRECTIVES

#endregion

namespace AllGames_Together.Models
{
    /// <summary>
    /// Special turn.
    /// </summary>
    public enum SpecialTurn
    {
        None,
        Win,
        GiveUp,
        OfferEven,
        AcceptEven,
        Lost
    }
}
