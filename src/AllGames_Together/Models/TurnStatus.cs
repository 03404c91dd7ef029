#region USING_DIRECTIVES

#endregion

namespace AllGames_Together.Models
{
    /// <summary>
    /// Contains any sort of turn status.
    /// </summary>
    public enum TurnStatus
    {
        /// <summary>
        /// New is 0, so a turn starts as New by default.
        /// </summary>
        New,
        InProgress,
        Finished
    }
}
