#region USING_DIRECTIVES

#endregion

namespace AllGames_Together.Models
{
    /// <summary>
    /// One mill turn.
    /// </summary>
    public enum OneMillTurn
    {
        /// <summary>
        /// Each value is one step of a mill turn; None is the default 0.
        /// </summary>
        None,
        Put,
        Move,
        Fly,
        Take,
        Select,
        Confirm
    }
}
